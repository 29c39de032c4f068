/*
 * Shows the two most recent chat lines on the stage screen and opens the full chat dialog on
 * click. Lines arrive through SetChatText from the main chat dialog, and Start pulls the last two
 * from it in case lines were added before this dialog existed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PrivaRa;

public class ChatSimpleDlg : UIBaseDialog 
{
    public Text pkChatLineText;

    List<GameObject> kChatList;
    int nMaxCount = 2;

    // Use this for initialization
    void Start()
    {
        SetDialog(eUIDialogID.UID_CHATSIMPLE_DLG);
		SetChangeOrder(false);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        pkChatLineText.gameObject.SetActive(false);

        // The list must exist before the call below, because RequestPrevData calls back into
        // SetChatText.
        kChatList = new List<GameObject>();

        ChatMainDlg pkMainDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_CHATMAIN_DLG) as ChatMainDlg;
        if (pkMainDlg != null)
        {
            pkMainDlg.RequestPrevData();
        }
        GkUIManager.Instance.SetTutorial("TUTO_Chat");

        SetShowAni(false);
        SetShow(true);
    }

    public void SetChatText(string linetext)
    {
        // At most two clones are kept: the oldest is destroyed before a new one is added, so a
        // third line pushes out the first.
        if (kChatList.Count >= nMaxCount)
        {
            GameObject.DestroyImmediate(kChatList[0], false);
            kChatList.RemoveAt(0);
        }

        Text pkNewText = GameObject.Instantiate<Text>(pkChatLineText, pkChatLineText.transform.parent);

        pkNewText.text = linetext;
        pkNewText.gameObject.SetActive(true);

        kChatList.Add(pkNewText.gameObject);
    }

    public void OnClickShowChatMain()
    {
        ChatMainDlg pkMainDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_CHATMAIN_DLG) as ChatMainDlg;
        if (pkMainDlg != null)
        {
            pkMainDlg.SetShow(true);
        }
    }
}
