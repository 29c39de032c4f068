/*
 * Lists the player's friends as rows cloned from a hidden template, sorted by total experience,
 * and tracks which friend is chosen for battle. SetFriendInfo destroys the previous rows, builds
 * new ones and sizes the scroll content. SetChangeUseFriend reads the current choice back from the
 * rows, and the save button writes that choice to GkCharManager before hiding the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrivaRa;
using ObvaTec;

using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

using GAME;

public class FriendInfoDlg : UIBaseDialog
{
    public RectTransform pkContentRect;
    public UIFriendData pkFriendData;
    public Text pkEmptyFriend;


    public Text pkFriendCount;

    public Button pkSaveClose;

    /// <summary>
    /// Rows created by SetFriendInfo, kept so that ClearData can destroy them before a rebuild.
    /// </summary>
    private List<UIFriendData> kClearViewList;
    private long nUseFriendID;

    /// <summary>
    /// Height per row: five rows make the content 595 units tall.
    /// </summary>
    private float fIncContentHeight = 119.0f;

    // Use this for initialization
    void Start()
    {
        SetDialog(eUIDialogID.UID_FRIENDINFO_DLG);

        TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);


        pkSaveClose.onClick.AddListener(OnClickSaveClose);
        pkEmptyFriend.gameObject.SetActive(false);
        kClearViewList = new List<UIFriendData>();

        AddCloseButton();
        SetShow(false);
    }

    void ClearData()
    {
        if ( kClearViewList == null || kClearViewList.Count == 0 )
        {
            return;
        }

        for ( int i = 0; i < kClearViewList.Count; i++ )
        {
            // DestroyImmediate removes the rows at once, before new ones are cloned in the same
            // call.
            DestroyImmediate(kClearViewList[i].gameObject, false);
        }

        kClearViewList.Clear();
    }

    public void SetFriendInfo()
    {
        nUseFriendID = TSingleton<GkCharManager>.Instance.GetUseFriendID();
        ClearData();

        

        int count = 0;
        List<GkCharFriendInfo> friendlist = TSingleton<GkCharManager>.Instance.GetFriendList();
        if ( friendlist != null )
        {
            // Sorts in descending order of total experience, so friends with 300, 900 and 500 come
            // out as 900, 500, 300.
            friendlist.Sort((a, b) => CompareContribution(a, b));

            // The template stays hidden, and its clones are placed under the same parent.
            pkFriendData.gameObject.SetActive(false);
            for ( int i = 0; i < friendlist.Count; i++ )
            {
                if ( friendlist[i] == null )
                {
                    continue;
                }

                UIFriendData info = Instantiate(pkFriendData, pkFriendData.transform.parent);
                info.SetFriendData(friendlist[i], nUseFriendID);
                info.gameObject.SetActive(true);

                count++;
                kClearViewList.Add(info);
            }
        }


        if ( count > 0 )
        {
            pkContentRect.sizeDelta = new Vector2(0.0f, fIncContentHeight * count);
            pkEmptyFriend.gameObject.SetActive(false);
        }
        else
        {
            pkEmptyFriend.gameObject.SetActive(true);
        }

        string strformat = TSingleton<GkTextManager>.Instance.GetTextFromUI("friendcount");
        // Shows the count against a limit of 50.
        pkFriendCount.text = string.Format(strformat, count, 50);

        SetShow(true);
    }

    int CompareContribution(GkCharFriendInfo a, GkCharFriendInfo b)
    {
        return b.m_nTotalExp.CompareTo(a.m_nTotalExp);
    }

    public void SetChangeUseFriend()
    {
        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if ( pkMyChar == null )
        {
            return;
        }
        // Choosing a battle friend needs level 21 or more; below that, the stored choice stays as
        // it was.
        if ( pkMyChar.GetCharLevel() < 21 )
        {
            return;
        }

        long friendid = 0;
        long useid = 0;
        // The first row that reports a positive ID wins, and later rows are not asked. If no row
        // does, the choice becomes 0.
        for ( int i = 0; i < kClearViewList.Count; i++ )
        {
            friendid = kClearViewList[i].RefreshBattleUse();
            if ( friendid > 0 )
            {
                useid = friendid;
                break;
            }
        }

        nUseFriendID = useid;
    }

    void OnClickSaveClose()
    {
        // The choice reaches GkCharManager only through this button.
        TSingleton<GkCharManager>.Instance.SetUseFriendID(nUseFriendID);

        SetShow(false);
    }
}
