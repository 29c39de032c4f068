/*
 * Lists PVP entries received as one delimited string, cloning a hidden template row for each
 * non-empty entry and sizing the scroll content to fit. Clones are tracked so the next SetPVPInfo
 * destroys them before building a fresh list. The refresh button asks for confirmation through a
 * message box and is limited to once every three seconds. That window also restarts whenever the
 * list is filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ObvaTec;
using PrivaRa;

//-- Server
using SERVER_PACKET = SPPacket;
using SERVER_PACKET_ID = SPPacket.PID.eSOCKET_PacketID;

//-- Define
using eUIDialogID = PrivaRa.eUIDialogID;

public class PVPInfoDlg : PrivaRa.UIBaseDialog
{
    public Button pkRefreshList;
    public RectTransform pkContentRect;
    public UIPVPListData pkPVPListData;

    public Image pkNoticeBG;
    public Text pkNoticeText;

    /// <summary>
    /// Height per row; five rows give content 575 units tall.
    /// </summary>
    float fIncContentHeight = 115.0f;
    List<GameObject> kClearViewList;

    float fRefreshTimer = 0.0f;

    //-- Function
    private void Start()
    {
        SetDialog(eUIDialogID.UID_PVPINFO_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        pkRefreshList.onClick.AddListener(OnClickRefreshList);
        pkPVPListData.gameObject.SetActive(false);

        pkNoticeBG.gameObject.SetActive(false);
        pkNoticeText.gameObject.SetActive(false);

        kClearViewList = new List<GameObject>();

        AddCloseButton();
        SetShow(false);
    }

    void ClearData()
    {
        if (kClearViewList == null || kClearViewList.Count == 0)
            return;

        for (int i = 0; i < kClearViewList.Count; i++)
        {
            DestroyImmediate(kClearViewList[i], false);
        }

        kClearViewList.Clear();
    }

    public void SetPVPInfo(string listinfo)
    {
        ClearData();

        int nIdx = 0;

        // listinfo must not be null, since its Length is read directly; an empty string leads to
        // the no-entries notice.
        if (listinfo.Length > 0)
        {
            string[] strinfo = listinfo.Split(GAME.CharDefine.ServerInfoSeperator, StringSplitOptions.None);
            if (strinfo.Length > 0)
            {
                for (int i = 0; i < strinfo.Length; i++)
                {
                    if (strinfo[i].Length <= 0)
                        continue;
                    
                    // The template stays inactive and in place; clones are added under the same
                    // parent.
                    UIPVPListData pkPVP = Instantiate<UIPVPListData>(pkPVPListData, pkPVPListData.transform.parent);

                    pkPVP.SetPVPListData(strinfo[i]);
                    pkPVP.gameObject.SetActive(true);
                    
                    nIdx++;
                    
                    kClearViewList.Add(pkPVP.gameObject);                    
                }
            }
        }

        //-- Set ScrollView
        if (nIdx > 0)
        {
            pkContentRect.sizeDelta = new Vector2(0, fIncContentHeight * nIdx);
            pkNoticeBG.gameObject.SetActive(false);
            pkNoticeText.gameObject.SetActive(false);
        }
        else
        {
            // No rows were built, so the empty-list notice is shown in their place.
            pkNoticeBG.gameObject.SetActive(true);
            pkNoticeText.gameObject.SetActive(true);
        }

		fRefreshTimer = Time.time + 3.0f;

		SetShow(true);
    }

    void OnClickRefreshList()
    {
        // Still inside the cooldown: with fRefreshTimer at 10.0, a click at 8.5 gives -1.5 and is
        // ignored.
        if(Time.time - fRefreshTimer < 0.0f)
            return;

        string retext = GkTextManager.Instance.GetTextFromUI("refresh");

        // Only opens a message box carrying the refresh button event; nothing is sent to the
        // server from here.
        GkUIManager.Instance.ShowMessageBoxDlg(retext, string.Empty, PrivaRa.eUIButtonEvent.UIBTNEVENT_REFRESHPVP);

        fRefreshTimer = Time.time + 3.0f;
    }
}
