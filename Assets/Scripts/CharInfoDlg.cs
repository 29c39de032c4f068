/*
 * Drives a character information dialog for the player's own character. Start wires the buttons
 * and resets state, and SetCharInfo fills the name, race, equipment and timed slots, the EXP, HP
 * and MP gauges, the stats and the nation, then shows the dialog. Update then does three things:
 * it counts down the timed slots once a second, adds HP or MP every three seconds until both are
 * full, and builds 3D clones of the character and its soul monster once the show animation is
 * stable. Stat buttons send an increase request, play an effect and lock the stat panel for three
 * seconds before it redraws. A separate vocation list is built once and has its statuses refreshed
 * each time it opens.
 */
using GAME;
using ObvaTec;
using PrivaRa;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CharInfoDlg : PrivaRa.UIBaseDialog
{
    public Text pkCharName;

    public Image pkRaceBG;
    public Image pkCharRace;
    public Text pkRaceText;
    public Image pkCharVocation;
    public Text pkVocationText;

    public Image pkVIPSlot;
    public Text pkVIPTimer;
    public Image pkWeaponSlot;
    public Image pkTicketSlot;
    public Text pkTicketTimer;
    public Image pkSoulStoneSlot;
    public Text pkSoulStoneTimer;
    /// <summary>
    /// Indexed by slot: 0 holds the weapon name, 1 the ticket and 2 the soul stone, so the array
    /// needs at least three entries.
    /// </summary>
    public Text[] pkSlotText;

    public Text pkExpInfo;
    public Image pkExpBar;
    public Text pkHPInfo;
    public Image pkHPBar;
    public Text pkMPInfo;
    public Image pkMPBar;

    public Text pkMasterVocation;
    public Button pkViewVocation;

    public Text pkStatSTR;
    public Text pkStatDEX;
    public Text pkStatPHY;
    public Text pkStatINT;
    public Text pkStatLUC;
    public Button pkIncSTR;
    public Button pkIncDEX;
    public Button pkIncPHY;
    public Button pkIncINT;
    public Button pkIncLUC;
    public Button pkIncHP;
    public Button pkIncMP;

    public Text pkStatPoint;
    public TMPro.TextMeshProUGUI pkAttactPower;
    public TMPro.TextMeshProUGUI pkDefensePower;
    public TMPro.TextMeshProUGUI pkSkillPower;
    public TMPro.TextMeshProUGUI pkMagicDefensePower;
    public Text pkEvasion;
    public Text pkAttackInterval;
    public Text pkMaxWeight;
    public Text pkMaxHP;
    public Text pkMaxMP;

    public Text pkEnhanceExp;
    public Button pkUpgradeChar;

    public Image pkCharBottom;

    public Text pkNationalName;
    public Image pkNationalFlag;

    public Button pkStatHelp;
    public Button pkAgeHelp;

    public GameObject pkBlockImage;
    public GameObject pkVocationList;
    public GameObject pkVocationHelpArea;
    public Text pkVocationHelpText;
    public RectTransform pkContentRect;
    public UIVocationData pkVocationData;
    public Button pkVocationClose;

    /// <summary>
    /// Set once current HP and MP equal their maxima, which stops CheckUpdateStat from running each
    /// frame.
    /// </summary>
    private bool bFullStat = false;
    /// <summary>
    /// Time of the last HP/MP step; zero means SetCharInfo has not started the regeneration yet.
    /// </summary>
    private float fUpdateStatTime = 0.0f;
    /// <summary>
    /// Amount added per regeneration step, set to vocation grade + 1 in SetCharInfo.
    /// </summary>
    private int nAddStat = 0;

    /// <summary>
    /// Full pixel widths of the gauge images; a gauge's width is this value times its fill ratio.
    /// </summary>
    private float fExpGageBarWidth = 800.0f;
    private float fHpMpGageBarWidth = 300.0f;
    /// <summary>
    /// Height per vocation row; the scroll content height is this times the row count.
    /// </summary>
    private float fVocationDataHeight = 150.0f;

    private int nVIPItem = 0;
    private int nWeaponItem = 0;
    private int nTicketItem = 0;
    private bool bHaveVIP = false;
    private bool bHaveWeapon = false;
    private bool bHaveTicket = false;
    private bool bHaveSoulStone = false;
    /// <summary>
    /// End time of each timed slot as passed to SPUtil.GetRemainSeconds, with the matching
    /// Time.time of the last label refresh used for a one-second throttle.
    /// </summary>
    private long nVIPTime = 0;
    private float fVIPUpdateTime = 0.0f;
    private long nTicketTime = 0;
    private float fTicketUpdateTime = 0.0f;
    private long nSoulStoneTime = 0;
    private float fSoulStoneUpdateTime = 0.0f;

    /// <summary>
    /// True once the vocation rows have been instantiated, so reopening the list only refreshes
    /// statuses.
    /// </summary>
    private bool bReadyVocationList = false;

    /// <summary>
    /// While true, UpdateStatInfo returns early, and Update redraws the stats once Time.time passes
    /// fCharEffectTimer.
    /// </summary>
    private bool bAttachedCharEffect = false;
    private float fCharEffectTimer = 0.0f;

    private GkBattlePower kBattlePower = null;

    /// <summary>
    /// Clones owned by this dialog; they must be destroyed through ExpireMyChar and
    /// ExpireSoulMonster before being replaced or when the dialog closes.
    /// </summary>
    private GameObject pkMyCloneChar = null;
    private GameObject pkSoulMonster = null;
    private List<GameObject> kClearVocList = null;
    /// <summary>
    /// False means Update should rebuild the clones; SetCharInfo clears it and MakeCharModelInfo
    /// sets it.
    /// </summary>
    private bool bLoadChar = false;

    public CharInfoDlg()
    {
    }

    /// <summary>
    /// Registration and listener wiring must run before SetCharInfo, because SetCharInfo relies on
    /// kBattlePower and kClearVocList being created here.
    /// </summary>
    void Start()
    {
        SetDialog(eUIDialogID.UID_CHARINFO_DLG);
        TSingleton<GkUIManager>.Instance.RegistGlobalUI(this.gameObject);

        // Slot labels start hidden and are only shown when SetCharInfo or UpdateWeapon finds a
        // matching item.
        for (int i = 0; i < pkSlotText.Length; ++i)
        {
            if (pkSlotText[i] != null)
                pkSlotText[i].gameObject.SetActive(false);
        }

        if (pkIncSTR != null)
            pkIncSTR.onClick.AddListener(OnClickIncreaseSTR);
        if (pkIncDEX != null)
            pkIncDEX.onClick.AddListener(OnClickIncreaseDEX);
        if (pkIncPHY != null)
            pkIncPHY.onClick.AddListener(OnClickIncreasePHY);
        if (pkIncINT != null)
            pkIncINT.onClick.AddListener(OnClickIncreaseINT);
        if (pkIncLUC != null)
            pkIncLUC.onClick.AddListener(OnClickIncreaseLUC);
        if (pkIncHP != null)
            pkIncHP.onClick.AddListener(OnClickIncreaseHP);
        if (pkIncMP != null)
            pkIncMP.onClick.AddListener(OnClickIncreaseMP);

        // Both the view button and the upgrade button open the vocation list.
        if (pkViewVocation != null)
            pkViewVocation.onClick.AddListener(OnClickUpgradeChar);
        if (pkUpgradeChar != null)
            pkUpgradeChar.onClick.AddListener(OnClickUpgradeChar);
        if (pkStatHelp != null)
            pkStatHelp.onClick.AddListener(OnClickStatHelp);
        if (pkAgeHelp != null)
            pkAgeHelp.onClick.AddListener(OnClickAgeHelp);

        if (pkVocationClose != null)
            pkVocationClose.onClick.AddListener(OnClickVocationClose);

        if (pkVocationHelpArea != null)
            pkVocationHelpArea.gameObject.SetActive(false);

        if (pkVocationData != null)
            pkVocationData.gameObject.SetActive(false);

        bFullStat = false;
        fUpdateStatTime = 0.0f;
        nAddStat = 0;

        nVIPItem = 0;
        nWeaponItem = 0;
        nTicketItem = 0;
        bHaveVIP = false;
        bHaveWeapon = false;
        bHaveTicket = false;
        bHaveSoulStone = false;
        nVIPTime = 0;
        fVIPUpdateTime = 0.0f;
        nTicketTime = 0;
        fTicketUpdateTime = 0.0f;
        nSoulStoneTime = 0;
        fSoulStoneUpdateTime = 0.0f;

        bReadyVocationList = false;
        fVocationDataHeight = 150.0f;

        bAttachedCharEffect = false;
        fCharEffectTimer = 0.0f;

        // The battle power calculator is bound to the player's character once; UpdateStatInfo
        // recalculates it on each redraw.
        kBattlePower = new GkBattlePower();
        kBattlePower.SetCharInfo(TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR));

        kClearVocList = new List<GameObject>();
        // Run before SetShow(false) so the block image and list start hidden; if the list object
        // is already inactive, the call returns without touching anything.
        ShowHideVocationList(false);
        AddCloseButton();
        SetNeedBackground(true);
        SetShow(false);
    }

    /// <summary>
    /// Per frame, in this order: HP/MP regeneration, the three slot countdowns, a pending clone
    /// build, and the end of the stat lock after an increase.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (bFullStat == false)
            CheckUpdateStat();

        if (bHaveVIP == true)
            UpdateVIPTime();
        if (bHaveTicket == true)
            UpdateTicketTime();
        if (bHaveSoulStone == true)
            UpdateSoulStoneTime();

        // The clone is only built after the show animation settles, so the clones are placed
        // against the final position of pkCharBottom.
        if (bLoadChar == false)
        {
            if (IsStableShowAni() == true)
                MakeCharModelInfo();
        }

        if (bAttachedCharEffect == true)
        {
            if (fCharEffectTimer < Time.time)
            {
                bAttachedCharEffect = false;
                UpdateStatInfo();
            }
        }
    }

    /// <summary>
    /// Refreshes every panel from the player's character and then shows the dialog; it returns
    /// silently if the character or its vocation info is missing. Setting bLoadChar to false here
    /// makes Update rebuild the 3D clones on a later frame.
    /// </summary>
    public void SetCharInfo()
    {
        GkCharUser user = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
        if (user == null)
            return;

        CHAR_VOCATIONINFO vocinfo = user.GetCharVocationInfo();
        if (vocinfo == null)
            return;

        // 캐릭터 이름
        if (pkCharName != null)
            pkCharName.text = string.Format("{0} Lv.{1} (Age: {2})", user.GetCharName(), user.GetCharLevel(), user.GetPlayAge());

        // 종족, 직업 아이콘
        if (pkCharRace != null)
        {
            // Race background uses the sprite named after the race plus the suffix Flag, and the
            // race icon uses the bare race name.
            pkRaceBG.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(user.GetCharRace() + "Flag");
            pkCharRace.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(user.GetCharRace());
        }

        // 종족명
        if (pkRaceText != null)
            pkRaceText.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem(user.GetCharRace());

        // 직업 아이콘
        if (pkCharVocation != null)
            pkCharVocation.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(user.GetCharVocation());

        // 직업명
        if (pkVocationText != null)
            pkVocationText.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem(user.GetCharVocation());

        // 무기
        UpdateWeapon(user.GetEquipInfo());

        // VIP 아이템
        bHaveVIP = false;
        // The slot object is reactivated each refresh because UpdateVIPTime hides it on expiry.
        pkVIPSlot.gameObject.SetActive(true);
        GkCharBuffInfo VIPBuffInfo = user.GetBuffInfoByID(15);
        // A buff counts only if it has an item unique above zero and has not expired; otherwise
        // the slot shows the empty icon at 70% alpha.
        if (VIPBuffInfo != null && VIPBuffInfo.m_nItemUnique > 0 && (VIPBuffInfo.IsExpiredTime() == false))
        {
            ITEM_INFO iteminfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(VIPBuffInfo.m_nItemUnique.ToString());
            if (iteminfo != null)
            {
                nVIPItem = iteminfo.ITEMUNIQUE;
                pkVIPSlot.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(iteminfo.ICONNAME);
                pkVIPSlot.canvasRenderer.SetAlpha(1.0f);
                // Negative end dates clamp to zero, which UpdateVIPTime treats as no countdown.
                nVIPTime = Math.Max(0L, (long)VIPBuffInfo.m_nEndDate);
                fVIPUpdateTime = 0.0f;
                bHaveVIP = true;
            }
        }

        // If the item lookup fails, bHaveVIP stays false and this block draws the empty slot.
        if (bHaveVIP == false)
        {
            pkVIPSlot.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptyTicket");
            pkVIPSlot.canvasRenderer.SetAlpha(0.7f);
            pkVIPTimer.text = string.Empty;
        }

        // Ticket 아이템
        bHaveTicket = false;
        pkTicketSlot.gameObject.SetActive(true);
        GkCharBuffInfo ticketBuffInfo = user.GetBuffInfoByID(6);
        if (ticketBuffInfo != null && ticketBuffInfo.m_nItemUnique > 0 && (ticketBuffInfo.IsExpiredTime() == false))
        {
            ITEM_INFO iteminfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(ticketBuffInfo.m_nItemUnique.ToString());
            if (iteminfo != null)
            {
                nTicketItem = iteminfo.ITEMUNIQUE;
                pkTicketSlot.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(iteminfo.ICONNAME);
                pkTicketSlot.canvasRenderer.SetAlpha(1.0f);
                nTicketTime = Math.Max(0L, (long)ticketBuffInfo.m_nEndDate);
                fTicketUpdateTime = 0.0f;

                // 아이템 레벨/이름
                string itemname = string.Format("{0}: {1} Lv.{2}", TSingleton<GkTextManager>.Instance.GetTextFromSystem("ticketslot"), TSingleton<GkTextManager>.Instance.GetTextFromItem(iteminfo.ITEMNAME), iteminfo.ITEMLEVEL);
                pkSlotText[1].text = itemname;
                pkSlotText[1].gameObject.SetActive(true);

                bHaveTicket = true;
            }
        }

        if (bHaveTicket == false)
        {
            pkTicketSlot.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptyTicket");
            pkTicketSlot.canvasRenderer.SetAlpha(0.7f);
            pkTicketTimer.text = string.Empty;
            pkSlotText[1].gameObject.SetActive(false);
        }

        // 몬스터 영혼
        bHaveSoulStone = false;
        pkSoulStoneSlot.gameObject.SetActive(true);
        // The soul stone comes from the character's soul monster kind and time rather than a buff;
        // it shows only when the kind is in the data table and the time is above zero.
        int soulmontime = user.GetSoulMonsterTime();
        int soulstoneid = user.GetSoulMonsterKind();
        CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(soulstoneid.ToString());
        if (kindinfo != null && soulmontime > 0)
        {
            pkSoulStoneSlot.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(kindinfo.BUNDLE);
            pkSoulStoneSlot.canvasRenderer.SetAlpha(1.0f);
            nSoulStoneTime = Math.Max(0L, (long)soulmontime);
            fSoulStoneUpdateTime = 0.0f;
            CHAR_MONSTERINFO monsterinfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(kindinfo.NAMEKEY);
            // The slot label is only filled when a monster entry exists for the kind's name key,
            // so the icon can show without the label.
            if (monsterinfo != null)
            {
                string itemname = string.Format("{0}: {1} Lv.{2}", TSingleton<GkTextManager>.Instance.GetTextFromSystem("soulslot"), monsterinfo.NAMEKEY, monsterinfo.BASELEVEL);
                pkSlotText[2].text = itemname;
                pkSlotText[2].gameObject.SetActive(true);
            }

            bHaveSoulStone = true;
        }

        if (bHaveSoulStone == false)
        {
            pkSoulStoneSlot.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptySoul");
            pkSoulStoneSlot.canvasRenderer.SetAlpha(0.7f);
            pkSoulStoneTimer.text = string.Empty;
            pkSlotText[2].gameObject.SetActive(false);
        }

        // 경험치
        float exprate = fExpGageBarWidth;
        // Before max level, the gauge shows EXP earned within the current level and the ratio
        // toward the next one, for example 0.25 gives a 200 pixel bar out of 800.
        long expbase = user.GetCurrentExp();
        string exprateText = string.Empty;
        if (user.IsMaxLevel() == false)
        {
            float expper = user.GetPercentExpForNext();
            exprateText = string.Format("Exp : {0:n0} ({1:n1}%) / Next Level : {2:n0}", (expbase - user.GetCurrentLevelExp()), (expper * 100.0f), user.GetNeedExpForNext());
            exprate = fExpGageBarWidth * expper;
        }
        else
        {
            // At max level, EXP is measured against the vocation's ENHANCEEXP. For example, 1500
            // against 1000 prints 150.0% while Mathf.Min caps the bar at the full 800 pixels.
            float expper = (float)expbase / (float)vocinfo.ENHANCEEXP;
            exprateText = string.Format("Exp : {0:n0} ({1:n1}%)", expbase, (expper * 100.0f));
            exprate = fExpGageBarWidth * Mathf.Min(1.0f, expper);
        }

        if (pkExpInfo != null)
            pkExpInfo.text = exprateText;
        if (pkExpBar != null)
            pkExpBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, exprate);

        // 체력
        int curhp = user.GetHP();
        int maxhp = user.GetMaxHP();
        if (pkHPInfo != null)
            pkHPInfo.text = string.Format("HP : {0:n0} / {1:n0}", curhp.ToString(), maxhp.ToString());
        if (pkHPBar != null)
            pkHPBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fHpMpGageBarWidth * ((float)curhp / (float)maxhp));

        // 마나
        int curmp = user.GetMP();
        int maxmp = user.GetMaxMP();
        if (pkMPInfo != null)
            pkMPInfo.text = string.Format("MP : {0:n0} / {1:n0}", curmp.ToString(), maxmp.ToString());
        if (pkMPBar != null)
            pkMPBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fHpMpGageBarWidth * ((float)curmp / (float)maxmp));

        // 스탯
        UpdateStatInfo();

        // 전체 전직 목록
        GkCharStatInfo statinfo = user.GetStatInfo();
        if (statinfo != null)
        {
            StringBuilder sb = new StringBuilder();
            int count = 0;
            // Walks every base vocation and lists those that are the character's base vocation or
            // whose bit is set in the stat info, where bit = 1 << index (index 3 checks 8).
            for (eCharBaseVocation voc = (eCharBaseVocation)0; (int)voc < (int)eCharBaseVocation.MAX_BASEVOC_NUM; ++voc)
            {
                int idx = (int)voc;
                if (user.GetBaseVocation() == voc || statinfo.IsHaveVocation((0x01 << idx)) == true)
                {
                    if (count > 0)
                        sb.Append(", ");
                    // Display names come from the enum name with the VOC_ prefix removed, used as
                    // a system text key.
                    string vocationName = TSingleton<GkTextManager>.Instance.GetTextFromSystem(voc.ToString().Replace("VOC_", string.Empty));
                    sb.Append(vocationName);
                    ++count;
                }
            }
            if (count == 0)
                pkMasterVocation.text = TSingleton<GkTextManager>.Instance.GetTextFromUI("empty");
            else
                pkMasterVocation.text = sb.ToString();
        }

        // 레벨업 버튼
        pkUpgradeChar.gameObject.SetActive(user.IsMaxLevel());

        // 체력, 마나 꽉차면 정지
        if (curhp == maxhp && curmp == maxmp)
            bFullStat = true;

        bFullStat = false;
        // Starts the three-second HP/MP regeneration clock; each step adds GetVocGrade() + 1, so
        // grade 2 adds 3.
        fUpdateStatTime = Time.time;
        nAddStat = user.GetVocGrade() + 1;
        bLoadChar = false;

        string nationalcode = user.GetCharCountryCode();
        NATIONAL_INFO findnationinfo = TSingleton<GkGameDataManager>.Instance.GetNationalInfo(nationalcode);
        if (findnationinfo != null)
        {
            // Flag sprites are named by the zero-based index, so NATIONALINDEX 5 selects
            // NationalFlag_4.
            string flagname = string.Format("NationalFlag_{0}", findnationinfo.NATIONALINDEX - 1);

            Sprite sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(flagname);
            if (sprite != null && pkNationalFlag != null)
                pkNationalFlag.sprite = sprite;

            if (pkNationalName != null)
                pkNationalName.text = string.Format("{0}", findnationinfo.COUNTRYNAME);
        }

        SetShow(true);
    }

    /// <summary>
    /// Shows the equipped weapon's icon and label, or the empty weapon icon. A weapon-attribute
    /// item also gets a grade icon created under the slot object, and the empty branch deletes
    /// every child of the slot, which removes any earlier grade icon.
    /// </summary>
    public void UpdateWeapon(GkCharEquipInfo equipinfo)
    {
        bHaveWeapon = false;
        if (equipinfo != null)
        {
            nWeaponItem = equipinfo.GetEquipItemUnique(eCharEquipType.EQUIP_WEAPON);
            if (nWeaponItem > 0)
            {
                ITEM_INFO iteminfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(nWeaponItem.ToString());
                if (iteminfo != null)
                {
                    pkWeaponSlot.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(iteminfo.ICONNAME);
                    pkWeaponSlot.canvasRenderer.SetAlpha(1.0f);

                    // 아이템 레벨/이름
                    string itemname = string.Format("{0}: {1} Lv.{2}", TSingleton<GkTextManager>.Instance.GetTextFromSystem("weaponslot"), TSingleton<GkTextManager>.Instance.GetTextFromItem(iteminfo.ITEMNAME), iteminfo.ITEMLEVEL);
                    pkSlotText[0].text = itemname;
                    pkSlotText[0].gameObject.SetActive(true);

                    bHaveWeapon = true;

                    if (iteminfo.IsATB(ITEMATB.WEAPON) == true)
                        TSingleton<GkUIManager>.Instance.MakeWeaponGradeIcon(pkWeaponSlot.gameObject, iteminfo.ITEMLEVEL);
                }
            }
        }

        if (bHaveWeapon == false)
        {
            pkWeaponSlot.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptyWeapon");
            pkWeaponSlot.canvasRenderer.SetAlpha(0.7f);
            pkSlotText[0].gameObject.SetActive(false);

            SPUtil.DeleteChildAll(pkWeaponSlot.transform);
        }
    }

    /// <summary>
    /// Refreshes the VIP countdown label at most once per second; the zero initial update time lets
    /// the first call run at once. On expiry it clears the item so its tooltip stops opening and
    /// hides the whole slot, not just the icon.
    /// </summary>
    void UpdateVIPTime()
    {
        if (nVIPTime <= 0)
            return;

        // 1초 단위로 갱신시간을 체크
        if (fVIPUpdateTime > 0.0f && (Time.time - fVIPUpdateTime) < 1.0f)
            return;

        double remainsec = SPUtil.GetRemainSeconds((double)(nVIPTime));
        if (remainsec <= 0)
        {
            nVIPItem = 0;
            nVIPTime = 0;
            bHaveVIP = false;
            pkVIPSlot.gameObject.SetActive(false);
            return;
        }

        if (pkVIPTimer != null)
            pkVIPTimer.text = SPUtil.GetTimeString(remainsec);

        fVIPUpdateTime = Time.time;
    }

    /// <summary>
    /// Same one-second countdown as the VIP slot; on expiry it also hides the ticket label at slot
    /// text index 1.
    /// </summary>
    void UpdateTicketTime()
    {
        if (nTicketTime <= 0)
            return;

        // 1초 단위로 갱신시간을 체크
        if (fTicketUpdateTime > 0.0f && (Time.time - fTicketUpdateTime) < 1.0f)
            return;

        double remainsec = SPUtil.GetRemainSeconds((double)(nTicketTime));
        if (remainsec <= 0)
        {
            nTicketItem = 0;
            nTicketTime = 0;
            bHaveTicket = false;
            pkTicketSlot.gameObject.SetActive(false);
            pkSlotText[1].gameObject.SetActive(false);
            return;
        }

        if (pkTicketTimer != null)
            pkTicketTimer.text = SPUtil.GetTimeString(remainsec);

        fTicketUpdateTime = Time.time;
    }

    /// <summary>
    /// Same countdown for the soul stone; on expiry it also destroys the soul monster clone, which
    /// stays gone until the next MakeCharModelInfo.
    /// </summary>
    void UpdateSoulStoneTime()
    {
        if (nSoulStoneTime <= 0)
            return;

        // 1초 단위로 갱신시간을 체크
        if (fSoulStoneUpdateTime > 0.0f && (Time.time - fSoulStoneUpdateTime) < 1.0f)
            return;

        double remainsec = SPUtil.GetRemainSeconds((double)(nSoulStoneTime));
        if (remainsec <= 0)
        {
            nSoulStoneTime = 0;
            bHaveSoulStone = false;
            pkSoulStoneSlot.gameObject.SetActive(false);
            ExpireSoulMonster();
            pkSlotText[2].gameObject.SetActive(false);
            return;
        }

        if (pkSoulStoneTimer != null)
            pkSoulStoneTimer.text = SPUtil.GetTimeString(remainsec);

        fSoulStoneUpdateTime = Time.time;
    }

    /// <summary>
    /// Every three seconds adds nAddStat to HP, or to MP only once HP is full, so MP waits until HP
    /// reaches its maximum. The value is read back from the character after setting, so the labels
    /// show what the character stored. When both are full it sets bFullStat, and Update stops
    /// calling this.
    /// </summary>
    void CheckUpdateStat()
    {
        if (fUpdateStatTime == 0.0f)
            return;

        // 3초 단위로 체크
        if ((Time.time - fUpdateStatTime) < 3.0f)
            return;

        GkCharUser user = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
        if (user == null)
            return;

        int curhp = user.GetHP();
        int maxhp = user.GetMaxHP();
        int curmp = user.GetMP();
        int maxmp = user.GetMaxMP();
        if (curhp == maxhp && curmp == maxmp)
        {
            bFullStat = true;
            return;
        }

        if (curhp < maxhp)
        {
            user.SetChangeHP(curhp + nAddStat);
            curhp = user.GetHP();
            if (pkHPInfo != null)
                pkHPInfo.text = string.Format("HP : {0} / {1}", curhp.ToString(), maxhp.ToString());
            if (pkHPBar != null)
                pkHPBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fHpMpGageBarWidth * ((float)curhp / (float)maxhp));
        }
        else if (curmp < maxmp)
        {
            user.SetChangeMP(curmp + nAddStat);
            curmp = user.GetMP();
            if (pkMPInfo != null)
                pkMPInfo.text = string.Format("MP : {0} / {1}", curmp.ToString(), maxmp.ToString());
            if (pkMPBar != null)
                pkMPBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fHpMpGageBarWidth * ((float)curmp / (float)maxmp));
        }

        fUpdateStatTime = Time.time;
    }

    /// <summary>
    /// Recomputes battle power, then redraws stat values against vocation caps, the button states,
    /// points and derived powers; it does nothing while the post-increase effect lock is active.
    /// </summary>
    public void UpdateStatInfo()
    {
        if (bAttachedCharEffect == true)
            return;

        GkCharUser user = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
        if (user == null)
            return;

        CHAR_VOCATIONINFO vocinfo = user.GetCharVocationInfo();
        if (vocinfo == null)
            return;
        
        // 스탯
        kBattlePower.CalcStat(false);

        if (pkStatSTR != null)
            pkStatSTR.text = string.Format("{0} / {1}", user.GetSTR(), vocinfo.MAXSTR);
        if (pkStatDEX != null)
            pkStatDEX.text = string.Format("{0} / {1}", user.GetDEX(), vocinfo.MAXDEX);
        if (pkStatPHY != null)
            pkStatPHY.text = string.Format("{0} / {1}", user.GetPHY(), vocinfo.MAXPHY);
        if (pkStatINT != null)
            pkStatINT.text = string.Format("{0} / {1}", user.GetINT(), vocinfo.MAXINT);
        if (pkStatLUC != null)
            pkStatLUC.text = string.Format("{0} / {1}", user.GetLUC(), vocinfo.MAXLUC);

        // Each call also sets the matching button's interactable state as a side effect.
        CheckPossibleIncStat(eCharStatMode.STAT_STR);
        CheckPossibleIncStat(eCharStatMode.STAT_DEX);
        CheckPossibleIncStat(eCharStatMode.STAT_PHY);
        CheckPossibleIncStat(eCharStatMode.STAT_INT);
        CheckPossibleIncStat(eCharStatMode.STAT_LUC);
        CheckPossibleIncStat(eCharStatMode.STAT_HP);
        CheckPossibleIncStat(eCharStatMode.STAT_MP);

        // 스탯 포인트
        if (pkStatPoint != null)
            pkStatPoint.text = user.GetAddStatCount().ToString();

        // 레벨업 경험치
        if (pkEnhanceExp != null)
            pkEnhanceExp.text = string.Format("{0:n0}", vocinfo.ENHANCEEXP);

        // 항목별 상세
        if (pkAttactPower != null)
        {
            string szPowerText = string.Format("{0:n0}", kBattlePower.GetAttackPower());
            int buffRate;
            buffRate = user.GetBuffAttackRate();
            // Positive buff rates are appended as rich text, for example 1234 with 10 gives
            // 1,234<color=green>(+10%)</color>.
            if (buffRate > 0)
            {
                szPowerText += string.Format("<color=green>(+{0}%)</color>", buffRate);
            }

            pkAttactPower.SetText(szPowerText);
        }
        if (pkDefensePower != null)
        {
            string szPowerText = string.Format("{0:n0}", kBattlePower.GetDefensePower());
            int buffRate;
            buffRate = user.GetBuffDefenseRate();
            if (buffRate > 0)
            {
                szPowerText += string.Format("<color=green>(+{0}%)</color>", buffRate);
            }

            pkDefensePower.SetText(szPowerText);
        }
        if (pkSkillPower != null)
        {
            string szPowerText = string.Format("{0:n0}", kBattlePower.GetSkillPower());
            int buffRate;
            buffRate = user.GetBuffSkillRate();
            if (buffRate > 0)
            {
                szPowerText += string.Format("<color=green>(+{0}%)</color>", buffRate);
            }

            pkSkillPower.SetText(szPowerText);
        }
        if (pkMagicDefensePower != null)
        {
            string szPowerText = string.Format("{0:n0}", kBattlePower.GetMagicDefensePower());
            int buffRate;
            buffRate = user.GetBuffMagicDefRate();
            if (buffRate > 0)
            {
                szPowerText += string.Format("<color=green>(+{0}%)</color>", buffRate);
            }

            pkMagicDefensePower.SetText(szPowerText);
        }
        // The evasion ratio is shown as a truncated whole percent, for example 0.256 shows 25 %.
        if (pkEvasion != null)
            pkEvasion.text = ((int)(kBattlePower.GetEvasionRate() * 100.0f)).ToString() + " %";
        if (pkAttackInterval != null)
            pkAttackInterval.text = string.Format("{0:n2} s", kBattlePower.GetAttackInterval());
        // Max weight, HP and MP shown here are the vocation table caps, not the character's
        // current maxima.
        if (pkMaxWeight != null)
            pkMaxWeight.text = string.Format("{0:n0}", vocinfo.MAXWEIGHT);
        if (pkMaxMP != null)
            pkMaxMP.text = string.Format("{0:n0}", vocinfo.MAXMP);
        if (pkMaxHP != null)
            pkMaxHP.text = string.Format("{0:n0}", vocinfo.MAXHP);
    }

    /// <summary>
    /// Decides whether a stat can be raised and sets that stat's button to match; in a battle scene
    /// it returns false without touching any button. With spare points only the stat cap matters.
    /// With no points, the vocation grade must be nonzero and current EXP must reach ENHANCEEXP.
    /// </summary>
    bool CheckPossibleIncStat(eCharStatMode statmode)
    {
        if (GkScene.IsBattleScene() == true)
            return false;
        
        GkCharUser user = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
        if (user == null)
            return false;

        CHAR_VOCATIONINFO vocinfo = user.GetCharVocationInfo();
        if (vocinfo == null)
            return false;

        bool bpossible = true;

        // 포인트가 없을 경우
        if (user.GetAddStatCount() <= 0)
        {
            // 마스터 전직이 없으면
            if (vocinfo.GRADE == 0)
                bpossible = false;

            // 경험치 게이지가 부족할 경우
            if (user.GetCurrentExp() < vocinfo.ENHANCEEXP)
                bpossible = false;
        }

        switch (statmode)
        {
            case eCharStatMode.STAT_STR:
                if (bpossible == true && user.GetSTR() >= vocinfo.MAXSTR)
                    bpossible = false;
                if (pkIncSTR != null)
                    pkIncSTR.interactable = bpossible;
                break;
            case eCharStatMode.STAT_DEX:
                if (bpossible == true && user.GetDEX() >= vocinfo.MAXDEX)
                    bpossible = false;
                if (pkIncDEX != null)
                    pkIncDEX.interactable = bpossible;
                break;
            case eCharStatMode.STAT_PHY:
                if (bpossible == true && user.GetPHY() >= vocinfo.MAXPHY)
                    bpossible = false;
                if (pkIncPHY != null)
                    pkIncPHY.interactable = bpossible;
                break;
            case eCharStatMode.STAT_INT:
                if (bpossible == true && user.GetINT() >= vocinfo.MAXINT)
                    bpossible = false;
                if (pkIncINT != null)
                    pkIncINT.interactable = bpossible;
                break;
            case eCharStatMode.STAT_LUC:
                if (bpossible == true && user.GetLUC() >= vocinfo.MAXLUC)
                    bpossible = false;
                if (pkIncLUC != null)
                    pkIncLUC.interactable = bpossible;
                break;
            // HP and MP compare the character's maximum against the cap and also need a nonzero
            // grade even when points are available.
            case eCharStatMode.STAT_HP:
                if (bpossible == true && user.GetMaxHP() >= vocinfo.MAXHP)
                    bpossible = false;
                if (vocinfo.GRADE == 0)
                    bpossible = false;
                if (pkIncHP != null)
                    pkIncHP.interactable = bpossible;
                break;
            case eCharStatMode.STAT_MP:
                if (bpossible == true && user.GetMaxMP() >= vocinfo.MAXMP)
                    bpossible = false;
                if (vocinfo.GRADE == 0)
                    bpossible = false;
                if (pkIncMP != null)
                    pkIncMP.interactable = bpossible;
                break;
            default:
                return false;
        }

        return bpossible;
    }

    /// <summary>
    /// Clones the character's 3D root, makes it kinematic and removes its name panel and fake
    /// shadow. It then places the clone at pkCharBottom, 300 units in front of the parent on z, and
    /// moves it to the Particle layer. The scale multiplies by 50 * screenrate and then divides by
    /// screenrate above 1, so 1.5 ends at 50 while 0.8 ends at 40.
    /// </summary>
    void MakeCharModelInfo()
    {
        GkCharUser user = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
        if (user == null)
            return;

        // Destroys the previous clone first so repeated builds do not leave copies behind.
        ExpireMyChar();

        float oldscale = 1.0f;
        float scale = 50.0f;
        float screenrate = TSingleton<GameClient>.Instance.GetScreenWorldRate();
        pkMyCloneChar = GameObject.Instantiate(user.Get3DChar().GetRootGameObject());
        if (pkMyCloneChar != null)
        {
            Rigidbody body = pkMyCloneChar.GetComponent<Rigidbody>();
            if (body != null)
            {
                body.isKinematic = true;
            }

            Transform trNamePanel = SPUtil.GetChild(pkMyCloneChar.transform, "NamePanel(Clone)");
            if (trNamePanel != null)
                DestroyImmediate(trNamePanel.gameObject);

            Transform trFakeShadow = SPUtil.GetChild(pkMyCloneChar.transform, "fakeshadow(Clone)");
            if (trFakeShadow != null)
                DestroyImmediate(trFakeShadow.gameObject);

            oldscale = user.Get3DChar().WorldBaseScale();

            Vector3 newpos = pkCharBottom.transform.position;
            // With a soul monster present, the character shifts 60 units left to make room for the
            // monster placed 130 units right.
            if (bHaveSoulStone == true)
                newpos.x -= 60.0f;

            newpos.z = base.transform.parent.position.z - 300.0f;
            pkMyCloneChar.transform.position = newpos;
            pkMyCloneChar.transform.localRotation = Quaternion.Euler(5.0f, -190.0f, 0.0f);
            pkMyCloneChar.transform.localScale *= (scale * screenrate);
            if (screenrate > 1.0f)
            {
                pkMyCloneChar.transform.localScale /= screenrate;
            }
            SPUtil._SetLayerRecursively(LayerMask.NameToLayer("Particle"), pkMyCloneChar.transform);
        }

        if (bHaveSoulStone == true)
        {
            ExpireSoulMonster();

            // The soul monster is found among loaded characters by an id derived from the
            // character unique plus a fixed offset; if it is not loaded, no monster clone is made.
            int uid = 120001 + user.GetCharUnique();

            GkCharMonster findmon = TSingleton<GkCharManager>.Instance.GetCharByCharUnique(uid) as GkCharMonster;
            if (findmon != null)
            {
                pkSoulMonster = GameObject.Instantiate(findmon.Get3DChar().GetRootGameObject());
                if (pkSoulMonster != null)
                {
                    Rigidbody body = pkSoulMonster.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        body.isKinematic = true;
                    }

                    Transform trNamePanel = SPUtil.GetChild(pkSoulMonster.transform, "NamePanel(Clone)");
                    if (trNamePanel != null)
                        DestroyImmediate(trNamePanel.gameObject);

                    Transform trFakeShadow = SPUtil.GetChild(pkSoulMonster.transform, "fakeshadow(Clone)");
                    if (trFakeShadow != null)
                        DestroyImmediate(trFakeShadow.gameObject);

                    float oldmonsterscale = findmon.Get3DChar().WorldBaseScale();

                    Vector3 newpos = pkCharBottom.transform.position;
                    newpos.x += 130;
                    newpos.z = base.transform.parent.position.z - 300.0f;
                    pkSoulMonster.transform.position = newpos;
                    pkSoulMonster.transform.LookAt(Vector3.forward);
                    // Scales the monster relative to the character's base scale and then by 60% of
                    // the character factor; with base scales 1 and 2 that gives 0.5 * 30 = 15. It
                    // is then lifted by its capsule offset times that scale.
                    pkSoulMonster.transform.localScale *= (oldscale / oldmonsterscale) * (scale * 0.6f);
                    pkSoulMonster.transform.Translate(Vector3.up * findmon.Get3DChar().CapsuleDiff() * (pkSoulMonster.transform.localScale.x));
                    SPUtil._SetLayerRecursively(LayerMask.NameToLayer("Particle"), pkSoulMonster.transform);
                }
            }
        }

        bLoadChar = true;
    }

    /// <summary>
    /// Tooltip handlers do nothing when their slot's item unique is zero, and anchor the tooltip at
    /// the slot's x and y.
    /// </summary>
    public void OnClickShowVIPInfo()
    {
        if (nVIPItem == 0)
            return;

        Vector2 targetpos = Vector2.zero;
        targetpos.x = pkVIPSlot.transform.position.x;
        targetpos.y = pkVIPSlot.transform.position.y;
        TSingleton<GkUIManager>.Instance.ShowItemTooltip(nVIPItem, targetpos, GetUID());
    }

    public void OnClickShowWeaponInfo()
    {
        if (nWeaponItem == 0)
            return;

        Vector2 targetpos = Vector2.zero;
        targetpos.x = pkWeaponSlot.transform.position.x;
        targetpos.y = pkWeaponSlot.transform.position.y;
        TSingleton<GkUIManager>.Instance.ShowItemTooltip(nWeaponItem, targetpos, GetUID());

        // 클론 캐릭터 가림
        ShowHideCloneChar(false);
    }

    public void OnClickShowTicketInfo()
    {
        if (nTicketItem == 0)
            return;

        Vector2 targetpos = Vector2.zero;
        targetpos.x = pkTicketSlot.transform.position.x;
        targetpos.y = pkTicketSlot.transform.position.y;
        TSingleton<GkUIManager>.Instance.ShowItemTooltip(nTicketItem, targetpos, GetUID());
    }

    // 스텟 보내기 
    void OnClickIncreaseSTR()
    {
        SendPacketIncStat(eCharStatMode.STAT_STR);
    }

    void OnClickIncreaseDEX()
    {
        SendPacketIncStat(eCharStatMode.STAT_DEX);
    }

    void OnClickIncreasePHY()
    {
        SendPacketIncStat(eCharStatMode.STAT_PHY);
    }

    void OnClickIncreaseINT()
    {
        SendPacketIncStat(eCharStatMode.STAT_INT);
    }

    void OnClickIncreaseLUC()
    {
        SendPacketIncStat(eCharStatMode.STAT_LUC);
    }

    void OnClickIncreaseHP()
    {
        SendPacketIncStat(eCharStatMode.STAT_HP);
    }

    void OnClickIncreaseMP()
    {
        SendPacketIncStat(eCharStatMode.STAT_MP);
    }

    void DisableStatButton()
    {
        if (pkIncSTR != null)
            pkIncSTR.interactable = false;
        if (pkIncDEX != null)
            pkIncDEX.interactable = false;
        if (pkIncPHY != null)
            pkIncPHY.interactable = false;
        if (pkIncINT != null)
            pkIncINT.interactable = false;
        if (pkIncLUC != null)
            pkIncLUC.interactable = false;
        if (pkIncHP != null)
            pkIncHP.interactable = false;
        if (pkIncMP != null)
            pkIncMP.interactable = false;
    }

    /// <summary>
    /// Re-checks the rule, sends the increase request, and plays a three-second level-up effect on
    /// the clone. All stat buttons are disabled and redraws are locked for three seconds, after
    /// which Update calls UpdateStatInfo to re-enable the buttons that qualify.
    /// </summary>
    void SendPacketIncStat(eCharStatMode statmode)
    {
        bool bpossible = CheckPossibleIncStat(statmode);
        if(bpossible == true)
        {
            GkCharUser user = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
            if (user == null)
                return;

            CHAR_VOCATIONINFO vocinfo = user.GetCharVocationInfo();
            if (vocinfo == null)
                return;

            SPPacket.SOCKET_CHAR_INCSTAT_REQ req = new SPPacket.SOCKET_CHAR_INCSTAT_REQ();
            req.statmode = (int)statmode;

            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_CHAR_INCSTAT_REQ, req);

            PushCharEffect(eEffectType.EFFECT_LEVELUP, 50.0f, 3.0f);
            bAttachedCharEffect = true;
            fCharEffectTimer = Time.time + 3.0f;

            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ENHANCE");

            DisableStatButton();
        }
    }

    /// <summary>
    /// Spawns the effect at the character clone, so pkMyCloneChar must already exist from
    /// MakeCharModelInfo.
    /// </summary>
    public void PushCharEffect(eEffectType effect, float scale, float lifetime)
    {
        GkEffectBase newbase = TSingleton<GkEffectManager>.Instance.AddEffect(effect, pkMyCloneChar.transform.position);
        if (newbase != null)
        {
            GameObject effectobject = newbase.GetEffectObject();
            if (effectobject != null)
            {
                SPUtil._SetParticleLayer(CharDefine.Layer_Paticle, effectobject.transform);
            }

            newbase.ChangeScale(scale);
            newbase.SetLifeTime(lifetime);
        }
    }

    public void ShowHideCloneChar(bool bShow)
    {
        if (pkMyCloneChar != null)
            pkMyCloneChar.SetActive(bShow);

        if (pkSoulMonster != null)
            pkSoulMonster.SetActive(bShow);
    }

    /// <summary>
    /// Does nothing if the list is already in the requested state; otherwise toggles the blocker
    /// and list and hides the clones while the list is open. Opening also hides the help area and
    /// builds or refreshes the rows.
    /// </summary>
    public void ShowHideVocationList(bool bShow)
    {
        if (pkVocationList.activeInHierarchy == bShow)
            return;

        pkBlockImage.SetActive(bShow);
        pkVocationList.SetActive(bShow);

        ShowHideCloneChar(!bShow);

        // 현재 캐릭터가 가질 수 있는 전직 목록
        if (bShow == true)
        {
            if (pkVocationHelpArea != null)
                pkVocationHelpArea.gameObject.SetActive(false);

            PrepareVocationList();
        }
    }

    /// <summary>
    /// Destroys every created vocation row and clears the ready flag, so the next open rebuilds the
    /// rows from the data table.
    /// </summary>
    public void ClearVocationList()
    {
        for (int i = 0; i < kClearVocList.Count; ++i)
        {
            DestroyImmediate(kClearVocList[i].gameObject, false);
        }

        kClearVocList.Clear();

        bReadyVocationList = false;
    }

    /// <summary>
    /// Creates one row per base vocation found in the data table, cloned from the inactive template
    /// into its parent. Without an OP level, rows above the current grade plus one are skipped, so
    /// grade 1 shows grades up to 2. Four rows set the content height to 600.
    /// </summary>
    void PrepareVocationList()
    {
        GkCharUser user = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (user == null)
            return;

        if (pkVocationData == null)
            return;

        if (bReadyVocationList == false)
        {
            CHAR_VOCATIONINFO vocinfo = null;
            int count = 0;
            for (eCharBaseVocation voc = (eCharBaseVocation)0; (int)voc < (int)eCharBaseVocation.MAX_BASEVOC_NUM; ++voc)
            {
                string vocationName = voc.ToString().Replace("VOC_", string.Empty);
                vocinfo = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(vocationName);
                if (vocinfo == null)
                    continue;

                // OP 레벨이 있을 경우에만 모든 전직 목록이 보인다
                if (user.GetOPLevel() <= 0 && vocinfo.GRADE > (user.GetVocGrade() + 1))
                {
                    continue;
                }

                UIVocationData newdata = Instantiate(pkVocationData, pkVocationData.transform.parent);
                newdata.SetVocationData(vocinfo);
                newdata.gameObject.SetActive(true);

                // 직업 오브젝트
                kClearVocList.Add(newdata.gameObject);
                ++count;
            }

            if (count > 0)
                pkContentRect.sizeDelta = new Vector2(0.0f, fVocationDataHeight * count);

            bReadyVocationList = true;
        }

        RefreshVocationList();
    }

    /// <summary>
    /// Sets each row's status: a vocation already held is MASTER_WAIT; grade 0, or the next grade
    /// of a base master vocation, is MASTER_DONE; anything else is NOT_MASTERED. The default
    /// GetComponentsInChildren overload skips inactive objects.
    /// </summary>
    void RefreshVocationList()
    {
        GkCharUser user = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (user == null)
            return;

        GkCharStatInfo statinfo = user.GetStatInfo();
        if (statinfo == null)
            return;

        CHAR_VOCATIONINFO uservocinfo = user.GetCharVocationInfo();
        if (uservocinfo == null)
            return;

        UIVocationData[] vocdatas = pkVocationList.GetComponentsInChildren<UIVocationData>();
        if (vocdatas == null || vocdatas.Length == 0)
            return;

        eVocationStatus status = eVocationStatus.MASTER_WAIT;
        int nVocationBit = 0;
        for (int i = 0; i < vocdatas.Length; ++i)
        {
            nVocationBit = 0x01 << (int)vocdatas[i].GetVocationType();
            if (statinfo.IsHaveVocation(nVocationBit) == true)
            {
                status = eVocationStatus.MASTER_WAIT;
            }
            else if (vocdatas[i].GetVocationGrade() == 0)
            {
                status = eVocationStatus.MASTER_DONE;
            }
            else if (user.IsBaseMasterVocation() == true && vocdatas[i].IsSameVocation(uservocinfo.NEXTGRADE) == true)
            {
                status = eVocationStatus.MASTER_DONE;
            }
            else
            {
                status = eVocationStatus.NOT_MASTERED;
            }

            vocdatas[i].SetVocationStatus(status);
        }
    }

    /// <summary>
    /// Fills the help panel with the vocation's name, its description from the character text
    /// table, and its five stat caps, then shows it; unknown vocations are ignored.
    /// </summary>
    public void ShowVocationHelp(string vocation, string textkey)
    {
        CHAR_VOCATIONINFO info = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(vocation);
        if (info == null)
            return;

        StringBuilder sb = new StringBuilder();
        sb.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromSystem(vocation));
        sb.AppendLine();
        sb.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromChar(textkey));
        sb.AppendLine();
        sb.AppendLine(string.Format("Max STR  :  <color=yellow>{0}</color>", info.MAXSTR));
        sb.AppendLine(string.Format("Max DEX  :  <color=yellow>{0}</color>", info.MAXDEX));
        sb.AppendLine(string.Format("Max PHY  :  <color=yellow>{0}</color>", info.MAXPHY));
        sb.AppendLine(string.Format("Max INT   :  <color=yellow>{0}</color>", info.MAXINT));
        sb.AppendLine(string.Format("Max LUC  :  <color=yellow>{0}</color>", info.MAXLUC));

        pkVocationHelpText.text = sb.ToString();
        pkVocationHelpArea.gameObject.SetActive(true);
    }

    void OnClickUpgradeChar()
    {
        ShowHideVocationList(true);
    }

    void ExpireMyChar()
    {
        if (pkMyCloneChar != null)
        {
            DestroyImmediate(pkMyCloneChar);
            pkMyCloneChar = null;
        }
    }

    void ExpireSoulMonster()
    {
        if (pkSoulMonster != null)
        {
            DestroyImmediate(pkSoulMonster);
            pkSoulMonster = null;
        }
    }

    /// <summary>
    /// Destroys both clones before the base close runs, so they do not outlive the dialog.
    /// </summary>
    protected override void onClickCloseDialog()
    {
        ExpireMyChar();
        ExpireSoulMonster();
        base.onClickCloseDialog();
    }

    void OnClickAgeHelp()
    {
        HelpDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_HELP_DLG) as HelpDlg;
        if (dlg != null)
        {
            dlg.SetAgeBuffHelp();
        }
    }

    void OnClickStatHelp()
    {
        HelpDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_HELP_DLG) as HelpDlg;
        if (dlg != null)
        {
            dlg.SetStatHelp();
        }
    }

    void OnClickVocationClose()
    {
        ShowHideVocationList(false);
    }

    /// <summary>
    /// Spawns the enhance effect 300 units right of and 300 units above the character bottom, 100
    /// units in front of the parent, scaled by 40 for three seconds.
    /// </summary>
    public void PushEnhanceEffect()
    {
        Vector3 charpos = pkCharBottom.transform.position;
        charpos.x += 300;
        charpos.y += 300;
        charpos.z = base.transform.parent.position.z - 100;
        GkEffectBase effectbase = TSingleton<GkEffectManager>.Instance.AddEffect(eEffectType.EFFECT_ENHANCEEFFECT, charpos);
        if (effectbase != null)
        {
            effectbase.SetLifeTime(3.0f);

            GameObject effectobject = effectbase.GetEffectObject();
            if (effectobject != null)
            {
                effectobject.transform.localScale *= 40.0f;
                SPUtil._SetParticleLayer(LayerMask.NameToLayer("Particle"), effectobject.transform);
            }
        }

        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ENHANCE");
    }

    /// <summary>
    /// A PlayerPrefs counter at 3 or more blocks the change; this method only reads the counter. It
    /// closes this dialog, including its clones, before opening the nation dialog.
    /// </summary>
    public void OnClickChangeNational()
    {
        int first = PlayerPrefs.GetInt("NationalFlagChange", 0);
        if (first >= 3)
            return;

        onClickCloseDialog();

        NationalDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog<NationalDlg>(eUIDialogID.UID_NATIONAL_DLG);
        if (dlg != null)
        {
            dlg.SetNationalInfo();
        }
    }
}
