/*
 * Shows a reward popup for daily bonuses and cash-shop purchases, revealing the reward icons one
 * at a time. SetBonusInfo checks whether a bonus is due, finds the matching table rows and fills
 * icon slots through the SetAdd helpers. SetCashInfo fills slots the same way from a cash-shop
 * entry. Each helper writes the slot at nAddItem and advances it, and Update reveals the slots in
 * that order on a timer. In bonus mode the claim button is enabled after the last reveal and sends
 * the stored type and parameter; in cash mode the button is hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using PrivaRa;
using GAME;
using BradaRen;

public class DailyBonusDlg : UIBaseDialog
{
    public Text pkExplain;
    public Image[] pkItemIcon;
    public Text[] pkItemNum;
    public Button pkGetBonus;

    /// <summary>
    /// Count of filled icon slots, which is also the index the next SetAdd helper writes to.
    /// </summary>
    int nAddItem;
    int nBonusType;
    int nBonusParam;
    /// <summary>
    /// Seconds left before the next reveal step; Update does nothing while this is zero or below.
    /// </summary>
    float fShowBonusTime;
    /// <summary>
    /// Index of the next slot Update reveals; it ends one past nAddItem once the button step has
    /// run.
    /// </summary>
    int nShowItem;
    /// <summary>
    /// Set by SetBonusInfo and SetCashInfo because ClearAllData leaves it alone; it turns off gold
    /// scaling and stops Update from enabling the button.
    /// </summary>
    bool bCashMode;

	// Use this for initialization
	void Start () 
    {
        SetDialog(eUIDialogID.UID_DAILYBONUS_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        if (pkGetBonus != null)
        {
            pkGetBonus.onClick.AddListener(OnClickGetBonus);
        }

        ClearAllData();

        AddCloseButton();

        SetShowAni(false);
        SetShow(false);
    }

    protected override void Update()
    {
        // Example with three filled slots: the first reveal comes 0.2 seconds after setup and the
        // next two follow at 0.5 second steps. The button step runs 0.5 seconds after the last
        // reveal, nShowItem then becomes 4, and the block stops.
        if( nShowItem <= nAddItem&&fShowBonusTime > 0 )
        {
            float fDeltaTime = Time.deltaTime;

            for( int i = 0; i < nAddItem; i++ )
            {
                if( pkItemIcon[i] != null && pkItemIcon[i].IsActive() == true )
                {
                    float scale = pkItemIcon[i].rectTransform.localScale.x;

                    // Eases each visible icon from its starting scale of 2 toward 1; at 60 frames
                    // a second, each frame closes about a sixth of the remaining gap.
                    scale = Mathf.Lerp(scale, 1f, fDeltaTime* 10f);
                    pkItemIcon[i].rectTransform.localScale = Vector3.one * scale;
                }
            }
            fShowBonusTime -= fDeltaTime;

            if( fShowBonusTime <= 0 )
            {
                if( nShowItem < nAddItem )
                {
                    if( pkItemIcon[nShowItem] != null )
                    {
                        // Alpha is forced to 0 before the fade to 1 over half a second, so the
                        // icon does not flash at full opacity when it is activated.
                        pkItemIcon[nShowItem].canvasRenderer.SetAlpha(0);
                        pkItemIcon[nShowItem].CrossFadeAlpha(1f, 0.5f, false);
                        pkItemIcon[nShowItem].gameObject.SetActive(true);

                        GkSoundManager.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ITEMPUSH");
                    }
                }
                else if( bCashMode == false )
                {
                    pkGetBonus.interactable = true;

                    GkSoundManager.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BTNDONE");
                }

                fShowBonusTime = 0.5f;
                nShowItem++;
            }
        }
    }

    /// <summary>
    /// Hides every icon slot and resets the reveal counters. The number texts are left alone
    /// because each helper overwrites the text of the slot it fills.
    /// </summary>
    void ClearAllData()
    {
        pkExplain.text = string.Empty;
        for( int i = 0; i < pkItemIcon.Length; i++ )
        {
            if (pkItemIcon[i] != null)
                pkItemIcon[i].gameObject.SetActive(false);
        }

        nAddItem = 0;
        fShowBonusTime = 0;
        nShowItem = 0;
    }
    public void SetBonusInfo(eDailyBonus bonustype, int bonusparam)
    {
        GkCharUser pkMyChar = GkCharManager.Instance.GetMyChar();
        if (pkMyChar == null)
            return;
        ClearAllData();
        bCashMode = false;

        int GoldCoinDelta = 0;

        // Stored progress for this bonus type from the client's daily info, compared below to
        // decide whether the bonus is still due.
        int alreadrygetparam = 0;
        DailyBonusInfo pkInfo = GameClient.Instance.GetDailyInfo();
        if( pkInfo != null )
        {
            alreadrygetparam = pkInfo.GetBonusData(bonustype);
        }
        string explaintext = string.Empty;

        switch( bonustype )
        {
            case eDailyBonus.DAYBONUS_LOGIN:
                explaintext = GkTextManager.Instance.GetTextFromUI("loginbonus");
                // For the login bonus, the row parameter is the UTC weekday, 0 for Sunday through
                // 6 for Saturday, whatever the caller passed.
                bonusparam = (int)System.DateTime.UtcNow.DayOfWeek;
                if (alreadrygetparam > 0)
                    return;
                GkUIManager.Instance.SetTutorial("TUTO_LoginBonus");//감지!
                break;
            case eDailyBonus.DAYBONUS_TIME:
                explaintext = GkTextManager.Instance.GetTextFromUI("timebonus");
                // The time bonus uses the UTC hour. It is offered only on even hours, only in the
                // first 30 minutes, and only if stored progress is below that hour; at 14:10 the
                // parameter is 14, and a stored 12 lets it through.
                bonusparam = System.DateTime.UtcNow.Hour;
                if (bonusparam%2 != 0)
                    return;

                if (alreadrygetparam >= bonusparam)
                    return;

                int minute = System.DateTime.UtcNow.Minute;
                if (minute < 0 || minute > 29)
                    return;
                break;
            case eDailyBonus.DAYBONUS_STAY:
                explaintext = GkTextManager.Instance.GetTextFromUI("staybonus");
                int remaincount = pkInfo.GetStayBonusRemain();
                if (remaincount > 0)
                    return;//남아있으면 아직 체류 보상 받을 상태가 안됨.
                // Once no stay count remains, the next wait time becomes the parameter used to
                // match the table row.
                bonusparam = pkInfo.GetNextStayWaitTime();
                break;
            case eDailyBonus.DAYBONUS_MISSION:
                explaintext = GkTextManager.Instance.GetTextFromUI("missionbonus");
                if (pkInfo.IsGetMissionReward((eDailyMission)bonusparam))
                    return;//이미 받았음.
                break;
            default: return;
        }

        // Saved for OnClickGetBonus, which sends these exact values.
        nBonusType = (int)bonustype;
        nBonusParam = bonusparam;

        pkExplain.text = explaintext;

        List<DAILYBONUS_INFO> BonusList = GkGameDataManager.Instance.GetListAllData<DAILYBONUS_INFO>(GkBaseData.eGameDataType.eGDT_DAILYBONUS_INFO);
        if (BonusList != null && BonusList.Count > 0)
        {
            DAILYBONUS_INFO pkBonusInfo = null;
            // Every row that matches both type and parameter adds its rewards, so several matching
            // rows fill more slots. Within a row, the fill order is item, key, crystal, then gold.
            for (int i = 0; i < BonusList.Count; i++)
            {
                pkBonusInfo = BonusList[i];
                if (pkBonusInfo == null)
                    continue;
                if (pkBonusInfo.BONUSTYPE != (int)bonustype)
                    continue;
                if (pkBonusInfo.BONUSPARAM != bonusparam)
                    continue;

                SetAddItem(pkBonusInfo.ITEMUNIQUE, pkBonusInfo.ITEMNUM);
                SetAddKey(pkBonusInfo.KEYINDEX, pkBonusInfo.KEYNUM);
                SetAddCrystal(pkBonusInfo.CRYSTAL);
                SetAddGoldCoin(pkBonusInfo.GOLDCOIN + GoldCoinDelta);
            }
        }

        if (nAddItem > 0)
        {
            fShowBonusTime = 0.2f;
            nShowItem = 0;
        }
        pkGetBonus.gameObject.SetActive(true);
        // The button stays disabled until Update has revealed every slot.
        pkGetBonus.interactable = false;

        SetShow(true);
    }

    /// <summary>
    /// Shows what a cash-shop entry gives, with no claim button; the id is looked up as a string.
    /// </summary>
    public void SetCashInfo(int cashid)
    {
        CASHSHOP_INFO pkInfo = GkGameDataManager.Instance.GetCashInfo(cashid.ToString());
        if (pkInfo == null)
            return;
        ClearAllData();
        bCashMode = true;
        string explaintext = string.Empty;

        // Type 1 gives crystals, 2 soul stones and 3 gold; any other type adds no main reward and
        // leaves the text empty.
        switch (pkInfo.CASHTYPE)
        {
            case 1:
                explaintext = string.Format(GkTextManager.Instance.GetTextFromUI("crystalbuyex"), pkInfo.CASHNUM);
                SetAddCrystal(pkInfo.CASHNUM);
                break;
            case 2:
                explaintext = string.Format(GkTextManager.Instance.GetTextFromUI("soulbuyex"), pkInfo.CASHNUM);
                SetAddSoulStone(pkInfo.CASHNUM);
                break;
            case 3:
                explaintext = string.Format(GkTextManager.Instance.GetTextFromUI("goldbuyex"), pkInfo.CASHNUM);
                SetAddGoldCoin(pkInfo.CASHNUM);
                break;
        }
        // BONUSNUM is read at the same index as BONUSITEM, so it needs at least as many entries;
        // pairs with a zero id or count are skipped.
        for (int i = 0; i < pkInfo.BONUSITEM.Length; i++)
        {
            if (pkInfo.BONUSITEM[i] <= 0 || pkInfo.BONUSNUM[i] <= 0)
                continue;
            SetAddItem(pkInfo.BONUSITEM[i], pkInfo.BONUSNUM[i]);
        }

        pkExplain.text = explaintext;

        if (nAddItem > 0)
        {
            fShowBonusTime = 0.2f;
            nShowItem = 0;
        }

        pkGetBonus.gameObject.SetActive(false);
        SetShow(true);
    }

    /// <summary>
    /// Each SetAdd helper returns without using a slot when the amount is not positive, all slots
    /// are filled, or the slot's icon or number text is missing.
    /// </summary>
    void SetAddItem(int itemunique, int itemnum)
    {
        if (itemunique <= 0 || itemnum <= 0)
            return;
        if (nAddItem >= pkItemIcon.Length)
            return;
        if (pkItemIcon[nAddItem] == null)
            return;
        if (pkItemNum[nAddItem] == null)
            return;
        GkItemInfo pkInfo = GkItemManager.Instance.GetItemInfo(itemunique);
        if (pkInfo == null)
            return;

        pkItemIcon[nAddItem].sprite = GkUIManager.Instance.GetSpriteIcon(pkInfo.GetIconName());
        pkItemNum[nAddItem].text = string.Format("+{0}", itemnum);
        // Icons start hidden at double size; Update activates them and shrinks them back to 1.
        pkItemIcon[nAddItem].rectTransform.localScale = Vector3.one *2.0f;
        pkItemIcon[nAddItem].gameObject.SetActive(false);

        if (pkInfo.GetBuyPrice() > 999) //999 초과는 유물
            SetIconFx(pkItemIcon[nAddItem].transform, true);
        else
            SetIconFx(pkItemIcon[nAddItem].transform, false);

        nAddItem++;
    }
    void SetAddKey(int keyindex, int keynum)
    {
        if (keyindex <= 0 || keynum <= 0)
            return;
        if (nAddItem >= pkItemIcon.Length)
            return;
        if (pkItemIcon[nAddItem] == null)
            return;
        if (pkItemNum[nAddItem] == null)
            return;

        // The sprite name is built from the index, so key index 3 uses the sprite Key3.
        string iconstring = string.Format("Key{0}", keyindex);
        pkItemIcon[nAddItem].sprite = GkUIManager.Instance.GetSpriteIcon(iconstring);
        pkItemNum[nAddItem].text = string.Format("+{0}", keynum);
        pkItemIcon[nAddItem].rectTransform.localScale = Vector3.one * 2.0f;
        pkItemIcon[nAddItem].gameObject.SetActive(false);
        // Key index 1 gets no effect; higher indices show it.
        if (keyindex > 1)
            SetIconFx(pkItemIcon[nAddItem].transform, true);
        else
            SetIconFx(pkItemIcon[nAddItem].transform, false);
        nAddItem++;
    }
    void SetAddCrystal(int crystal)
    {
        if (crystal <= 0)
            return;
        if (nAddItem >= pkItemIcon.Length)
            return;
        if (pkItemIcon[nAddItem] == null)
            return;
        if (pkItemNum[nAddItem] == null)
            return;

        pkItemIcon[nAddItem].sprite = GkUIManager.Instance.GetSpriteIcon("Crystal");
        pkItemNum[nAddItem].text = string.Format("+{0}", crystal);
        pkItemIcon[nAddItem].rectTransform.localScale = Vector3.one * 2.0f;
        pkItemIcon[nAddItem].gameObject.SetActive(false);

        SetIconFx(pkItemIcon[nAddItem].transform, true);
        nAddItem++;
    }
    void SetAddSoulStone(int soulstone)
    {
        if (soulstone <= 0)
            return;
        if (nAddItem >= pkItemIcon.Length)
            return;
        if (pkItemIcon[nAddItem] == null)
            return;
        if (pkItemNum[nAddItem] == null)
            return;

        pkItemIcon[nAddItem].sprite = GkUIManager.Instance.GetSpriteIcon("SoulStone");
        pkItemNum[nAddItem].text = string.Format("+{0}", soulstone);
        pkItemIcon[nAddItem].rectTransform.localScale = Vector3.one * 2.0f;
        pkItemIcon[nAddItem].gameObject.SetActive(false);

        SetIconFx(pkItemIcon[nAddItem].transform, true);
        nAddItem++;
    }
    void SetAddGoldCoin(int goldcoin)
    {
        if (goldcoin <= 0)
            return;
        if (nAddItem >= pkItemIcon.Length)
            return;
        if (pkItemIcon[nAddItem] == null)
            return;
        if (pkItemNum[nAddItem] == null)
            return;

        // Daily bonus gold is scaled as a percentage with integer division: 500 at a rate of 150
        // shows 750, and 33 at 150 shows 49. Cash-shop gold is shown unscaled.
        if(!bCashMode)
            goldcoin = goldcoin * GameClient.Instance.GetOPModeDailyGoldRate()/100;

        pkItemIcon[nAddItem].sprite = GkUIManager.Instance.GetSpriteIcon("GoldCoins");
        pkItemNum[nAddItem].text = string.Format("+{0}", goldcoin);
        pkItemIcon[nAddItem].rectTransform.localScale = Vector3.one * 2.0f;
        pkItemIcon[nAddItem].gameObject.SetActive(false);

        SetIconFx(pkItemIcon[nAddItem].transform, true);
        nAddItem++;
    }
    /// <summary>
    /// Turns the child named IconFX1 on or off. Callers set it both ways because slots are reused
    /// between popups.
    /// </summary>
    void SetIconFx(Transform parent, bool bShow)
    {
        Transform child = ObvaTec.SPUtil.GetChild(parent, "IconFX1");
        if( child != null )
            child.gameObject.SetActive(bShow);
    }

    void OnClickGetBonus()
    {
        GkCharUser pkMyChar = GkCharManager.Instance.GetMyChar();
        if (pkMyChar == null)
            return;

        // Sends the type and parameter chosen in SetBonusInfo, then hides the dialog without
        // waiting for a reply.
        SPPacket.SOCKET_DAILYBONUS_REQ sockData = new SPPacket.SOCKET_DAILYBONUS_REQ();
        sockData.charunique = pkMyChar.GetCharUnique();
        sockData.bonustype = nBonusType;
        sockData.bonusparam = nBonusParam;

        GameProtocol.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_DAILYBONUS_REQ, sockData);

        SetShow(false);
    }
}
