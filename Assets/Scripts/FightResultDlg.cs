/*
 * Shows the end-of-match result panel for three kinds of match and animates the win or lose
 * banner. Start hides the banner, key, reward and rank widgets, hooks the return button and hides
 * the dialog. SetFightResultInfo, SetPVPResultInfo or SetStageResultInfo then switches on the
 * widgets for that match, fills their text, plays sounds, tints the weapon icon, arms both
 * animation flags and shows the dialog. Update shares pkTarget, the two flags and fWaitingTime
 * with those methods: while the timer is positive it grows the chosen banner toward scale 3, and
 * after that it shrinks it back to 1.
 */
using UnityEngine;
using PrivaRa;
using ObvaTec;

using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

using GAME;

public class FightResultDlg : UIBaseDialog
{
    public TextMeshProUGUI pkYouWin;
    public TextMeshProUGUI pkYouLose;
    public GameObject pkFeeArea;
    public GameObject pkVictoryArea;
    public Text pkTotalFee;
    public Text pkVictoryTitle;
    public Image pkKeyIcon;
    public Text pkKeyNum;
    public Text pkVictoryReward;
    public Text pkVictoryRank;
    public Button pkReturnVillage;
    public Image pkWinWeapon;
    
    /// <summary>
    /// Set by every Set method and cleared by Update once the grow phase reaches scale 3.
    /// </summary>
    private bool bStartedUp = false;
    /// <summary>
    /// Set together with bStartedUp and cleared by Update once the shrink phase reaches scale 1.
    /// </summary>
    private bool bStartedDown = false;
    /// <summary>
    /// Banner that Update scales, set to the win or lose text object by the Set methods; while it
    /// is null, Update does no scaling.
    /// </summary>
    private GameObject pkTarget = null;

    /// <summary>
    /// Length of the grow phase in seconds. It is decremented on every Update call whatever the
    /// flags hold, and the Set methods do not reset it.
    /// </summary>
    private float fWaitingTime = 1.0f;

    // Use this for initialization
    void Start()
    {
        SetDialog(eUIDialogID.UID_FIGHTRESULT_DLG);

        TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);
        
        // The Set methods only ever switch these widgets on, so they start hidden here and only
        // the ones a result calls for appear.
        if (pkYouWin != null)
        {
            pkYouWin.gameObject.SetActive(false);
        }

        if ( pkYouLose != null )
        {
            pkYouLose.gameObject.SetActive(false);
        }

        if ( pkVictoryTitle != null)
        {
            pkVictoryTitle.gameObject.SetActive(false);
        }

        if ( pkKeyIcon != null )
        {
            pkKeyIcon.gameObject.SetActive(false);
        }

        if ( pkKeyNum != null)
        {
            pkKeyNum.gameObject.SetActive(false);
        }

        if ( pkVictoryReward != null)
        {
            pkVictoryReward.gameObject.SetActive(false);
        }

        if ( pkVictoryRank != null )
        {
            pkVictoryRank.gameObject.SetActive(false);
        }
        
        if ( pkReturnVillage != null )
        {
            pkReturnVillage.onClick.AddListener(GotoVillage);
        }

        // Stays hidden until one of the Set methods fills it in.
        SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        fWaitingTime -= Time.deltaTime;
        if ( fWaitingTime > 0.0f )
        {
            if ( bStartedUp == true && pkTarget != null )
            {            
                float fCurrentScale = pkTarget.transform.localScale.x;
                // Mathf.Lerp clamps its factor to 1, so at 30 fps or slower the scale jumps
                // straight to 3. At 60 fps the factor is about 0.5, and from 1 the scale goes 2,
                // 2.5, 2.75, 2.875, 2.94, then 2.97, which passes 2.95 and is snapped.
                fCurrentScale = Mathf.Lerp(fCurrentScale, 3.0f, Time.deltaTime * 30.0f);
                // The easing only approaches 3 and would never reach it, so the snap ends the grow
                // and clears the flag.
                if ( fCurrentScale > 2.95f )
                {
                    fCurrentScale = 3.0f;
                    bStartedUp = false;
                }

                pkTarget.transform.localScale = Vector3.one * fCurrentScale;
            }
        }
        else
        {
            // This branch runs only once the timer is spent, so a banner still growing at that
            // moment shrinks to 1 from whatever scale it had reached.
            if ( bStartedDown == true && pkTarget != null )
            {
                float fCurrentScale = pkTarget.transform.localScale.x;
                // Same easing toward 1: from 3 at factor 0.5 the scale goes 2, 1.5, 1.25, 1.125,
                // 1.06, then 1.03, which is below 1.05 and snaps to 1.
                fCurrentScale = Mathf.Lerp(fCurrentScale, 1.0f, Time.deltaTime * 30.0f);
                if ( fCurrentScale < 1.05f )
                {
                    fCurrentScale = 1.0f;
                    bStartedDown = false;
                }

                pkTarget.transform.localScale = Vector3.one * fCurrentScale;
            }
        }
    }

    /// <summary>
    /// Result of a fight against another player, where win above zero counts as victory. The key
    /// and reward widgets appear only on a win and only when the win banner is assigned.
    /// </summary>
    public void SetFightResultInfo(int win, int totalfee, int goldreward)
    {
        if ( win > 0 )
        {
            if (pkYouWin != null)
            {
                pkYouWin.gameObject.SetActive(true);
                pkTarget = pkYouWin.gameObject;
                if ( pkKeyIcon != null )
                {
                    pkKeyIcon.gameObject.SetActive(true);
                }
                if ( pkKeyNum != null )
                {
                    pkKeyNum.gameObject.SetActive(true);
                }
                if ( pkVictoryReward != null )
                {
                    pkVictoryReward.gameObject.SetActive(true);
                }
                // Here the sound plays only when the matching banner is assigned, unlike in the
                // other two Set methods.
                TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_WINNER");
            }
        }
        else
        {
            if ( pkYouLose != null )
            {
                pkYouLose.gameObject.SetActive(true);
                pkTarget = pkYouLose.gameObject;
                TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_LOSER");
            }
        }

        if ( pkTotalFee != null)
        {
            // n0 adds group separators and drops decimals, so 12345 shows as "12,345 gold" in an
            // English culture.
            pkTotalFee.text = string.Format("{0:n0} gold", totalfee);
        }
        if ( pkVictoryReward != null)
        {
            pkVictoryReward.text = string.Format("{0:n0} gold", goldreward);
        }

        // These two areas are used without a null check, so they have to be assigned. This mode
        // shows both the fee area and the victory area.
        pkFeeArea.SetActive(true);
        pkVictoryArea.SetActive(true);

        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if ( pkMyChar != null )
        {
            // The icon name is the race string plus "Weapon". The icon is drawn white on a win and
            // in the "halfred" named colour on a loss.
            pkWinWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkMyChar.GetCharRace() + "Weapon");
            if ( win > 0 )
            {
                pkWinWeapon.color = Color.white;
            }
            else
            {
                pkWinWeapon.color = SPUtil.GetColorFromName("halfred");
            }
        }

        // Setting both flags starts the grow-then-shrink animation of pkTarget in Update.
        bStartedUp = true;
        bStartedDown = true;
        SetShow(true);
    }

    /// <summary>
    /// Result of a PvP match: keyindex selects the key icon, keynum is its count, and charexp above
    /// zero adds an experience line. The fee area is hidden in this mode.
    /// </summary>
    public void SetPVPResultInfo(int win, int keyindex, int keynum, long charexp)
    {
        if ( win > 0 )
        {
            if ( pkYouWin != null )
            {
                pkYouWin.gameObject.SetActive(true);
                pkTarget = pkYouWin.gameObject;
            }
            // These sounds play whether or not the banner is assigned, and a win plays two of
            // them.
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_WINNER");
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BOSSCLEAR");
        }
        else
        {
            if ( pkYouLose != null )
            {
                pkYouLose.gameObject.SetActive(true);
                pkTarget = pkYouLose.gameObject;
            }
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_LOSER");
        }

        // With experience, the count gets a trailing plus, so keynum 3 and charexp 1500 read "X3
        // +" next to "Exp 1,500".
        if ( charexp > 0 )
        {
            pkKeyNum.text = string.Format("X{0} +", keynum);
            pkVictoryReward.text = string.Format("Exp {0:n0}", charexp);
            pkVictoryReward.gameObject.SetActive(true);
        }
        else
        {
            pkKeyNum.text = string.Format("X{0}", keynum);
        }
        
        // A key index of 0 or below leaves the key widgets as they were; index 2 loads the sprite
        // named "Key2".
        if ( keyindex > 0 )
        {
            pkKeyIcon.sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteIcon("Key" + keyindex.ToString());            
            pkKeyIcon.gameObject.SetActive(true);
            pkKeyNum.gameObject.SetActive(true);
        }


        pkFeeArea.SetActive(false);
        pkVictoryArea.SetActive(true);

        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if ( pkMyChar != null )
        {
            pkWinWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkMyChar.GetCharRace() + "Weapon");
            if ( win > 0 )
            {
                pkWinWeapon.color = Color.white;
            }
            else
            {
                pkWinWeapon.color = SPUtil.GetColorFromName("halfred");
            }
        }

        bStartedUp = true;
        bStartedDown = true;
        SetShow(true);
    }

    /// <summary>
    /// Result of a stage: on a win, the rank picks a title and the map name comes from the map
    /// table. The fee area is hidden in this mode.
    /// </summary>
    public void SetStageResultInfo(int win, int mapid, int rank)
    {
        if ( win > 0 )
        {
            if ( pkYouWin != null )
            {
                string mapname = string.Empty;
                string rankname = string.Empty;
                // Maps are looked up by the string form of the id; an unknown id leaves the name
                // empty.
                MAP_INFO mapdata = TSingleton<GkGameDataManager>.Instance.GetMapInfo(mapid.ToString());
                if ( mapdata != null )
                {
                    mapname = mapdata.MAPNAME;
                }

                // Ranks 1 to 3 map to "Lord", "General" and "Commander"; every other value,
                // including 0 and negatives, gets "Nights".
                switch (rank)
                {
                    case 1:
                        rankname = "Lord";
                        break;
                    case 2:
                        rankname = "General";
                        break;
                    case 3:
                        rankname = "Commander";
                        break;
                    default:
                        rankname = "Nights";
                        break;
                }

                
                pkYouWin.gameObject.SetActive(true);
                pkTarget = pkYouWin.gameObject;

                // The "srankwin" UI text is a format string that receives the rank title as {0}
                // and the map name as {1}.
                string srankwin = TSingleton<GkTextManager>.Instance.GetTextFromUI("srankwin");
                pkVictoryRank.text = string.Format(srankwin, rankname, mapname);
                pkVictoryRank.gameObject.SetActive(true);
            }
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_WINNER");
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BOSSCLEAR");
        }
        else
        {
            if ( pkYouLose != null )
            {
                pkYouLose.gameObject.SetActive(true);
                pkTarget = pkYouLose.gameObject;
                pkVictoryRank.text = TSingleton<GkTextManager>.Instance.GetTextFromUI("sranklose");
                pkVictoryRank.gameObject.SetActive(true);
            }
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_LOSER");
        }

        pkFeeArea.SetActive(false);
        pkVictoryArea.SetActive(true);

        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if ( pkMyChar != null )
        {
            pkWinWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkMyChar.GetCharRace() + "Weapon");
            if ( win > 0 )
            {
                pkWinWeapon.color = Color.white;
            }
            else
            {
                pkWinWeapon.color = SPUtil.GetColorFromName("halfred");
            }
        }

        bStartedUp = true;
        bStartedDown = true;
        SetShow(true);
    }

    /// <summary>
    /// Bound to the return button in Start: it requests the village scene, then hides the dialog.
    /// </summary>
    void GotoVillage()
    {
        TSingleton<StageManager>.Instance.MoveStage( GkScene.SceneType.SCENE_VILLAGE );
        SetShow(false);
    }
}
