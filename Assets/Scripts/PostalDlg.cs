/*
 * Shows the player's mailbox as a list of cloned rows, newest post first, with a detail pane for
 * one post and its attachments. SetPostInfo rebuilds the list from the character manager's posts.
 * ViewPostMail fills the detail pane, moves the focus highlight onto the chosen row and, for a
 * post whose m_nReadMsg is 0, sends a read notice. The refresh and claim buttons send server
 * requests; the claim button is disabled after sending and only a later ViewPostMail enables it
 * again. nCurrentViewPostID links the detail pane to the claim request, so ViewPostMail must run
 * before a claim.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PrivaRa;

//-- Server
using SERVER_PACKET = SPPacket;
using SERVER_PACKET_ID = SPPacket.PID.eSOCKET_PacketID;

//-- Define
using eUIDialogID = PrivaRa.eUIDialogID;

public class PostalDlg : PrivaRa.UIBaseDialog
{
    public Button pkPostRefresh;
    public RectTransform pkContentRect;

    public UIPostData pkPostData;

    public GameObject pkSelectArea;

    public GameObject pkPostArea;
    public Text pkPostTitle;
    public Text pkPostMsg;
    public GameObject pkRewardArea;
    /// <summary>
    /// ViewPostMail indexes these slot arrays from 0 to 3, so each needs at least four entries.
    /// </summary>
    public Image[] pkItemBG;
    public Image[] pkItemIcon;
    public Text[] pkItemNum;
    public Button pkGetItem;

    public Image pkFocusPost;

    float fIncContentHeight = 105.0f;
    List<UIPostData> kClearViewList;

    /// <summary>
    /// Post shown in the detail pane; OnClickGetItem sends this id, and it is 0 until a post is
    /// viewed.
    /// </summary>
    long nCurrentViewPostID = 0;

    //-- Function
    private void Start()
    {
        SetDialog(eUIDialogID.UID_POSTAL_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        pkPostArea.gameObject.SetActive(false);
        pkRewardArea.gameObject.SetActive(false);
        pkFocusPost.gameObject.SetActive(false);

        pkPostRefresh.onClick.AddListener(OnClickPostRefresh);
        pkGetItem.onClick.AddListener(OnClickGetItem);

        kClearViewList = new List<UIPostData>();

        AddCloseButton();
        SetShow(false);
    }

    void ClearData()
    {
        if (kClearViewList == null || kClearViewList.Count == 0)
            return;

        // The focus highlight may be parented to a row; moving it back first keeps it from being
        // destroyed along with the rows.
        pkFocusPost.transform.SetParent(transform, false);
        pkFocusPost.gameObject.SetActive(false);

        for (int i = 0; i < kClearViewList.Count; i++)
        {
            DestroyImmediate(kClearViewList[i].gameObject, false);
        }

        kClearViewList.Clear();
    }

    public void SetPostInfo()
    {
        ClearData();

        int nIdx = 0;

        List<GkCharPostInfo> pkPostInfo = GkCharManager.Instance.GetPostList();
        if (pkPostInfo != null)
        {
            // Sorts that list object in place with CompareNewPostID, so larger ids come first.
            pkPostInfo.Sort(CompareNewPostID);
            
            pkPostData.gameObject.SetActive(false);
            for (int i = 0; i < pkPostInfo.Count; i++)
            {
                if (pkPostInfo[i] == null)
                    continue;

                UIPostData pkPost = Instantiate<UIPostData>(pkPostData, pkPostData.transform.parent);

                pkPost.SetPostData(pkPostInfo[i]);
                pkPost.gameObject.SetActive(true);

                nIdx++;

                kClearViewList.Add(pkPost);
            }
        }

        // With no posts the content keeps its previous height; three posts give 315.
        if (nIdx > 0)
        {
            pkContentRect.sizeDelta = new Vector2(0, fIncContentHeight * nIdx);
        }

        pkSelectArea.gameObject.SetActive(true);
        pkPostArea.gameObject.SetActive(false);

        SetShow(true);
    }

    int CompareNewPostID(GkCharPostInfo a, GkCharPostInfo b)
    {
        // Arguments are reversed to sort descending: ids 5 and 9 give 9 before 5.
        return b.m_nPostID.CompareTo(a.m_nPostID);
    }

    void OnClickPostRefresh()
    {
        SERVER_PACKET.SOCKET_POSTAL_CHECK_REQ packet = new SERVER_PACKET.SOCKET_POSTAL_CHECK_REQ();
        // Sends the last post id known locally.
        packet.postid = GkCharManager.Instance.GetLastPostID();

        GameProtocol.Instance.SendPacket(SERVER_PACKET_ID.SOCKET_POSTAL_CHECK_REQ, packet);     
    }

    void OnClickGetItem()
    {
        //-- Send Server Packet
        SERVER_PACKET.SOCKET_POSTAL_ITEM_REQ packet = new SERVER_PACKET.SOCKET_POSTAL_ITEM_REQ();
        packet.postid = nCurrentViewPostID;

        GameProtocol.Instance.SendPacket(SERVER_PACKET_ID.SOCKET_POSTAL_ITEM_REQ, packet);

        pkGetItem.interactable = false;
    }

    public void ViewPostMail(long postid, UIPostData postdata)
    {
        GkCharPostInfo postinfo = GkCharManager.Instance.GetPostInfo(postid);
        if(postinfo == null)
            return;

        pkPostTitle.text = postinfo.m_szTitle;
        pkPostMsg.text = postinfo.m_szMessage;

        int nPostItemNum = 0;
        // Handles up to three attachments, skipping a slot whose item id or count is 0 and packing
        // the rest: items in slots 0 and 2 fill display slots 0 and 1.
        for (int i = 0; i < 3; i++)
        {
            if(postinfo.m_nItemUnique[i] == 0 || postinfo.m_nItemNum[i] == 0)
                continue;

            //-- 데이터 
            pkItemIcon[nPostItemNum].sprite = GkUIManager.Instance.GetSpriteItemIcon(postinfo.m_nItemUnique[i]);
            pkItemNum[nPostItemNum].text = string.Format("x {0}", postinfo.m_nItemNum[i]);

            //-- 보이게
            pkItemBG[nPostItemNum].gameObject.SetActive(true);
            pkItemIcon[nPostItemNum].gameObject.SetActive(true);
            pkItemNum[nPostItemNum].gameObject.SetActive(true);

            nPostItemNum++;
        }

        // Crystals take the next free slot, which is the fourth when all three items are present.
        if (postinfo.m_nCrystal > 0)
        {
            pkItemIcon[nPostItemNum].sprite = GkUIManager.Instance.GetSpriteIcon("Crystal");
            pkItemNum[nPostItemNum].text = string.Format("x {0}", postinfo.m_nCrystal);

            pkItemBG[nPostItemNum].gameObject.SetActive(true);
            pkItemIcon[nPostItemNum].gameObject.SetActive(true);
            pkItemNum[nPostItemNum].gameObject.SetActive(true);

            nPostItemNum++;
        }

        // Hides slots left over from a previously viewed post.
        for (int i = nPostItemNum; i < 4; i++)
        {
            pkItemBG[i].gameObject.SetActive(false);
            pkItemIcon[i].gameObject.SetActive(false);
            pkItemNum[i].gameObject.SetActive(false);
        }

        if (nPostItemNum > 0)
        {
            pkRewardArea.SetActive(true);

            pkGetItem.gameObject.SetActive(true);
            // An m_nReadMsg below 2 leaves the claim button usable; 2 or more shows it disabled.
            if (postinfo.m_nReadMsg < 2)
            {
                pkGetItem.interactable = true;
            }
            else
            {
                pkGetItem.interactable = false;
            }
        }
        else
        {
            pkRewardArea.SetActive(false);
            pkGetItem.gameObject.SetActive(false);
        }
        
        nCurrentViewPostID = postinfo.m_nPostID;

        //-- 메일을 읽었다고 서버에 Notify 
        if (postinfo.m_nReadMsg == 0)
        {
            // Only a post whose m_nReadMsg is 0 triggers this read notice.
            SERVER_PACKET.SOCKET_POSTAL_READ_REQ packet = new SERVER_PACKET.SOCKET_POSTAL_READ_REQ();
            packet.postid = nCurrentViewPostID;
            GameProtocol.Instance.SendPacket(SERVER_PACKET_ID.SOCKET_POSTAL_READ_REQ, packet);
        }

        //-- Check Focus..
        if (postdata != null && postdata.transform != null)
        {
            // Passing false keeps the highlight's local layout values, and the zero anchored
            // position then places it at the row's anchor.
            pkFocusPost.transform.SetParent(postdata.transform, false);
            pkFocusPost.rectTransform.anchoredPosition = Vector2.zero;

            pkFocusPost.gameObject.SetActive(true);
        }

        pkSelectArea.gameObject.SetActive(false);
        pkPostArea.gameObject.SetActive(true);       
	}
}
