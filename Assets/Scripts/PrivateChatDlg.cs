/*
 * Runs a chat window that appends one text line per message, join, leave or extra line, cloning a
 * hidden template line. It keeps at most 50 lines, dropping the oldest, and scrolls to the newest
 * after each addition. Typing is capped at 70 characters. Sending posts the input as a chat
 * request and clears the field, and closing the window sends a leave request before the base close
 * runs.
 */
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

public class PrivateChatDlg : PrivaRa.UIBaseDialog
{
    public Text pkChatOn;
    public ScrollRect pkChatScroll;
    public InputField pkChatInput;
    public Button pkSendButton;

    public Text pkChatLineText;

    RectTransform pkChatContent;
    List<GameObject> kChatList;

    int nMaxLineNum = 50;
    float fLineHeight = 28.0f;

    //-- Function
    private void Start()
    {
        SetDialog(eUIDialogID.UID_PRIVATECHAT_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        //-- 샘플
        pkChatLineText.gameObject.SetActive(false);
        pkChatContent = pkChatScroll.content;
        kChatList = new List<GameObject>();

        if (pkSendButton != null)
        {
            pkSendButton.onClick.AddListener(SendChatMsg);
        }

        if (pkChatInput != null)
        {
            pkChatInput.characterLimit = 70;
        }

        AddCloseButton();
        SetShow(false);
    }

    public void AddChatLine(string chatname, string chatmsg, bool bJoin, bool bLeave, bool bAddLine)
    {
        // Lines are dropped while no local character exists, because the own-name check needs it.
        GkCharUser pkChar = GkCharManager.Instance.GetMyChar();
        if (pkChar == null)
            return;

        //-- 어느정도 이상 오면 지우기
        if(kChatList.Count >= nMaxLineNum)
        {
            // Removes a single oldest line before adding, so the count stays at 50 once reached.
            DestroyImmediate(kChatList[0], false);
            kChatList.RemoveAt(0);
        }

        Text pkNewText = Instantiate(pkChatLineText, pkChatLineText.transform.parent);

        //--  내 캐릭터일 경우.. 색상을 달리...
        if (pkChar.GetCharName() == chatname)
        {
            pkNewText.color = ObvaTec.SPUtil.GetColorFromName("halfyellow");
        }
        else
        {
            pkNewText.color = Color.white;
        }

        string strchat = string.Empty;
        // Flags are checked in the order join, leave, extra line, so when several are true the
        // first wins; with none set the line reads "[name] : message".
        if (bJoin)
        {
            strchat = string.Format(GkTextManager.Instance.GetTextFromUI("chatin"), chatname);

            // Only another user's join updates the header; a leave clears it whoever leaves.
            if (pkChar.GetCharName() != chatname)
            {
                pkChatOn.text = string.Format(" Chat On :  <color=#D2DAFF>{0}</color>", chatname);
            }
        }
        else if (bLeave)
        {
            strchat = string.Format(GkTextManager.Instance.GetTextFromUI("chatout"), chatname);

            pkChatOn.text = string.Empty;
        }
        else if (bAddLine)
        {
            strchat = string.Format(" --  {0}", chatmsg);
        }
        else
        {
            strchat = string.Format("[{0}] : {1}", chatname, chatmsg);
        }

        pkNewText.text = strchat;
        pkNewText.gameObject.SetActive(true);

        kChatList.Add(pkNewText.gameObject);

        // 28 units per line plus a 5-unit margin: 50 lines give 1405.
        pkChatContent.sizeDelta = new Vector2(0, fLineHeight * kChatList.Count + 5.0f);
        // 0 is the bottom of the scroll range, which brings the newest line into view.
        pkChatScroll.verticalNormalizedPosition = 0.0f;
    }

    void SendChatMsg()
    {
        string msg = pkChatInput.text;
        // Empty input sends nothing and leaves the field as it is.
        if (msg.Length <= 0)
            return;

        //-- Send Server Packet
        SERVER_PACKET.SOCKET_CHATMSG_REQ packat = new SERVER_PACKET.SOCKET_CHATMSG_REQ();
        packat.chatmsg = msg;

        GameProtocol.Instance.SendMessage(SERVER_PACKET_ID.SOCKET_CHATMSG_REQ, packat);

        pkChatInput.text = string.Empty;
    }

    protected override void onClickCloseDialog()
    {
        //-- Send Server Packet
        SERVER_PACKET.SOCKET_CHATLEAVE_REQ packat = new SERVER_PACKET.SOCKET_CHATLEAVE_REQ();

        GameProtocol.Instance.SendMessage(SERVER_PACKET_ID.SOCKET_CHATLEAVE_REQ, packat);
        
        base.onClickCloseDialog();
    }
}
