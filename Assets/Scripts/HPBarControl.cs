/*
 * Drives a floating character status bar: name, level, HP and MP gauges, ally label and flag,
 * timed status texts, and debuff and stun countdowns. Start measures the gauge widths, hides the
 * optional elements and then deactivates the bar; SetHPControl or SetCharHPMP reactivates it.
 * Callers push values in through the public setters, which only set targets and timers. Update
 * then eases the gauges toward their targets, counts the timers down, hides expired labels and
 * keeps the bar turned to match the camera. Clicking the touch area asks the matching monster to
 * change target.
 */
using UnityEngine;
using UnityEngine.UI;
using GAME;
using PrivaRa;

public class HPBarControl : MonoBehaviour
{
    public Text pkCharName;
    public Image pkLevelBG;
    public Text pkCharLevel;
    public Image pkHPBG;
    public Image pkHPGage;
    public Image pkMPBG;
    public Image pkMPGage;
    public Image AllyCountry;
    public Image BattleAllyBG;
    public Text BattleAllyText;
    public Text pkCriticalStatus;
    public Text pkDoubleStatus;
    public Text pkMissingStatus;
    public Text pkBuffStatus;
    public Text pkSkillStatus;
    public Text pkDebuffCount;
    public Text pkSturnCount;
    public Button pkTouchArea;

    //Components
    private RectTransform pkHPRectTransform;
    private RectTransform pkMPRectTransform;

    //Attributes
    private Camera _target;
    private Animator pkStatusAnimator;

    /// <summary>
    /// Client-side character ID that OnClickCharTarget uses to look the character up in
    /// GkCharManager.
    /// </summary>
    private int nCharClientID = 0;

    /// <summary>
    /// Gauge widths in UI units. Max is the full width measured in Start, Cur is the width drawn
    /// now, and Next is the target width that Cur eases toward.
    /// </summary>
    private float fMaxHPSize;
    private float fCurHPSize;
    private float fNextHPSize;
    private float fMaxMPSize;
    private float fCurMPSize;
    private float fNextMPSize;
    private bool bChangeHP;
    private float fMaxHP;
    private float fCurHP;
    private bool bChangeMP;
    private float fMaxMP;
    private float fCurMP;
    /// <summary>
    /// Countdowns in seconds. A value above zero means the matching label is showing and Update is
    /// counting it down.
    /// </summary>
    private float fBuffStatusTimer;
    private float fSkillStatusTimer;
    private float fDebuffTimer;
    private float fSturnTimer;
    /// <summary>
    /// Throttles the debuff and stun countdown text to one refresh per second.
    /// </summary>
    private float fUpdateTimer = 1.0f;
    /// <summary>
    /// When false, Update stops easing the HP and MP gauges; it is set by SetHPControl.
    /// </summary>
    private bool bHPControl;

    //----------------------------------------------
    //MonoBehaviour
    //----------------------------------------------
    void Awake()
    {
        pkStatusAnimator = gameObject.GetComponent<Animator>();
        if (pkStatusAnimator != null)
        {
            pkStatusAnimator.StopPlayback();
        }
    }

    void Start()
    {
        if (pkHPGage != null)
        {
            pkHPRectTransform = pkHPGage.GetComponent<RectTransform>();
            if (pkHPRectTransform != null)
            {
                // Full gauge width, read from the layout before any value is applied. ChangeHP
                // scales it by the HP ratio.
                fMaxHPSize = pkHPRectTransform.rect.width;
                fCurHPSize = fMaxHPSize;
                fNextHPSize = fCurHPSize;
            }
        }

        if (pkMPGage != null)
        {
            pkMPRectTransform = pkMPGage.GetComponent<RectTransform>();
            if (pkMPRectTransform != null)
            {
                fMaxMPSize = pkMPRectTransform.rect.width;
                fCurMPSize = fMaxMPSize;
                fNextMPSize = fCurMPSize;
            }
        }

        if (AllyCountry != null)
            AllyCountry.gameObject.SetActive(false);

        if (BattleAllyBG != null)
            BattleAllyBG.gameObject.SetActive(false);

        if (BattleAllyText != null)
            BattleAllyText.gameObject.SetActive(false);

        if (pkCriticalStatus != null)
            pkCriticalStatus.gameObject.SetActive(false);

        if (pkDoubleStatus != null)
            pkDoubleStatus.gameObject.SetActive(false);

        if (pkMissingStatus != null)
            pkMissingStatus.gameObject.SetActive(false);

        if (pkBuffStatus != null)
            pkBuffStatus.gameObject.SetActive(false);

        if (pkSkillStatus != null)
            pkSkillStatus.gameObject.SetActive(false);

        if (pkDebuffCount != null)
            pkDebuffCount.gameObject.SetActive(false);

        if (pkSturnCount != null)
            pkSturnCount.gameObject.SetActive(false);

        if (pkTouchArea != null)
            pkTouchArea.onClick.AddListener(OnClickCharTarget);

        // Start ends by zeroing these values, clearing pending gauge changes and hiding the bar.
        // Values set through SetCharHPMP before Start has run are therefore reset.
        bChangeHP = false;
        fMaxHP = 0f;
        fCurHP = 0f;
        bChangeMP = false;
        fMaxMP = 0f;
        fCurMP = 0f;
        bHPControl = true;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (gameObject.activeInHierarchy == false)
            return;

        // Camera.main is looked up again whenever no camera is held, for example while no camera
        // is tagged MainCamera or after the held one is destroyed.
        if (_target == null)
            FindCameraTarget();
        else
            FaceToCamera();


        // Gauges move only while a change is pending. Each Process call clears its own flag once
        // the gauge reaches its target.
        if (bHPControl)
        {
            if (bChangeHP)
            {
                ProcessAdjustHPGage();
            }

            if (bChangeMP)
            {
                ProcessAdjustMPGage();
            }
        }

        if (fBuffStatusTimer > 0f)
        {
            fBuffStatusTimer -= Time.deltaTime;
            if (fBuffStatusTimer <= 0f)
                pkBuffStatus.gameObject.SetActive(false);
        }
        if (fSkillStatusTimer > 0f)
        {
            fSkillStatusTimer -= Time.deltaTime;

            // Eases the skill label's scale from the 1.4 set in SkillStatus back toward 1, closing
            // about 5 × deltaTime of the remaining gap each frame.
            float fDelta = pkSkillStatus.transform.localScale.x;
            fDelta = Mathf.Lerp(fDelta, 1f, Time.deltaTime * 5f);
            pkSkillStatus.transform.localScale = Vector3.one * fDelta;

            if (fSkillStatusTimer <= 0f)
                pkSkillStatus.gameObject.SetActive(false);
        }

        if (fDebuffTimer > 0f || fSturnTimer > 0f)
        {
            if (fDebuffTimer > 0f)
            {
                fDebuffTimer -= Time.deltaTime;
                if (fDebuffTimer <= 0f)
                    pkDebuffCount.gameObject.SetActive(false);
            }

            if (fSturnTimer > 0f)
            {
                fSturnTimer -= Time.deltaTime;
                if (fSturnTimer <= 0f)
                    pkSturnCount.gameObject.SetActive(false);
            }

            // Shared one-second tick; when it runs out, both visible countdowns are rewritten.
            // {0:n0} shows no decimals, so 2.6 seconds left displays as 3.
            fUpdateTimer -= Time.deltaTime;
            if (fUpdateTimer < 0f)
            {
                if (pkDebuffCount.gameObject.activeInHierarchy)
                    pkDebuffCount.text = string.Format("{0:n0}", fDebuffTimer);
                if (pkSturnCount.gameObject.activeInHierarchy)
                    pkSturnCount.text = string.Format("{0:n0}", fSturnTimer);
                fUpdateTimer = 1.0f;
            }
        }
    }

    public void SetBattleAllyInfo(eBattleCharType allytype, string countrycode, string name)
    {
        if(AllyCountry != null)
        {
            Sprite flagicon = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(countrycode);
            if (flagicon != null)
            {
                AllyCountry.sprite = flagicon;
                AllyCountry.gameObject.SetActive(true);
            }
        }  
        if(BattleAllyBG != null)
            BattleAllyBG.gameObject.SetActive(true);
        if(BattleAllyText != null)
        {
            // An empty name shows the side's enum name, in blue for ENEMY and red otherwise. A
            // given name is shown in green.
            if (name.Length == 0)
            {
                BattleAllyText.text = allytype.ToString();
                if(allytype == eBattleCharType.ENEMY)
                    BattleAllyText.color = Color.blue;
                else
                    BattleAllyText.color = Color.red;
            }
            else
            {
                BattleAllyText.text = name;
                BattleAllyText.color = Color.green;
            }
            BattleAllyText.gameObject.SetActive(true);
        }
    }

    public void SetHPControl(bool bActive)
    {
        bHPControl = bActive;
        if(pkCharName != null)
            pkCharName.gameObject.SetActive(bHPControl);
        if(pkLevelBG != null)
            pkLevelBG.gameObject.SetActive(bHPControl);
        if(pkCharLevel != null)
            pkCharLevel.gameObject.SetActive(bHPControl);
        if(pkHPBG != null)
            pkHPBG.gameObject.SetActive(bHPControl);
        if(pkHPGage != null)
            pkHPGage.gameObject.SetActive(bHPControl);
        if(pkMPBG != null)
            pkMPBG.gameObject.SetActive(bHPControl);
        if(pkMPGage != null)
            pkMPGage.gameObject.SetActive(bHPControl);
        if(pkTouchArea != null)
            pkTouchArea.gameObject.SetActive(bHPControl);
        // Activates the bar even when bActive is false; only the HP-related parts are hidden then.
        gameObject.SetActive(true);
    }

    public void SetCharClientID(int id)
    {
        nCharClientID = id;
    }

    public void SetCharHPMP(float maxhp, float curhp, float maxmp, float curmp, int randgrade, string charname, int level, string namecolor)
    {
        // The maxima are stored before ChangeHP and ChangeMP run, so the target widths use the new
        // ratios. Example: maxhp 200, curhp 50 and a 160-wide gauge give a target width of 40.
        fMaxHP = maxhp;
        fCurHP = curhp;
        fMaxMP = maxmp;
        fCurMP = curmp;

        pkCharName.text = charname;
        pkCharName.color = ObvaTec.SPUtil.GetColorFromName(namecolor);
        pkCharLevel.text = string.Format("Lv{0}", level);

        ChangeHP(curhp);
        ChangeMP(curmp);

        // Takes one easing step on each gauge right away; Update finishes the animation.
        ProcessAdjustHPGage();
        ProcessAdjustMPGage();    

        FindCameraTarget();
        gameObject.SetActive(true);
    }

    public void ChangeHP(float curhp)
    {
        fCurHP = curhp;
        // Sets only the target width. The drawn width follows in Update through
        // ProcessAdjustHPGage while bHPControl is true.
        fNextHPSize = fMaxHPSize * (fCurHP / fMaxHP);
        bChangeHP = true;
    }

    public void ChangeMP(float curmp)
    {
        fCurMP = curmp;
        fNextMPSize = fMaxMPSize * (fCurMP / fMaxMP);
        bChangeMP = true;
    }

    public void SetDamageStatus(eBattleDamageType status)
    {
        // Without pkBuffStatus nothing is shown, including critical, double-hit and miss.
        if (pkBuffStatus == null || status == eBattleDamageType.DMGTYPE_NONE)
            return;

        string strMsg = string.Empty;
        Color colorMsg = Color.white;
        switch (status)
        {
            // These three use their own labels and animator clips and return before the buff label
            // is touched.
            case eBattleDamageType.DMGTYPE_CRITICAL: { CriticalStatus(); return; }
            case eBattleDamageType.DMGTYPE_DOUBLEHIT: { DoubleStatus(); return; }
            case eBattleDamageType.DMGTYPE_MISSEDHIT: { MissingStatus(); return; }

            case eBattleDamageType.DMGTYPE_SLEEP: { strMsg = "SLEEP.."; colorMsg = Color.magenta; } break;
            case eBattleDamageType.DMGTYPE_POISON: { strMsg = "POISON"; colorMsg = ObvaTec.SPUtil.GetColorFromName("purple"); } break;
            case eBattleDamageType.DMGTYPE_DARK: { strMsg = "DARK"; colorMsg = Color.black; } break;
            case eBattleDamageType.DMGTYPE_FREEZE: { strMsg = "FREEZE.."; colorMsg = Color.cyan; } break;
            case eBattleDamageType.DMGTYPE_FEAR: { strMsg = "FEAR"; colorMsg = Color.blue; } break;
            case eBattleDamageType.DMGTYPE_WEAKEN: { strMsg = "WEEKEN"; colorMsg = Color.gray; } break;
            case eBattleDamageType.DMGTYPE_FAINT: { strMsg = "FAINT"; colorMsg = Color.white; } break;
            case eBattleDamageType.DMGTYPE_CURE: { strMsg = "CURE.."; colorMsg = ObvaTec.SPUtil.GetColorFromName("orange"); } break;

            case eBattleDamageType.DMGTYPE_RECOVER: { strMsg = "RECOVER"; colorMsg = Color.green; } break;
            case eBattleDamageType.DMGTYPE_PROTECT: { strMsg = "PROTECTION!"; colorMsg = Color.yellow; } break;
            case eBattleDamageType.DMGTYPE_STONEBODY: { strMsg = "STONE BODY"; colorMsg = Color.yellow; } break;
            case eBattleDamageType.DMGTYPE_INVISIBLE: { strMsg = "INVISIBLE!"; colorMsg = Color.yellow; } break;
            case eBattleDamageType.DMGTYPE_REFLECT: { strMsg = "REFLECTION!"; colorMsg = Color.yellow; } break;
            case eBattleDamageType.DMGTYPE_HOLYSPIRIT: { strMsg = "HOLY SPIRIT"; colorMsg = Color.yellow; } break;
            case eBattleDamageType.DMGTYPE_OVERMIND: { strMsg = "OVER MIND"; colorMsg = Color.yellow; } break;
            case eBattleDamageType.SHOCKED: { strMsg = "SHOCK.."; colorMsg = Color.blue; } break;
            // Unlisted types leave the current buff label as it is.
            default: return;
        }
        pkBuffStatus.text = strMsg;
        pkBuffStatus.color = colorMsg;
        pkBuffStatus.gameObject.SetActive(true);
        // The label hides after 2 seconds unless SetBuffTime replaces this timer.
        fBuffStatusTimer = 2.0f;  
    }

    public void SetBuffTime(float lifetime)
    {
        // Only replaces the countdown; it neither shows the label nor changes its text.
        fBuffStatusTimer = lifetime;
    }

    public void SkillStatus(string skillname)
    {
        pkSkillStatus.text = skillname;
        // Starts enlarged; Update shrinks it toward normal size over the 2 seconds.
        pkSkillStatus.transform.localScale = Vector3.one * 1.4f;
        pkSkillStatus.gameObject.SetActive(true);
        fSkillStatusTimer = 2.0f;
    }

    public void SetSturnTime(float stime, bool debuff)
    {
        // Durations under one second hide the chosen label at once and leave its timer unchanged.
        if(stime < 1.0f)
        {
            if(!debuff)
                pkSturnCount.gameObject.SetActive(false);
            else
                pkDebuffCount.gameObject.SetActive(false);
            return;
        }

        if (!debuff)
        {
            fSturnTimer = stime;
            pkSturnCount.text = string.Format("{0:n0}", fSturnTimer);
            pkSturnCount.gameObject.SetActive(true);
        }
        else
        {
            fDebuffTimer = stime;
            pkDebuffCount.text = string.Format("{0:n0}", fDebuffTimer);
            pkDebuffCount.gameObject.SetActive(true);
        }
        // Restarts the shared tick, so the next text refresh comes a full second after this one.
        fUpdateTimer = 1.0f;
    }

    private void CriticalStatus()
    {
        pkCriticalStatus.gameObject.SetActive(true);
        if (pkStatusAnimator != null)
        {
            // Layer -1 with normalized time 0 restarts the clip from its beginning, so repeated
            // hits replay it. The label itself is not hidden here.
            pkStatusAnimator.Play("HPBar_Critical", -1, 0f);
        }    
    }

    private void DoubleStatus()
    {
        pkDoubleStatus.gameObject.SetActive(true);
        if (pkStatusAnimator != null)
        {
            pkStatusAnimator.Play("HPBar_DoubleHit", -1, 0f);
        }
    }

    private void MissingStatus()
    {
        pkMissingStatus.gameObject.SetActive(true);
        if (pkStatusAnimator != null)
        {
            pkStatusAnimator.Play("HPBar_Missing", -1, 0f);
        }
    }

    private void ProcessAdjustHPGage()
    {
        // Lerp with factor deltaTime × 2 closes a fraction of the gap each frame. For example, 160
        // toward 40 at 0.016 s moves to 156.16. A zero or negative target snaps straight to empty.
        if(fNextHPSize > 0f)
            fCurHPSize = Mathf.Lerp(fCurHPSize, fNextHPSize, Time.deltaTime * 2f);
        else
            fCurHPSize = 0f;

        // The easing never lands exactly on the target. Within one unit, the width snaps to the
        // target and the animation stops.
        if (Mathf.Abs(fNextHPSize - fCurHPSize) < 1.0f)
        {
            fCurHPSize = fNextHPSize;
            bChangeHP = false;
        }
        pkHPRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fCurHPSize);
    }

    private void ProcessAdjustMPGage()
    {
        if (fNextMPSize > 0f)
            fCurMPSize = Mathf.Lerp(fCurMPSize, fNextMPSize, Time.deltaTime * 2f);
        else
            fCurMPSize = 0f;

        if (Mathf.Abs(fNextMPSize - fCurMPSize) < 1.0f)
        {
            fCurMPSize = fNextMPSize;
            bChangeMP = false;
        }
        pkMPRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fCurMPSize);
    }

    private void FindCameraTarget()
    {
        _target = Camera.main;
    }

    void FaceToCamera()
    {
        // Gives the bar the camera's own orientation, so it stays parallel to the screen instead
        // of pointing at the camera's position.
        transform.LookAt(transform.position + _target.transform.rotation * Vector3.forward, _target.transform.rotation * Vector3.up);
    }

    private void OnClickCharTarget()
    {
        // Only GkCharMonster characters respond. If GetChar returns null or another type, the cast
        // yields null and the click does nothing.
        GkCharMonster pkChar = TSingleton<GkCharManager>.Instance.GetChar(nCharClientID) as GkCharMonster;
        if (pkChar != null)
        {
            pkChar.SetChangeTarget();
        }
    }
}
