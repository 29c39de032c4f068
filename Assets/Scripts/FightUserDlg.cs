/*
 * Confirms a challenge against another player and sends it. SetFightInfo checks the daily count,
 * the player's level and the target. It then fills both characters' flags, icons and names, works
 * out the entry fee, and enables the fight button only if the player has enough gold.
 * OnClickGoFight repeats the checks, copies the target into the fight-user record and sends the
 * fight request. nUserCharID and nFightFee carry state between the two methods, so SetFightInfo
 * has to run first.
 */
using UnityEngine;
using PrivaRa;
using ObvaTec;

using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

using SPPacket;
using GAME;


public class FightUserDlg : UIBaseDialog
{
    public Image pkMyNational;
    public Image pkMyRace;
    public Image pkMyVocation;
    public Text pkMyName;

    public Image pkUserNational;
    public Image pkUserRace;
    public Image pkUserVocation;
    public Text pkUserName;

    public Text pkTotalFee;
    public Text pkExpectReward;
    public Text pkFightFee;

    public Button pkGoFight;

    /// <summary>
    /// Character ID of the target, kept so that OnClickGoFight can find the target again by ID.
    /// </summary>
    long nUserCharID = 0;
    int nLevelBase = 0;
    /// <summary>
    /// Fee computed in SetFightInfo and checked against gold again in OnClickGoFight.
    /// </summary>
    int nFightFee = 0;

    // Use this for initialization
    void Start()
    {
        SetDialog(eUIDialogID.UID_FIGHTUSER_DLG);

        TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

        if ( pkGoFight != null )
        {
            pkGoFight.onClick.AddListener(OnClickGoFight);
        }

        AddCloseButton();
        SetShow(false);
    }

    /// <summary>
    /// Each failed check returns without showing the dialog and leaves the fields from any earlier
    /// call in place.
    /// </summary>
    public void SetFightInfo(int charunique, int totalfee, int reward)
    {
        int realremain = TSingleton<GameClient>.Instance.GetDailyMissionData((GAME.eDailyMission.DAYMISSION_FIGHTUSER));
        // Subtracts the daily fight count from a cap of 20. After 5 fights the fee line shows
        // "remain : 15"; at 20 or more the dialog does not open.
        int remain = 20 - realremain;
        if ( remain <= 0 )
        {
            return;
        }

        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if ( pkMyChar == null )
        {
            return;
        }

        // Challenging needs character level 10 or more.
        if ( pkMyChar.GetCharLevel() < 10 )
        {
            return;
        }

        // The target is found by its unique number here but stored by character ID, because
        // OnClickGoFight looks it up with GetCharByCharID.
        GkCharUser pkTarget = TSingleton<GkCharManager>.Instance.GetCharByCharUnique(charunique) as GkCharUser;
        if ( pkTarget == null )
        {
            return;
        }

        nUserCharID = pkTarget.GetCharID();

        if ( pkMyNational != null )
        {
            pkMyNational.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(pkMyChar.GetCharCountryCode());
        }
        if ( pkMyRace != null)
        {
            pkMyRace.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkMyChar.GetCharRace());
        }
        if ( pkMyVocation != null)
        {
            pkMyVocation.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkMyChar.GetCharVocation());
        }
        if ( pkMyName != null)
        {
            pkMyName.text = string.Format("{0} Lv.{1}", pkMyChar.GetCharName(), pkMyChar.GetCharLevel());
        }

        if ( pkUserNational != null)
        {
            pkUserNational.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(pkTarget.GetCharCountryCode());
        }
        if ( pkUserRace != null)
        {
            pkUserRace.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkTarget.GetCharRace());
        }
        if ( pkUserVocation != null)
        {
            pkUserVocation.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkTarget.GetCharVocation());
        }
        if ( pkUserName != null)
        {
            pkUserName.text = string.Format("{0} Lv.{1}", pkTarget.GetCharName(), pkTarget.GetCharLevel());
        }

        nLevelBase = pkMyChar.GetFightLevelBase();
        // Integer arithmetic, with the multiplication done before the single truncating division.
        // For example, base 100 and grade 2 give 100 + 100*100*2/40 = 100 + 500 = 600 gold.
        nFightFee = nLevelBase + nLevelBase * nLevelBase * pkMyChar.GetVocGrade() / 40;

        if ( pkTotalFee != null )
        {
            pkTotalFee.text = string.Format("{0:n0} gold", totalfee);
        }

        if ( pkExpectReward != null )
        {
            pkExpectReward.text = string.Format("<color=white>x 1,</color>  {0:n0} gold", reward);
        }

        if ( pkFightFee != null )
        {
            pkFightFee.text = string.Format("{0:n0} gold <color=#00CAFF>(remain : {1})</color>", nFightFee, remain);
        }

        // pkGoFight is used without a null check here, unlike the other widgets.
        if ( pkMyChar.GetGoldcoin() < nFightFee )
        {
            pkGoFight.interactable = false;
        }
        else
        {
            pkGoFight.interactable = true;
        }

        SetShow(true);
    }

    void OnClickGoFight()
    {
        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if ( pkMyChar == null )
        {
            return;
        }

        GkCharUser pkTarget = TSingleton<GkCharManager>.Instance.GetCharByCharID(nUserCharID) as GkCharUser;
        if ( pkTarget == null )
        {
            return;
        }

        // Gold is checked again at click time against the fee stored by SetFightInfo.
        if ( pkMyChar.GetGoldcoin() < nFightFee )
        {
            return;
        }

        // The target's data is copied into the manager's fight-user record before the request is
        // sent.
        GkCharCloneInfo targetdata = TSingleton<GkCharManager>.Instance.GetFightUser();
        targetdata.SetCloneUser(pkTarget);

        SOCKET_FIGHT_USER_REQ pktdata = new SOCKET_FIGHT_USER_REQ();
        pktdata.usercid = nUserCharID;
        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_FIGHT_USER_REQ, pktdata);

        SetShow(false);
    }

}
