/*
 * Fills a character summary panel from the character at index 1 in GkCharManager, then grows the
 * HP and MP gauges from empty toward their values frame by frame. SetCharInfo takes the snapshot
 * and sets the gauge targets, the regen amount and the first tick time. Update then calls
 * CheckUpdateStat every 4 seconds until both stats are full; each call adds predicted HP and MP to
 * the character, sends the new values to the server and raises the gauge targets. A separate
 * countdown slides the enter-village button in and starts its tutorial. Start resets the shared
 * timers and flags, so values from SetCharInfo only stick if it runs after Start.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;
using GAME;
using PacketID = SPPacket.PID;
using SPPacket;

public class InitCharInfoDlg : UIBaseDialog
{
    public Text     pkCharName;         // 이름 + 레벨
    public Image    pkCharRace;         // 캐릭 인종
    public Image    pkCharVocation;     // 직업
    public Image    pkCharCountry;      // 국기
    public Image    pkCharWeapon;       // 무기
    public Image    pkCharTicket;       // 탈것 티켓
    public Image    pkCharSoul;         // 환수
    public Text     pkStatSTR;          // 캐릭 능력치
    public Text     pkStatDEX;
    public Text     pkStatPHY;
    public Text     pkStatINT;
    public Text     pkStatLUC;
    public Text     pkExpInfo;          // 현재 경험치
    public Image    pkExpBar;           // 경험치 바
    public Text     pkHPInfo;           // 체력
    public Image    pkHPBar;            // 체력 게이지
    public Text     pkMPInfo;           // 마력
    public Image    pkMPBar;            // 마력 게이지
    public Text     pkQualityLevel;

    public RectTransform pkEnterVillage;

    /// <summary>
    /// Set once HP and MP both equal their maximums; while true, Update stops calling
    /// CheckUpdateStat and stops animating the gauges.
    /// </summary>
    private bool    bFullStat = false;
    /// <summary>
    /// Time.time at which CheckUpdateStat next acts; 0 means SetCharInfo has not scheduled a tick
    /// yet, and CheckUpdateStat then does nothing.
    /// </summary>
    private float   fUpdateStatTime = 0.0f;
    /// <summary>
    /// Amount added to MP on each regen tick, with twice this added to HP; computed in SetCharInfo.
    /// </summary>
    private int     nAddStat = 0;

    // 게이지바 표시 관련
    private float   fGageBarWidth = 260.0f;
    /// <summary>
    /// fCurrent values are what the gauges are drawn at, fTarget values are what they animate
    /// toward, and fMax values fill the full fGageBarWidth.
    /// </summary>
    private float   fCurrentHP = 0;
    private float   fTargetHP = 0;
    private float   fMaxHP = 0;
    private float   fCurrentMP = 0;
    private float   fTargetMP = 0;
    private float   fMaxMP = 0;

    /// <summary>
    /// Countdown for the gauge color pulse; CheckUpdateStat arms it at 0.5 s when it adds HP or MP,
    /// and 0 disables it.
    /// </summary>
    private float   fUpdateHPGageTimer = 0.0f;
    private float   fUpdateMPGageTimer = 0.0f;
    /// <summary>
    /// Set by CheckUpdateStat: true makes the pulse fade the bar back to its base color, false
    /// makes it fade to white.
    /// </summary>
    private bool    bHPFadeOn = false;
    private bool    bMPFadeOn = false;

    /// <summary>
    /// Seconds until the enter-village button starts sliding; Start sets 6 and SetCharInfo may
    /// shorten it to 4.
    /// </summary>
    private float   fEnterVillageShowTimer = 0.0f;
    private bool    bMoveEnterVillage = false;
    /// <summary>
    /// Scratch copy of the button's anchored position, edited and written back on each frame of the
    /// slide.
    /// </summary>
    private Vector2 kButtonPos;

	void Start () {

        SetDialog(eUIDialogID.UID_INITCHARINFO_DLG);

        bFullStat = false;
        fUpdateStatTime = 0.0f;
        nAddStat = 0;

        // Shows the name of the active Unity quality preset, looked up in QualitySettings.names by
        // the current level index.
        pkQualityLevel.text = "QualityLevel : " + QualitySettings.names[QualitySettings.GetQualityLevel()];

        fUpdateHPGageTimer = 0.0f;
        fUpdateMPGageTimer = 0.0f;

        fEnterVillageShowTimer = 6.0f;
        bMoveEnterVillage = false;

        SetShowAni(false);
	}
    protected override void Update()
    {
        base.Update();

        // Regen ticks, gauge growth and the color pulse all run only while the stats are not full.
        if (bFullStat == false)
        {
            CheckUpdateStat();
            // Not forced, so a gauge only moves while its current value is below its target.
            UpdateHPMP(false);

            if (fUpdateHPGageTimer > 0.0f)
            {
                fUpdateHPGageTimer -= Time.deltaTime;
                if (fUpdateHPGageTimer <= 0.0f)
                {
                    // When the 0.5 s pulse runs out, the bar fades to red if bHPFadeOn is set,
                    // otherwise to white, and the timer rearms. Nothing here toggles bHPFadeOn, so
                    // the same fade is reissued every 0.5 s until CheckUpdateStat changes the flag
                    // or zeroes the timer.
                    if (bHPFadeOn == false)
                        pkHPBar.CrossFadeColor(Color.white, 0.5f, false, false);
                    else
                        pkHPBar.CrossFadeColor(Color.red, 0.5f, false, false);
                    fUpdateHPGageTimer = 0.5f;
                }
            }

            if (fUpdateMPGageTimer > 0.0f)
            {
                fUpdateMPGageTimer -= Time.deltaTime;
                if (fUpdateMPGageTimer <= 0.0f)
                {
                    // Same pulse as HP, with blue as the MP bar's base color.
                    if (bMPFadeOn == false)
                        pkMPBar.CrossFadeColor(Color.white, 0.5f, false, false);
                    else
                        pkMPBar.CrossFadeColor(Color.blue, 0.5f, false, false);
                    fUpdateMPGageTimer = 0.5f;
                }
            }
        }

        // Counts down once; reaching zero starts the button slide below.
        if (fEnterVillageShowTimer > 0.0f)
        {
            fEnterVillageShowTimer -= Time.deltaTime;
            if (fEnterVillageShowTimer <= 0.0f)
            {
                bMoveEnterVillage = true;
            }
        }

        if (bMoveEnterVillage == true && pkEnterVillage != null)
        {
            kButtonPos = pkEnterVillage.anchoredPosition;
            // Lerp only approaches its target, so it aims at -11 and stops on crossing -10, which
            // ends the slide in finite time. For example, from x = 100 at 60 fps one step gives
            // 100 + (-111 × 0.067) ≈ 92.6.
            kButtonPos.x = Mathf.Lerp(kButtonPos.x, -11.0f, Time.deltaTime * 4.0f);
            if (kButtonPos.x < -10.0f)
            {
                // Snaps to the final position, ends the slide and starts the enter-village
                // tutorial, once per slide.
                kButtonPos.x = -10.0f;
                bMoveEnterVillage = false;

                TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_EnterVillage");
            }
            pkEnterVillage.anchoredPosition = kButtonPos;
        }
    }

    /// <summary>
    /// Reads the local character and fills every widget; it returns without changes if the
    /// character or its vocation info is missing.
    /// </summary>
    public void SetCharInfo()
    {
        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        if (pkMyChar == null)
            return;

        CHAR_VOCATIONINFO pkVocationInfo = pkMyChar.GetCharVocationInfo();
        if (pkVocationInfo == null)
            return;

        if (pkCharName != null)
        {
            pkCharName.text = string.Format("{0} Lv.{1}", pkMyChar.GetCharName(), pkMyChar.GetCharLevel().ToString());
        }

        if (pkCharRace != null)
        {
            // Race, vocation and flag icons are replaced only when a sprite is found; otherwise
            // the previous sprite stays.
            Sprite pkRaceSprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkMyChar.GetCharRace());
            if (pkRaceSprite != null)
            {
                pkCharRace.sprite = pkRaceSprite;
            }
        }

        if (pkCharVocation != null)
        {
            Sprite pkVocSprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkMyChar.GetCharVocation());
            if (pkVocSprite != null)
            {
                pkCharVocation.sprite = pkVocSprite;
            }
        }

        if (pkCharCountry != null)
        {
            Sprite pkFlagSprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(pkMyChar.GetCharCountryCode());
            if (pkFlagSprite != null)
            {
                pkCharCountry.sprite = pkFlagSprite;
            }
        }

        bool bSetFlag = false;

        GkCharEquipInfo pkEquipInfo = pkMyChar.GetEquipInfo();
        if (pkEquipInfo != null)
        {
            // A weapon unique of 0 or below counts as nothing equipped and falls through to the
            // empty icon.
            int nWeaponUnique = pkEquipInfo.GetEquipItemUnique(eCharEquipType.EQUIP_WEAPON);
            if (nWeaponUnique > 0)
            {
                ITEM_INFO pkItemInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(nWeaponUnique.ToString());
                if (pkItemInfo != null)
                {
                    // 우선은 아이템의 아이콘 값으로 꺼낸다.
                    pkCharWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkItemInfo.ICONNAME);
                    pkCharWeapon.canvasRenderer.SetAlpha(1.0f);
                    bSetFlag = true;
                    // Items for which IsATB(4L) is true also get a grade badge built from their
                    // ITEMLEVEL.
                    if (pkItemInfo.IsATB(4L) == true)
                    {
                        TSingleton<GkUIManager>.Instance.MakeWeaponGradeIcon(pkCharWeapon.gameObject, pkItemInfo.ITEMLEVEL);
                    }
                }
            }
        }

        // 장착중인 무기가 없으면 빈무기 아이콘을 보여준다.
        if (bSetFlag == false)
        {
            // Empty slots show a placeholder icon at 0.7 alpha, and filled slots reset alpha to 1,
            // so refilling a slot undoes the dimming.
            pkCharWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptyWeapon");
            pkCharWeapon.canvasRenderer.SetAlpha(0.7f);
        }

        bSetFlag = false;

        // 탈것 티켓 아이템
        GkCharBuffInfo pkTicketBuff = pkMyChar.GetBuffInfoByID(6);
        // The ticket shows only for buff ID 6 when that buff carries an item unique and has not
        // expired.
        if (pkTicketBuff != null && pkTicketBuff.m_nItemUnique > 0 && pkTicketBuff.IsExpiredTime() == false)
        {
            ITEM_INFO pkItemInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(pkTicketBuff.m_nItemUnique.ToString());
            if (pkItemInfo != null)
            {
                pkCharTicket.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkItemInfo.ICONNAME);
                pkCharTicket.canvasRenderer.SetAlpha(1.0f);
                bSetFlag = true;
            }
        }

        if (bSetFlag == false)
        {
            pkCharTicket.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptyTicket");
            pkCharTicket.canvasRenderer.SetAlpha(0.7f);
        }

        bSetFlag = false;

        // 환수 카드 아이콘
        int nSoulCardTime = pkMyChar.GetSoulMonsterTime();
        int nSoulCardKind = pkMyChar.GetSoulMonsterKind();
        // The soul icon needs both a positive remaining time and found kind info; the kind's
        // BUNDLE name is used as the sprite name.
        CHAR_KINDINFO pkSoulCardInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(nSoulCardKind.ToString());
        if (pkSoulCardInfo != null && nSoulCardTime > 0)
        {
            pkCharSoul.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkSoulCardInfo.BUNDLE);
            pkCharSoul.canvasRenderer.SetAlpha(1.0f);
            bSetFlag = true;
        }

        if (bSetFlag == false)
        {
            pkCharSoul.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptySoul");
            pkCharSoul.canvasRenderer.SetAlpha(0.7f);
        }

        if (pkStatSTR != null)
        {
            pkStatSTR.text = pkMyChar.GetSTR().ToString();
        }
        if (pkStatDEX != null)
        {
            pkStatDEX.text = pkMyChar.GetDEX().ToString();
        }
        if (pkStatPHY != null)
        {
            pkStatPHY.text = pkMyChar.GetPHY().ToString();
        }
        if (pkStatINT != null)
        {
            pkStatINT.text = pkMyChar.GetINT().ToString();
        }
        if (pkStatLUC != null)
        {
            pkStatLUC.text = pkMyChar.GetLUC().ToString();
        }

        long lExp = pkMyChar.GetCurrentExp();
        string sExpInfo = string.Empty;
        float fBarLength = 1.0f;

        // Below max level the bar shows progress to the next level. At max level it shows exp
        // against the vocation's ENHANCEEXP; the text is not capped but the bar is, so 15,000 exp
        // with ENHANCEEXP 10,000 shows 150.0% and a full 260-wide bar.
        if (pkMyChar.IsMaxLevel() == false)
        {
            float fPercent = pkMyChar.GetPercentExpForNext();
            // fPercent is treated as a fraction; for example, 0.4567 prints as 45.7% and sizes the
            // bar to about 118.7.
            sExpInfo = string.Format("{0:n0} ({1:n1}%)", lExp, fPercent * 100.0f);
            fBarLength = fGageBarWidth * fPercent;
        }
        else
        {
            // 최대 레벨이면 강화 경험치 대비 비율을 경험치 게이지로 삼는다.
            float fPercent = (float)lExp / (float)pkVocationInfo.ENHANCEEXP;
            sExpInfo = string.Format("{0:n0} ({1:n1}%)", lExp, fPercent * 100.0f);
            fBarLength = fGageBarWidth * Mathf.Min(1.0f, fPercent);
        }

        if (pkExpInfo != null)
        {
            pkExpInfo.text = sExpInfo;
        }
        if (pkExpBar != null)
        {
            pkExpBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fBarLength);
        }

        // Maximums are recomputed first so the floor below uses current values.
        pkMyChar.SetMaxHPMP();

        // 서버에서 받은 HP, MP mininum 을 조정한다.
        if (pkMyChar.GetHP() < (pkMyChar.GetMaxHP() / 10))
        {
            pkMyChar.SetChangeHP(pkMyChar.GetMaxHP() / 10);
        }
        if (pkMyChar.GetMP() < (pkMyChar.GetMaxMP() / 10))
        {
            pkMyChar.SetChangeMP(pkMyChar.GetMaxMP() / 10);
        }

        // The gauges start from 0 and grow to their targets in Update, while the text shows the
        // final values at once.
        fCurrentHP = 0;
        fTargetHP = pkMyChar.GetHP();
        fMaxHP = pkMyChar.GetMaxHP();
        fCurrentMP = 0;
        fTargetMP = pkMyChar.GetMP();
        fMaxMP = pkMyChar.GetMaxMP();

        SetHPText((int)fTargetHP, (int)fMaxHP);
        SetMPText((int)fTargetMP, (int)fMaxMP);

        // One forced step from zero. With MaxHP 500 and deltaTime 0.016, HP moves only to about
        // 9.6, so the full check below fails in that case and Update does the rest.
        UpdateHPMP(true);

        // Exact equality holds only when both gauges closed their gap to below 1 in that single
        // step; regen is then switched off and the bars get their base colors.
        if (fCurrentHP == fMaxHP && fCurrentMP == fMaxMP)
        {
            bFullStat = true;

            pkHPBar.CrossFadeColor(Color.red, 0.5f, false, false);
            pkMPBar.CrossFadeColor(Color.blue, 0.5f, false, false);
        }
        else
        {
            bFullStat = false;
        }

        // The first regen tick comes 4 seconds from now.
        fUpdateStatTime = Time.time + 4.0f;

        // Regen per tick: for example, level 30 with vocation grade 1 gives 60 + 10 + 100 = 170 MP
        // and 340 HP.
        nAddStat = 60 + (pkMyChar.GetCharLevel() / 3) + (pkMyChar.GetVocGrade() * 100);

        // Above 70% HP the button slides in after 4 s instead of 6.
        if (fTargetHP > fMaxHP * 0.7)
        {
            // 빨리 사냥터로 보낸다.
            fEnterVillageShowTimer = 4.0f;
        }
    }

    // HP, MP 정보가 변경 되어있는지 계산한 후 보정해 준다.
    private void CheckUpdateStat()
    {
        // Does nothing until SetCharInfo has scheduled a tick and that time has come.
        if (fUpdateStatTime == 0 || fUpdateStatTime > Time.time)
            return;

        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        if (pkMyChar == null)
            return;

        int nCurHP = pkMyChar.GetHP();
        int nMaxHP = pkMyChar.GetMaxHP();
        int nCurMP = pkMyChar.GetMP();
        int nMaxMP = pkMyChar.GetMaxMP();

        // With both stats full, ticking stops for good because Update no longer calls this, and
        // the bars fade back to their base colors.
        if (nCurHP == nMaxHP && nCurMP == nMaxMP)
        {
            // 다 찼으면 자동갱신 해제
            bFullStat = true;

            pkHPBar.CrossFadeColor(Color.red, 0.5f, false, false);
            pkMPBar.CrossFadeColor(Color.blue, 0.5f, false, false);

            return;
        }

        // 텍스트 변경
        if (nCurHP < nMaxHP)
        {
            // HP, MP를 자동으로 조금씩 예측해서 올려준다.
            pkMyChar.SetChangeHP(nCurHP + nAddStat * 2);
            nCurHP = pkMyChar.GetHP();
            SetHPText(nCurHP, nMaxHP);

            // Flashes the bar white now; 0.5 s later Update fades it back to red because bHPFadeOn
            // is true.
            fUpdateHPGageTimer = 0.5f;
            pkHPBar.CrossFadeColor(Color.white, 0.5f, false, false);
            bHPFadeOn = true;
        }
        else
        {
            // HP is already full, so the bar settles on red and the pulse stops.
            pkHPBar.CrossFadeColor(Color.red, 0.5f, false, false);

            fUpdateHPGageTimer = 0.0f;
            bHPFadeOn = false;
        }

        if (nCurMP < nMaxMP)
        {
            // MP gains half the HP amount per tick.
            pkMyChar.SetChangeMP(nCurMP + nAddStat);
            nCurMP = pkMyChar.GetMP();
            SetMPText(nCurMP, nMaxMP);

            fUpdateMPGageTimer = 0.5f;
            pkMPBar.CrossFadeColor(Color.white, 0.5f, false, false);
            bMPFadeOn = true;
        }
        else
        {
            pkMPBar.CrossFadeColor(Color.blue, 0.5f, false, false);

            fUpdateMPGageTimer = 0.0f;
            bMPFadeOn = false;
        }

        // Schedules the next tick 4 s later, even when only one of the two stats changed.
        fUpdateStatTime = Time.time + 4.0f;

        // 게이지 정보 세팅
        fTargetHP = nCurHP;
        fMaxHP = nMaxHP;
        fTargetMP = nCurMP;
        fMaxMP = nMaxMP;

        // 마을에서는 보정이 되면 SET 패킷을 보내자(몬스터 상태에서는 너무 넘치게 될것 같다..;)
        SOCKET_CHAR_HPMP_REQ pktHMReq = new SOCKET_CHAR_HPMP_REQ();
        // Each tick that reaches here sends the corrected HP and MP in a SOCKET_CHAR_HPMP_REQ.
        pktHMReq.charhp = nCurHP;
        pktHMReq.charmp = nCurMP;
        TSingleton<GameProtocol>.Instance.SendPacket(PacketID.eSOCKET_PacketID.SOCKET_CHAR_HPMP_REQ, pktHMReq);
    }

    // 현재 HP 와 Target HP 수치를 보정하는 함수
    private void UpdateHPMP(bool bForce)
    {
        // Each frame moves a gauge by 1.2 × deltaTime of the remaining gap and snaps once within
        // 1; target 1000 from 0 at deltaTime 0.02 gives 24 on the first step. Unforced, a gauge
        // only rises: if the target drops below the current value, the gauge is left as is.
        if (bForce == true || fCurrentHP < fTargetHP)
        {
            fCurrentHP = Mathf.Lerp(fCurrentHP, fTargetHP, Time.deltaTime * 1.2f);
            if (Mathf.Abs(fTargetHP - fCurrentHP) < 1.0f)
            {
                fCurrentHP = fTargetHP;
            }

            // Bar width is the full gauge width scaled by current over max.
            if (pkHPBar != null)
                pkHPBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fGageBarWidth * (fCurrentHP / fMaxHP));
        }

        if (bForce == true || fCurrentMP < fTargetMP)
        {
            fCurrentMP = Mathf.Lerp(fCurrentMP, fTargetMP, Time.deltaTime * 1.2f);
            if (Mathf.Abs(fTargetMP - fCurrentMP) < 1.0f)
            {
                fCurrentMP = fTargetMP;
            }

            if (pkMPBar != null)
                pkMPBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fGageBarWidth * (fCurrentMP / fMaxMP));
        }
    }

    private void SetHPText(int curhp, int maxhp)
    {
        if (pkHPInfo != null)
        {
            // {0:n0} groups thousands, for example "HP : 1,234 / 5,000".
            pkHPInfo.text = string.Format("HP : {0:n0} / {1:n0}", curhp, maxhp);
        }
    }

    private void SetMPText(int curmp, int maxmp)
    {
        if (pkMPInfo != null)
        {
            pkMPInfo.text = string.Format("MP : {0:n0} / {1:n0}", curmp, maxmp);
        }
    }
}
