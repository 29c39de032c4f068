/*
 * Shows one mail entry with its icon, title and message excerpt, dimming the icon for mail already
 * read. The post id kept from SetPostData is what a click passes, with this row, to the postal
 * dialog's viewer; a click sound plays afterwards.
 */
using SPSound;
using ObvaTec;
using PrivaRa;

using UnityEngine;
using UnityEngine.UI;

public class UIPostData : MonoBehaviour
{
    public Image pkPostIcon;        // 포스트 아이콘
    public Text pkPostTitle;        // 포스트 제목
    public Text pkPostMsg;          // 포스트 내용
    public Button pkPostView;       // 아이템 포스트 버튼

    long nPostID;                   // 포스트 번호

    // Start
    void Start()
    {
        if (pkPostView != null)
        {
            pkPostView.onClick.AddListener(OnClickPostData);
        }
    }

    public void SetPostData(GkCharPostInfo postinfo)
    {
        nPostID = postinfo.m_nPostID;

        // Read mail gets a gray tint and half alpha; unread mail is reset to white and full alpha,
        // since rows can be refilled.
        if (postinfo.m_nReadMsg > 0)
        {
            pkPostIcon.color = Color.gray;
            pkPostIcon.canvasRenderer.SetAlpha(0.5f);
        }
        else
        {
            pkPostIcon.color = Color.white;
            pkPostIcon.canvasRenderer.SetAlpha(1f);
        }

        string title = postinfo.m_szTitle;
        string msg = postinfo.m_szMessage;
        // Titles over 40 characters keep the first 40 plus ".."; a 45-character title shows 40
        // characters followed by "..". Messages use the same rule at 50.
        pkPostTitle.text = (title.Length > 40) ? title.Substring(0, 40) + ".." : title;
        pkPostMsg.text = (msg.Length > 50) ? msg.Substring(0, 50) + ".." : msg;
    }


    #region Button Method
    public void OnClickPostData()
    {
        // An id of 0 means no post has been set, so the click is ignored without a sound.
        if (nPostID == 0L)
            return;

        PostalDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_POSTAL_DLG) as PostalDlg;
        if (pkDlg != null)
        {
            // The row passes itself so the dialog can refer back to it; the click sound plays even
            // if the dialog is not found.
            pkDlg.ViewPostMail(nPostID, this);
        }

        // Play Sound!
        TSingleton<GkSoundManager>.Instance.MakeSound(eAudioType.UI, "UI_BTNCLICK");
    }
    #endregion
}
