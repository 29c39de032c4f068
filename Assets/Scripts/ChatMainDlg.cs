/*
 * Keeps a scrolling chat log of at most 50 lines and sends typed messages or operator slash
 * commands. AddChatLine clones a hidden template Text for each line and keeps a parallel list of
 * line data beside the clones. It then resizes the scroll content and echoes a shortened copy to
 * the compact chat dialog. RequestPrevData lets that compact dialog pull the last two lines when
 * it starts. AddChatLine relies on the lists and content reference that Start sets up.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PrivaRa;

public class ChatMainDlg : UIBaseDialog
{
    public ScrollRect pkChatScroll;
    public InputField pkChatInput;
    public Button pkSendButton;
    public Text pkChatLineText;

    RectTransform pkChatContent;
    /// <summary>
    /// Line data kept index-for-index with kChatList, so both lists are trimmed at index 0
    /// together.
    /// </summary>
    List<ChatLineInfo> kListChatLine;
    List<GameObject> kChatList;
    int nMaxLineNum = 50;
    /// <summary>
    /// AddChatLine sizes the content as the line count times this height plus 5, so 50 lines give
    /// 1305.
    /// </summary>
    float fLineHeight = 26f;

	// Use this for initialization
	void Start () 
	{
        SetDialog(eUIDialogID.UID_CHATMAIN_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        pkChatLineText.gameObject.SetActive(false);
        pkChatContent = pkChatScroll.content;

        kListChatLine = new List<ChatLineInfo>();
        kChatList = new List<GameObject>();

        if( pkSendButton != null )
        {
            pkSendButton.onClick.AddListener(SendChatMsg);
        }
        if (pkChatInput != null)
        {
            GkCharUser pkMyChar = GkCharManager.Instance.GetMyChar();
            // Characters with an operator level above zero get twice the input length.
            if (pkMyChar != null && pkMyChar.GetOPLevel() > 0)
            {
                pkChatInput.characterLimit = 140;
            }
            else
            {
                pkChatInput.characterLimit = 70;
            }
        }
        AddCloseButton();

        SetShow(false);
	}

    public void AddChatLine(int chatmode, string chatheader, string chatmsg)
    {
        // When the log is full, the oldest entry is dropped from both lists so they stay aligned
        // and the count never passes 50.
        if( kChatList.Count >= nMaxLineNum )
        {
            kListChatLine.RemoveAt(0);

            GameObject.DestroyImmediate(kChatList[0], false);
            kChatList.RemoveAt(0);
        }

        Text pkNewText = GameObject.Instantiate<Text>(pkChatLineText, pkChatLineText.transform.parent);

        ChatLineInfo pkLineInfo = new ChatLineInfo();
        pkLineInfo.SetLineInfo(chatmode, chatheader, chatmsg);
        kListChatLine.Add(pkLineInfo);

        pkNewText.color = pkLineInfo.GetModeColor();
        pkNewText.text = pkLineInfo.GetLineText(70); // 이렇게 만들어진 문자열은 70자까지 무조건 보여준다.
        pkNewText.gameObject.SetActive(true);

        kChatList.Add(pkNewText.gameObject);

        pkChatContent.sizeDelta = new Vector2(0, (fLineHeight * kChatList.Count) + 5);
        // A value of zero scrolls the view to the bottom, so the new line is visible.
        pkChatScroll.verticalNormalizedPosition = 0;

        ChatSimpleDlg pkSimpleDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_CHATSIMPLE_DLG) as ChatSimpleDlg;
        if (pkSimpleDlg != null)
        {
            pkSimpleDlg.SetChatText(pkLineInfo.GetLineText(37)); // 스테이지 화면에는 37자까지만 노출.
        }

    }

    void SendChatMsg()
    {
        GkCharUser pkMyChar = GkCharManager.Instance.GetMyChar();
        if (pkMyChar == null)
            return;

        string textValue = pkChatInput.text;
        if (textValue.Length <= 0)
            return;

        // Commands need an operator level above 1, which is stricter than the above-0 check that
        // sets the input limit in Start.
        bool bOPMode = (pkMyChar.GetOPLevel() > 1) ? true : false;

        TelviNex.eChatMsgMode chatMode = TelviNex.eChatMsgMode.USERMSG;

        string commandHeader = textValue.Substring(0, 1);
        if (commandHeader == "/")
        {
            if (bOPMode == false)
                return; // GOD OP가 아니면 아무 Command도 입력할 수 없다 (일단)

            // Contains matches anywhere in the text, so sysdlg is tested first and wins if both
            // words appear.
            if (textValue.Contains("sysdlg"))
            {
                SystemInfoDlg pkSystemInfo = GkUIManager.Instance.GetDialog(eUIDialogID.UID_SYSTEMINFO_DLG) as SystemInfoDlg;
                if( pkSystemInfo != null )
                {
                    if (pkSystemInfo.IsShow() == false)
                        pkSystemInfo.SetShow(true);
                    else
                        pkSystemInfo.SetShow(false);
                }
                return;
            }
            if (textValue.Contains("godun"))
            {
                string[] stringParam = textValue.Split(' ');
                // Only the form "/godun N" with a single space is accepted; any other token count
                // returns without moving.
                if (stringParam != null && stringParam.Length == 2)
                {
                    int index = int.Parse(stringParam[1]);

                    GkMapManager.Instance.SetTargetMapIndex(index);
                    StageManager.Instance.MoveStage(GkScene.SceneType.SCENE_DUNGEON);
                }
                return;
            }

            // Any other slash text is sent as a system-mode message instead of a user message.
            chatMode = TelviNex.eChatMsgMode.SYSTEM;
        }
        GkUIManager.Instance.SendChatPacket(chatMode, textValue);

        // Only a sent message clears the input; the command paths above return and leave the text
        // in place.
        pkChatInput.text = string.Empty;
    }

    public void RequestPrevData()
    {
        ChatSimpleDlg pkSimpleDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_CHATSIMPLE_DLG) as ChatSimpleDlg;
        if (pkSimpleDlg == null)
            return;

        // The two lines are pushed oldest first, so the compact dialog, which keeps two lines,
        // ends with the two newest in order.
        if (kListChatLine.Count > 1)
            pkSimpleDlg.SetChatText(kListChatLine[kListChatLine.Count - 2].GetLineText(37));

        if (kListChatLine.Count > 0)
            pkSimpleDlg.SetChatText(kListChatLine[kListChatLine.Count - 1].GetLineText(37));
    }
}
