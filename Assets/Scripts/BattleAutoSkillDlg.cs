/*
 * Drives the battle HUD for the player's battle character, the one the battle manager returns for
 * index 1. It shows HP/MP gauges, the regular and special skill slots with their cooldowns, a
 * timed bonus skill, the auto-skill toggle and full-screen hit overlays. Start caches bar widths,
 * hides optional widgets and allocates the per-slot arrays; SetAutoSkill relies on those arrays,
 * fills the slots from the battle character and shows the dialog. Update then eases the gauges,
 * slides the focus frame, refreshes cooldown labels once a second and fades effects. The public
 * event methods (UseSkill, SetMyHit and the rest) mostly set flags or targets that Update consumes
 * on later frames.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using ObvaTec;
using PrivaRa;
using SPPacket;

public class BattleAutoSkillDlg : UIBaseDialog
{
    public Image pkGageArea;
    public Text pkCharName;
    public Image pkHPBar;
    public Image pkMPBar;
    public Image pkBonusSkill;
    public Image pkBonusEffect;
    public Text pkBonusCoolTime;

    public Toggle pkAutoToggle;
    public Image pkAutoActive;
    public Image pkDefaultAttack;
    public Image[] pkAutoSkill;
    public Text[] pkSkillLevel;
    public Text[] pkCoolTime;
    public RectTransform pkTargetFocus;
    public Image[] pkSpecialSkillIcon;
    public Text[] pkSpecialCoolTime;
    public Text pkSkillTitle;
    public Text pkNeedMP;
    public Text pkNoticeCollect;
    public Image pkSelectEffect;
    public Image pkMyHit;
    public Image pkMyCritical;
    public Image pkMyImpact;

    /// <summary>
    /// Slot i of pkAutoSkill, pkSkillLevel and pkCoolTime shows pkSkillList[i]; the special lists
    /// pair with pkSpecialSkillIcon and pkSpecialCoolTime the same way.
    /// </summary>
    List<GkBattleCharSkill> pkSkillList = null;
    List<GkBattleCharSkill> pkSpecialSkillList = null;
    /// <summary>
    /// Records whether SetCoolTime found time remaining for a slot; callers apply it to the label's
    /// active state.
    /// </summary>
    bool[] bShowCoolTime = null;
    bool[] bShowSpecialCoolTime = null;
    /// <summary>
    /// Skill ID shown in each regular slot, or 0 for an empty slot, so UpdateSkillLevel can find a
    /// slot by ID.
    /// </summary>
    int[] nSkillID = null;
    /// <summary>
    /// The bar's inspector color, restored when the low-HP blink ends or alternates.
    /// </summary>
    Color kHPColor = Color.red;

    /// <summary>
    /// Full widths of the bars at startup, taken as 100% when converting HP/MP rates to widths.
    /// </summary>
    float fHPBarLength = 0f;
    float fMPBarLength = 0f;

    /// <summary>
    /// Current widths are what is drawn; targets are recomputed every 0.5 seconds from the battle
    /// character, and AdjustHPMP moves current toward target.
    /// </summary>
    float fCurHPBar = 0f;
    float fCurMPBar = 0f;
    float fTargetHPBar = 0f;
    float fTargetMPBar = 0f;
    float fGageTimer = 0f;
    /// <summary>
    /// Phase of the low-HP blink, flipped on each gauge refresh while HP is low.
    /// </summary>
    bool bHPAlert = false;
    bool bMoveFocus = false;
    /// <summary>
    /// Anchored position the focus frame is sliding toward; starts at the frame's own position.
    /// </summary>
    Vector2 kFocusPos = Vector2.zero;

    /// <summary>
    /// Absolute Time.time at which the next once-a-second cooldown refresh runs.
    /// </summary>
    float fCoolTimeAccessTimer = 0f;
    float fSpecialCoolTimeAccessTimer = 0f;

    Animator pkSkillAnimator = null;
    Animator pkFocusAnimator = null;
    /// <summary>
    /// Set by UseSkill so the focus animation plays once when the frame arrives at its target.
    /// </summary>
    bool bPlayAnimation = false;

    /// <summary>
    /// Phase of the red/white blink of the auto indicator.
    /// </summary>
    bool bAutoUsingUp = false;
    bool bMyHit = false;
    bool bMyCritical = false;
    bool bMyImpact = false;
    /// <summary>
    /// False in competition mode, which disables all gauge updates and the name label.
    /// </summary>
    bool bShowGageBar = true;

    bool bBonusSkill = true;
    /// <summary>
    /// Holds the absolute Time.time at which the bonus skill becomes usable again, or 0 once ready.
    /// </summary>
    float fBonusSkillCoolTime = 0f;
    /// <summary>
    /// Seconds left for the select effect; it is hidden when this runs out.
    /// </summary>
    float fSelectEffectShowTime = 0f;
    bool bShowSelectEffect = false;

    void Start()
    {
        SetDialog(eUIDialogID.UID_BATTLEAUTOSKILL_DLG);
        SetChangeOrder(false);

        TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

        // Widths are read before any resizing so they represent a full bar.
        fHPBarLength = pkHPBar.rectTransform.rect.width;
        fMPBarLength = pkMPBar.rectTransform.rect.width;

        kHPColor = pkHPBar.color;

        // Hide optional labels and icons; each array entry may be left unassigned, hence the null
        // checks.
        for (int i = 0; i < pkCoolTime.Length; i++)
        {
            if (pkCoolTime[i] != null)
            {
                pkCoolTime[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < pkSpecialSkillIcon.Length; i++)
        {
            if (pkSpecialSkillIcon[i] != null)
            {
                pkSpecialSkillIcon[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < pkSpecialCoolTime.Length; i++)
        {
            if (pkSpecialCoolTime[i] != null)
            {
                pkSpecialCoolTime[i].gameObject.SetActive(false);
            }
        }

        if (pkSkillTitle != null)
        {
            pkSkillTitle.gameObject.SetActive(false);
        }

        if (pkNeedMP != null)
        {
            pkNeedMP.gameObject.SetActive(false);
        }

        if (pkNoticeCollect != null)
        {
            pkNoticeCollect.gameObject.SetActive(false);
        }

        if (pkSelectEffect != null)
        {
            pkSelectEffect.gameObject.SetActive(false);
        }

        // Overlays fill the UI screen when the rate is below 1; otherwise they are 1280 wide and
        // 720 scaled by the rate, e.g. a rate of 1.2 gives 1280 x 864.
        float fScreenRate = TSingleton<GameClient>.Instance.GetScreenUIRate();
        if (pkMyHit != null)
        {
            if (fScreenRate < 1f)
            {
                pkMyHit.rectTransform.sizeDelta = new Vector2(TSingleton<GkUIManager>.Instance.GetUIScreenWidth(), TSingleton<GkUIManager>.Instance.GetUIScreenHeight());
            }
            else
            {
                pkMyHit.rectTransform.sizeDelta = new Vector2(1280f, 720f * fScreenRate);
            }

            pkMyHit.gameObject.SetActive(false);
        }

        if (pkMyCritical != null)
        {
            if (fScreenRate < 1f)
            {
                pkMyCritical.rectTransform.sizeDelta = new Vector2(TSingleton<GkUIManager>.Instance.GetUIScreenWidth(), TSingleton<GkUIManager>.Instance.GetUIScreenHeight());
            }
            else
            {
                pkMyCritical.rectTransform.sizeDelta = new Vector2(1280f, 720f * fScreenRate);
            }

            pkMyCritical.gameObject.SetActive(false);
        }

        if (pkMyImpact != null)
        {
            if (fScreenRate < 1f)
            {
                pkMyImpact.rectTransform.sizeDelta = new Vector2(TSingleton<GkUIManager>.Instance.GetUIScreenWidth(), TSingleton<GkUIManager>.Instance.GetUIScreenHeight());
            }
            else
            {
                pkMyImpact.rectTransform.sizeDelta = new Vector2(1280f, 720f * fScreenRate);
            }

            pkMyImpact.gameObject.SetActive(false);
        }

        pkSkillList = new List<GkBattleCharSkill>();
        pkSpecialSkillList = new List<GkBattleCharSkill>();

        // Flag arrays match the label arrays' lengths, so any index valid for a label is valid for
        // its flag.
        bShowCoolTime = new bool[pkCoolTime.Length];
        for (int i = 0; i < bShowCoolTime.Length; i++)
        {
            bShowCoolTime[i] = false;
        }

        bShowSpecialCoolTime = new bool[pkSpecialCoolTime.Length];
        for (int i = 0; i < bShowSpecialCoolTime.Length; i++)
        {
            bShowSpecialCoolTime[i] = false;
        }

        // nSkillID starts all 0, meaning every slot is empty until SetAutoSkill fills it.
        nSkillID = new int[pkAutoSkill.Length];

        pkSkillAnimator = this.gameObject.GetComponent<Animator>();
        if (pkSkillAnimator != null)
        {
            pkSkillAnimator.StopPlayback();
        }

        if (pkTargetFocus != null)
        {
            pkFocusAnimator = pkTargetFocus.GetComponentInChildren<Animator>();

            kFocusPos = pkTargetFocus.anchoredPosition;
        }

        // First cooldown refresh runs one second after startup.
        fCoolTimeAccessTimer = Time.time + 1f;
        fSpecialCoolTimeAccessTimer = Time.time + 1f;

        bPlayAnimation = false;
        bAutoUsingUp = false;
        bMyHit = false;
        bMyCritical = false;
        bShowGageBar = true;
        fSelectEffectShowTime = 0f;
        bShowSelectEffect = false;

        // Loads the saved auto preference into the toggle and applies it before the dialog is
        // hidden.
        SetUseAuto();
        SetShowAni(false);
        SetShow(false);
    }

    /// <summary>
    /// Per-frame work; the cooldown and bonus-skill checks are throttled to once a second by the
    /// access timers, while gauges, focus and effects move every frame.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        AdjustHPMP();

        if (bMoveFocus)
        {
            MoveFocus();
        }

        // Each second: refresh every regular cooldown label, then either count down the bonus
        // skill or blink the auto indicator.
        if ((Time.time - fCoolTimeAccessTimer) > 0f)
        {
            for (int i = 0; i < pkCoolTime.Length; i++)
            {
                if (pkCoolTime[i] != null)
                {
                    SetCoolTime(i);
                }
            }

            if (bBonusSkill)
            {
                // fBonusSkillCoolTime is an absolute time, so this is the seconds left; below 0.1
                // the skill is shown as ready, otherwise the label shows the seconds with no
                // decimals.
                float fSec = fBonusSkillCoolTime - Time.time;
                if (fSec < 0.1f)
                {
                    fBonusSkillCoolTime = 0f;
                    pkBonusSkill.CrossFadeColor(Color.white, 1f, false, false);
                    pkBonusEffect.gameObject.SetActive(true);
                    pkBonusCoolTime.gameObject.SetActive(false);
                }
                else
                {
                    pkBonusCoolTime.text = string.Format("{0:n0}", fSec);
                }
            }
            else
            {
                // With the toggle on, the indicator alternates between red and white on each
                // one-second tick, giving a two-second blink cycle.
                if (pkAutoToggle.isOn)
                {
                    if (!bAutoUsingUp)
                    {
                        pkAutoActive.CrossFadeColor(Color.red, 1f, false, false);
                    }
                    else
                    {
                        pkAutoActive.CrossFadeColor(Color.white, 1f, false, false);
                    }

                    bAutoUsingUp = !bAutoUsingUp;
                }
            }

            fCoolTimeAccessTimer = Time.time + 1f;
        }

        if ((Time.time - fSpecialCoolTimeAccessTimer) > 0f)
        {
            for (int i = 0; i < pkSpecialCoolTime.Length; i++)
            {
                if (pkSpecialCoolTime[i] != null)
                {
                    SetSpecialCoolTime(i);
                }
            }

            fSpecialCoolTimeAccessTimer = Time.time + 1f;
        }

        // Select effect lifecycle after OnClickSkillUse sets 1 second: once under 0.9 seconds it
        // starts a 0.5 second fade out, and it is deactivated when the time runs out.
        if (fSelectEffectShowTime > 0f)
        {
            fSelectEffectShowTime -= Time.deltaTime;

            if (fSelectEffectShowTime > 0f)
            {
                if (bShowSelectEffect)
                {
                    if (fSelectEffectShowTime < 0.9f)
                    {
                        pkSelectEffect.CrossFadeAlpha(0f, 0.5f, false);
                        bShowSelectEffect = false;
                    }
                }

                // Grows by 0.02 per frame up to 1.5, e.g. at 60 frames per second from scale 1 it
                // reaches 1.5 after 25 frames.
                float fScale = pkSelectEffect.transform.localScale.x;
                if (fScale < 1.5f)
                {
                    pkSelectEffect.transform.localScale = Vector3.one * (fScale + 0.02f);
                }
            }
            else
            {
                pkSelectEffect.gameObject.SetActive(false);
                bShowSelectEffect = false;
            }
        }

        // SetMyHit and its siblings show the overlay at full alpha; the fade is started here on
        // the next frame and the flag cleared so it starts only once. Durations are 0.6, 0.8 and
        // 1.0 seconds.
        if (bMyHit)
        {
            pkMyHit.CrossFadeAlpha(0f, 0.6f, false);
            bMyHit = false;
        }

        if (bMyCritical)
        {
            pkMyCritical.CrossFadeAlpha(0f, 0.8f, false);
            bMyCritical = false;
        }

        if (bMyImpact)
        {
            pkMyImpact.CrossFadeAlpha(0f, 1.0f, false);
            bMyImpact = false;
        }
    }

    /// <summary>
    /// Eases the bars toward their targets and, every 0.5 seconds, recomputes targets from the
    /// battle character's HP and MP.
    /// </summary>
    void AdjustHPMP()
    {
        if (!bShowGageBar)
        {
            return;
        }

        if (fCurHPBar != fTargetHPBar)
        {
            // Decreases jump at once; increases ease in with a lerp factor of deltaTime times 5,
            // snapping when within 0.1 so the loop ends.
            if (fCurHPBar > fTargetHPBar)
            {
                fCurHPBar = fTargetHPBar;
            }
            else
            {
                fCurHPBar = Mathf.Lerp(fCurHPBar, fTargetHPBar, Time.deltaTime * 5f);
            }

            if (Mathf.Abs(fTargetHPBar - fCurHPBar) < 0.1f)
            {
                fCurHPBar = fTargetHPBar;
            }

            pkHPBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fCurHPBar);
        }

        if (fCurMPBar != fTargetMPBar)
        {
            if (fCurMPBar > fTargetMPBar)
            {
                fCurMPBar = fTargetMPBar;
            }
            else
            {
                fCurMPBar = Mathf.Lerp(fCurMPBar, fTargetMPBar, Time.deltaTime * 5f);
            }

            if (Mathf.Abs(fTargetMPBar - fCurMPBar) < 0.1f)
            {
                fCurMPBar = fTargetMPBar;
            }

            pkMPBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fCurMPBar);
        }

        // Targets are recomputed only when the timer expires; if the battle character is missing
        // the timer is not reset, so the check repeats every frame.
        fGageTimer -= Time.deltaTime;
        if (fGageTimer < 0f)
        {
            GkBattleChar battlechar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
            if (battlechar == null)
            {
                return;
            }

            // Example: 300 of 1000 HP on a 200-wide bar gives a target of 60.
            float fHPRate = (float)battlechar.GetHP() / (float)battlechar.GetMaxHP();
            float fMPRate = (float)battlechar.GetMP() / (float)battlechar.GetMaxMP();

            fTargetHPBar = fHPRate * fHPBarLength;
            fTargetMPBar = fMPRate * fMPBarLength;

            // Below 40% of full width (80 in the example) the bar blinks between white and its
            // base color each refresh; once above, the base color is restored if the blink was
            // mid-phase.
            if (fTargetHPBar < fHPBarLength * 0.4f)
            {
                // HP Alert..
                if (!bHPAlert)
                {
                    pkHPBar.CrossFadeColor(Color.white, 0.5f, false, false);
                }
                else
                {
                    pkHPBar.CrossFadeColor(kHPColor, 0.5f, false, false);
                }

                bHPAlert = !bHPAlert;
            }
            else if (bHPAlert)
            {
                pkHPBar.CrossFadeColor(kHPColor, 0.5f, false, false);
            }

            // The current width still holds the old value at this point, since it snaps down only
            // on the next frame, so a drop of more than 1 unit flashes the gauge area from
            // transparent back in over 0.5 seconds.
            if (fCurHPBar > fTargetHPBar + 1f)
            {
                pkGageArea.canvasRenderer.SetAlpha(0f);
                pkGageArea.CrossFadeAlpha(1f, 0.5f, false);
            }

            fGageTimer = 0.5f;
        }
    }

    /// <summary>
    /// Empties the drawn HP bar; the cached current and target widths are not changed, so
    /// AdjustHPMP may redraw it later.
    /// </summary>
    public void SetHPZero()
    {
        pkHPBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);
    }

    /// <summary>
    /// Rebuilds the dialog from the battle character: auto mode, bonus skill or tutorial, weapon
    /// icon, regular and special slots, the gauge area, then shows the dialog. It returns early,
    /// leaving the dialog hidden, if the character or either skill list is null.
    /// </summary>
    public void SetAutoSkill()
    {
        SetAutoModeEnable();

        GkCharUser mychar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (mychar == null)
        {
            return;
        }
        GkBattleChar battlechar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
        if (battlechar == null)
        {
            return;
        }
        pkSkillList = battlechar.GetSkillList();
        if (pkSkillList == null)
        {
            return;
        }

        pkSpecialSkillList = battlechar.GetSpecialSkillList();
        if (pkSpecialSkillList == null)
        {
            return;
        }

        // Below character level 10 the bonus skill replaces the auto toggle; SetBonusSkillCoolTime
        // then overwrites the 30 with an absolute time 30 seconds ahead.
        if (mychar.GetCharLevel() < 10)
        {
            bBonusSkill = true;
            fBonusSkillCoolTime = 30f;
            SetBonusSkillCoolTime();
        }
        else
        {
            bBonusSkill = false;
            fBonusSkillCoolTime = 0f;
            TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_BattleSkill");
        }

        pkBonusSkill.gameObject.SetActive(bBonusSkill);
        pkAutoToggle.gameObject.SetActive(!bBonusSkill);

        int equipitemunique = mychar.GetEquipInfo().GetEquipItemUnique(GAME.eCharEquipType.EQUIP_WEAPON);
        if (equipitemunique > 0)
        {
            pkDefaultAttack.sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(equipitemunique);
        }

        // The loop indexes the slot arrays by list position, so the skill list must not be longer
        // than the slot arrays; entries without SkillData show the empty icon and ID 0.
        for (int i = 0; i < pkSkillList.Count; i++)
        {
            if (pkAutoSkill[i] == null)
            {
                continue;
            }

            if (pkSkillList[i].SkillData == null)
            {
                pkAutoSkill[i].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptyIcon");
                pkSkillLevel[i].gameObject.SetActive(false);
                nSkillID[i] = 0;
            }
            else
            {
                pkAutoSkill[i].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkSkillList[i].SkillData.ICONNAME);
                pkSkillLevel[i].text = string.Format("Lv.{0}", pkSkillList[i].CharSkill.m_nLevel);
                pkSkillLevel[i].gameObject.SetActive(true);
                SetCoolTime(i);
                pkCoolTime[i].gameObject.SetActive(bShowCoolTime[i]);
                nSkillID[i] = pkSkillList[i].GetSkillID();
            }
        }

        // Any slots past the end of the list are cleared to empty as well.
        if (pkSkillList.Count < pkAutoSkill.Length)
        {
            for (int i = pkSkillList.Count; i < pkAutoSkill.Length; i++)
            {
                if (pkAutoSkill[i] == null)
                {
                    continue;
                }

                pkAutoSkill[i].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptyIcon");
                pkSkillLevel[i].gameObject.SetActive(false);
                nSkillID[i] = 0;
            }
        }

        // Special slots beyond the list are left as Start hid them; an entry without SkillData is
        // hidden.
        if (pkSpecialSkillList.Count > 0)
        {
            for (int i = 0; i < pkSpecialSkillList.Count; i++)
            {
                if (pkSpecialSkillIcon[i] == null)
                {
                    continue;
                }
                if (pkSpecialSkillList[i].SkillData == null)
                {
                    pkSpecialSkillIcon[i].gameObject.SetActive(false);
                }
                else
                {
                    pkSpecialSkillIcon[i].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkSpecialSkillList[i].SkillData.ICONNAME);
                    pkSpecialSkillIcon[i].gameObject.SetActive(true);
                    SetSpecialCoolTime(i);
                    pkSpecialCoolTime[i].gameObject.SetActive(bShowSpecialCoolTime[i]);
                }
            }
        }

        // Competition mode hides the gauge area and stops AdjustHPMP and SetCharInfo via
        // bShowGageBar.
        if (GkBattleManager.BattleMode == GAME.eBattleMode.COMPETITION)
        {
            bShowGageBar = false;
            pkGageArea.gameObject.SetActive(false);
        }
        else
        {
            bShowGageBar = true;
            pkCharName.text = string.Format("{0} Lv.{1}", battlechar.GetCharName(), battlechar.GetCharLevel());
        }

        SetShow(true);
    }

    /// <summary>
    /// Updates the level label of the first slot whose stored ID matches; if none matches, nothing
    /// changes.
    /// </summary>
    public void UpdateSkillLevel(int skillid, int level)
    {
        for (int i = 0; i < nSkillID.Length; i++)
        {
            if (nSkillID[i] == skillid)
            {
                pkSkillLevel[i].text = string.Format("Lv.{0}", level);
                break;
            }
        }
    }

    public void SetCharInfo()
    {
        if (!bShowGageBar)
        {
            return;
        }

        GkBattleChar battlechar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
        if (battlechar == null)
        {
            return;
        }

        pkCharName.text = string.Format("{0} Lv.{1}", battlechar.GetCharName(), battlechar.GetCharLevel());
    }

    /// <summary>
    /// Called when a skill is used; refreshes that slot's cooldown and moves the focus frame to it.
    /// An ID not in the list leaves nIndex at -1, which ChangeFocus treats as the default attack.
    /// </summary>
    public void UseSkill(int skillid)
    {
        int nIndex = -1;
        for (int i = 0; i < pkSkillList.Count; i++)
        {
            if (pkSkillList[i].GetSkillID() != skillid)
            {
                continue;
            }

            nIndex = i;
            break;
        }

        if (nIndex >= 0)
        {
            SetCoolTime(nIndex);
            pkCoolTime[nIndex].gameObject.SetActive(bShowCoolTime[nIndex]);
        }

        ChangeFocus(nIndex);

        // The focus animation plays once MoveFocus reaches the new position.
        bPlayAnimation = true;
    }

    /// <summary>
    /// Sets the focus target to the chosen icon's anchored position, offset 13 left and 13 up; the
    /// movement itself happens in MoveFocus over the following frames.
    /// </summary>
    public void ChangeFocus(int skillindex)
    {
        Vector2 TargetPos = Vector2.zero;
        if (skillindex < 0)
        {
            TargetPos = pkDefaultAttack.rectTransform.anchoredPosition;
        }
        else
        {
            TargetPos = pkAutoSkill[skillindex].rectTransform.anchoredPosition;
        }
        TargetPos.x -= 13f;
        TargetPos.y += 13f;

        kFocusPos = TargetPos;
        bMoveFocus = true;
    }

    /// <summary>
    /// Updates one regular slot's label and tint from the remaining cooldown. It does not activate
    /// the label itself; callers use bShowCoolTime afterward.
    /// </summary>
    void SetCoolTime(int index)
    {
        if (index < 0 || index >= pkCoolTime.Length)
        {
            return;
        }

        if (pkCoolTime[index] == null)
        {
            return;
        }

        // An index past the list is a slot with no skill, so it reports no cooldown.
        if (pkSkillList == null || pkSkillList.Count == 0 || index >= pkSkillList.Count)
        {
            bShowCoolTime[index] = false;
            return;
        }

        int nRemainCoolTime = pkSkillList[index].GetRemainCoolTime();
        // At zero the icon returns to white and the skill's cooldown is reset through
        // InitCoolTime; otherwise the time is shown and the icon dimmed gray.
        if (nRemainCoolTime <= 0)
        {
            pkCoolTime[index].gameObject.SetActive(false);
            pkAutoSkill[index].color = Color.white;
            pkSkillList[index].InitCoolTime();

            bShowCoolTime[index] = false;
        }
        else
        {
            pkCoolTime[index].text = SPUtil.GetTimeString(nRemainCoolTime);
            pkAutoSkill[index].color = Color.gray;

            bShowCoolTime[index] = true;
        }
    }

    /// <summary>
    /// Lerps the focus frame toward kFocusPos with a factor of deltaTime times 20, snapping and
    /// stopping when within 0.2 units.
    /// </summary>
    void MoveFocus()
    {
        Vector2 MovePos = pkTargetFocus.anchoredPosition;
        MovePos = Vector2.Lerp(MovePos, kFocusPos, Time.deltaTime * 20.0f);

        if (Vector2.Distance(MovePos, kFocusPos) < 0.2f)
        {
            MovePos = kFocusPos;

            bMoveFocus = false;

            if (bPlayAnimation && pkFocusAnimator != null)
            {
                pkFocusAnimator.Play("IconFocus", -1, 0f);

                bPlayAnimation = false;
            }
        }

        pkTargetFocus.anchoredPosition = MovePos;
    }

    /// <summary>
    /// Same rules as SetCoolTime, applied to the special skill slots.
    /// </summary>
    void SetSpecialCoolTime(int index)
    {
        if (index < 0 || index >= pkSpecialCoolTime.Length)
        {
            return;
        }

        if (pkSpecialCoolTime[index] == null)
        {
            return;
        }

        if (pkSpecialSkillList == null || pkSpecialSkillList.Count == 0 || index >= pkSpecialSkillList.Count)
        {
            bShowSpecialCoolTime[index] = false;
            return;
        }

        int nRemainCoolTime = pkSpecialSkillList[index].GetRemainCoolTime();

        if (nRemainCoolTime <= 0)
        {
            pkSpecialCoolTime[index].gameObject.SetActive(false);
            pkSpecialSkillIcon[index].color = Color.white;
            pkSpecialSkillList[index].InitCoolTime();

            bShowSpecialCoolTime[index] = false;
        }
        else
        {
            pkSpecialCoolTime[index].text = SPUtil.GetTimeString(nRemainCoolTime);
            pkSpecialSkillIcon[index].color = Color.gray;

            bShowSpecialCoolTime[index] = true;
        }
    }

    /// <summary>
    /// Auto use is allowed only in dungeon mode; in any other mode the toggle is locked and
    /// switched off, and OnChangeUseAuto then saves 0 as the preference.
    /// </summary>
    void SetAutoModeEnable()
    {
        bool bEnable = false;
        if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_DUNGEON)
        {
            bEnable = true;
        }

        pkAutoToggle.interactable = bEnable;
        if (!bEnable)
        {
            pkAutoToggle.isOn = false;
        }

        OnChangeUseAuto();
    }

    /// <summary>
    /// Restores the toggle from PlayerPrefs, where any positive value means on.
    /// </summary>
    public void SetUseAuto()
    {
        if (pkAutoToggle != null)
        {
            int nSaveUse = PlayerPrefs.GetInt("SaveAutoSkillUse", 0);
            if (nSaveUse > 0)
            {
                pkAutoToggle.isOn = true;
            }
            else
            {
                pkAutoToggle.isOn = false;
            }
        }

        OnChangeUseAuto();
    }

    /// <summary>
    /// Pushes the toggle state to the indicator and the battle character, and saves it as 1 or 0 so
    /// SetUseAuto can restore it.
    /// </summary>
    void OnChangeUseAuto()
    {
        if (pkAutoToggle != null)
        {
            if (pkAutoActive != null)
            {
                pkAutoActive.gameObject.SetActive(pkAutoToggle.isOn);
            }

            GkBattleChar battlechar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
            if (battlechar != null)
            {
                battlechar.SetUseAutoSkill(pkAutoToggle.isOn);
            }

            int nSaveAutoSkillUse = 1;
            if (!pkAutoToggle.isOn)
            {
                nSaveAutoSkillUse = 0;
            }
            PlayerPrefs.SetInt("SaveAutoSkillUse", nSaveAutoSkillUse);
        }
    }

    /// <summary>
    /// Shows the MP a skill needs, with a thousands separator, and replays the animation from its
    /// start.
    /// </summary>
    void ShowNeedMP(int mp)
    {
        if (pkNeedMP != null)
        {
            pkNeedMP.text = string.Format("Need MP {0:n0}", mp);
            pkNeedMP.gameObject.SetActive(true);

            if (pkSkillAnimator != null)
            {
                pkSkillAnimator.Play("BattleAutoSkill_NeedMP", -1, 0f);
            }
        }
    }

    /// <summary>
    /// Shows which skill was provided by which user, e.g. "Heal By Alex", and replays its animation
    /// from the start.
    /// </summary>
    public void ShowNoticeCollect(string skillname, string username)
    {
        if (pkNoticeCollect != null)
        {
            pkNoticeCollect.text = string.Format("{0} By {1}", skillname, username);
            pkNoticeCollect.gameObject.SetActive(true);

            if (pkSkillAnimator != null)
            {
                pkSkillAnimator.Play("BattleAutoSkill_NoticeCollect", -1, 0f);
            }
        }
    }

    /// <summary>
    /// Starts a 30-second bonus cooldown from now, dimming the icon and showing the countdown that
    /// Update refreshes.
    /// </summary>
    void SetBonusSkillCoolTime()
    {
        pkBonusSkill.CrossFadeColor(Color.gray, 1f, false, false);
        pkBonusEffect.gameObject.SetActive(false);

        fBonusSkillCoolTime = Time.time + 30f;
        pkBonusCoolTime.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clicks are ignored until the stored ready time has passed.
    /// </summary>
    public void OnClickBonusSkillUse()
    {
        if (Time.time < fBonusSkillCoolTime)
        {
            return;
        }

        TSingleton<GkBattleManager>.Instance.SetUserRewardSkill(141);

        SetBonusSkillCoolTime();
    }

    /// <summary>
    /// index is 1-based, so 0 and values above the skill count are ignored; realindex is the
    /// 0-based slot.
    /// </summary>
    public void OnClickSkillUse(int index)
    {
        GkBattleChar battlechar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
        if (battlechar == null)
        {
            return;
        }

        if (index <= 0 || index > pkSkillList.Count)
        {
            return;
        }

        int realindex = index - 1;

        if (!pkSkillList[realindex].IsValidSkill())
        {
            return;
        }

        // The character adjusts the skill's MP cost; if it exceeds current MP the cost is shown
        // and nothing is cast.
        int nNeedMP = battlechar.GetNeedMP(pkSkillList[realindex].GetNeedMP());
        if (nNeedMP > battlechar.GetMP())
        {
            ShowNeedMP(nNeedMP);
            return;
        }

        // Skills with the IMMEDIATELY attribute attack now; others are reserved by ID for the
        // character to use later.
        if (pkSkillList[realindex].IsATB((long)AppDefine.eTBASKILL.IMMEDIATELY))
        {
            battlechar.SkillAttack(realindex, 0f, false);
        }
        else
        {
            int skillid = pkSkillList[realindex].GetSkillID();
            battlechar.SetReserveSkillID(skillid);
        }

        // Positions the select effect over the clicked icon, e.g. an icon at x 600 and width 80
        // gives 600 + 40 - 485 = 155, with y fixed at 0.
        RectTransform kRectTransform = pkAutoSkill[realindex].rectTransform;
        Vector2 EffectPos = kRectTransform.anchoredPosition;
        EffectPos.x += kRectTransform.rect.width / 2f - 485f;
        EffectPos.y = 0f;
        pkSelectEffect.rectTransform.anchoredPosition = EffectPos;

        pkSelectEffect.transform.localScale = Vector3.one;
        pkSelectEffect.sprite = pkAutoSkill[realindex].sprite;
        pkSelectEffect.CrossFadeAlpha(1f, 0.1f, false);
        pkSelectEffect.gameObject.SetActive(true);
        fSelectEffectShowTime = 1f;
        bShowSelectEffect = true;

        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BTNCLICK");
    }

    /// <summary>
    /// Special skills are skipped while their cooldown label is active, and also when MP is short
    /// or the skill is not valid.
    /// </summary>
    public void OnClickSpecialSkillUse(int index)
    {
        if (bShowSpecialCoolTime[index])
        {
            return;
        }

        GkBattleChar battlechar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
        if (battlechar == null)
        {
            return;
        }

        if (index < 0 || index >= pkSpecialSkillList.Count)
        {
            return;
        }

        int nNeedMP = battlechar.GetNeedMP(pkSpecialSkillList[index].GetNeedMP());
        if (nNeedMP > battlechar.GetMP())
        {
            ShowNeedMP(nNeedMP);
            return;
        }

        if (!pkSpecialSkillList[index].IsValidSkill())
        {
            return;
        }

        if (pkSkillTitle != null)
        {
            pkSkillTitle.text = pkSpecialSkillList[index].SkillData.SKILLNAME;
            pkSkillTitle.gameObject.SetActive(true);

            if (pkSkillAnimator != null)
            {
                pkSkillAnimator.Play("BattleAutoSkill_SpecialUse", -1, 0f);
            }
        }

        int skillid = pkSpecialSkillList[index].GetSkillID();

        // Skills with NOT_MP_GAGE are resolved here: MP is spent, cooldown started, and the call
        // is sent either as AI battle info or as a packet, with a notice and a local collect entry
        // at a third of the skill power. Other special skills are only reserved.
        if (pkSpecialSkillList[index].SkillData.IsATB((long)AppDefine.eTBASKILL.NOT_MP_GAGE))
        {
            battlechar.UpdateMP(-nNeedMP);
            pkSpecialSkillList[index].SetCoolTime((GkCharUser)battlechar.GetCharBase());

            if (GkBattleManager.IsAIMode())
            {
                battlechar.SendAIBattleInfo(skillid, 0);
            }
            else
            {
                SOCKET_SKILL_COLLECTHELP_REQ packet = new SOCKET_SKILL_COLLECTHELP_REQ();
                packet.skillid = skillid;
                TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_SKILL_COLLECTHELP_REQ, packet);

                string strText = TSingleton<GkTextManager>.Instance.GetTextFromUI("callskill");
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(strText);

                battlechar.AddSkillCollect(battlechar.GetCharUnique(), skillid, battlechar.GetSkillPower() / 3, battlechar.GetCharName());
            }

            // Dims the icon right away, then lets SetSpecialCoolTime show the new remaining time.
            pkSpecialSkillIcon[index].color = Color.gray;
            SetSpecialCoolTime(index);
            pkSpecialCoolTime[index].gameObject.SetActive(bShowSpecialCoolTime[index]);
        }
        else
        {
            battlechar.SetReserveSkillID(skillid);
        }
    }

    /// <summary>
    /// Shows the overlay at full alpha; Update starts its fade on the next frame.
    /// </summary>
    public void SetMyHit()
    {
        if (pkMyHit != null)
        {
            pkMyHit.canvasRenderer.SetAlpha(1f);
            pkMyHit.gameObject.SetActive(true);

            bMyHit = true;
        }
    }

    public void SetMyCritical()
    {
        if(pkMyCritical != null)
        {
            pkMyCritical.canvasRenderer.SetAlpha(1f);
            pkMyCritical.gameObject.SetActive(true);

            bMyCritical = true;
        }
    }

    public void SetMyImpact()
    {
        if(pkMyImpact != null)
        {
            pkMyImpact.canvasRenderer.SetAlpha(1f);
            pkMyImpact.gameObject.SetActive(true);

            bMyImpact = true;
        }
    }
}
