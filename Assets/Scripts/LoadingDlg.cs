/*
 * Full-screen loading screen with a random background and a help tip that is typed out one
 * character per frame. SetHelpText shows the screen and arms its timers. Update finishes typing
 * first, waits two seconds, and then, once CloseAfterTime has set a positive close timer, fades
 * the screen out and hides it. If 10 seconds pass after SetHelpText without CloseAfterTime, a
 * return-to-village button appears.
 */
using UnityEngine;
using UnityEngine.UI;
using GAME;
using PrivaRa;

public class LoadingDlg : UIBaseDialog
{
    public Text                     pkHelpText;
    public Image                    pkLoadingBG;
    public Button                   pkReturnVillage;
    public Sprite[]                 pkSpriteImage;

    /// <summary>
    /// Keeps the previous tip when the text lookup returns empty, and starts empty.
    /// </summary>
    private string                  szDefaultText = string.Empty;

    private bool                    bShowAniText;
    private int                     nIndexText;

    /// <summary>
    /// fWaitTimer and fCloseTimer count down in seconds, while fReturnTimer is an absolute
    /// Time.time deadline, and 0 means disarmed.
    /// </summary>
    private float                   fWaitTimer;
    private float                   fCloseTimer;
    private float                   fReturnTimer;
    private bool                    bCloseAction;

    private void Start()
    {
        SetDialog(eUIDialogID.UID_LOADING_DLG);

        pkReturnVillage.onClick.AddListener(OnClickReturnToVillage);
        pkReturnVillage.gameObject.SetActive(false);

        fReturnTimer = 0f;

        SetShowAni(false);
    }

    protected override void Update()
    {
        // While typing, the function returns early, so the wait, close and return-button logic all
        // pause until the tip is complete.
        if (bShowAniText)
        {
            ShowAniText();
            return;
        }

        fWaitTimer -= Time.deltaTime;
        if (fWaitTimer > 0)
        {
            return;
        }

        if (fCloseTimer > 0)
        {
            // The flag makes the fades and the loading-indicator hide run only once per close,
            // even though this branch runs every frame until the timer ends.
            if (bCloseAction)
            {
                pkLoadingBG.CrossFadeAlpha(0, 2.0f, false);
                pkHelpText.CrossFadeAlpha(0, 1.0f, false);
                bCloseAction = false;
                TSingleton<GkUIManager>.Instance.ShowLoadingData(false);
            }
            fCloseTimer -= Time.deltaTime;
            if (fCloseTimer <= 0)
            {
                SetShow(false);
            }
        }

        // This check is reached only after typing and the wait are done, and it fires once because
        // the deadline is then reset to 0.
        if (fReturnTimer > 0 && fReturnTimer < Time.time)
        {
            pkReturnVillage.gameObject.SetActive(true);
            fReturnTimer = 0;
        }
    }

    public void SetHelpText()
    {
        // The integer Random.Range excludes its maximum, so the tip index is 1 to 12 and the image
        // index is 1 to the array length, then reduced by one for the array.
        int index = Random.Range(1, 13);  // 도움글 개수
        int imgndx = Random.Range(1, pkSpriteImage.Length + 1);

        string sztext = TSingleton<GkTextManager>.Instance.GetTextFromUI("loadhelp" + index.ToString());
        if (sztext.Length > 0)
        {
            szDefaultText = sztext + " ";
        }
        pkLoadingBG.sprite = pkSpriteImage[imgndx-1];

        SetShow(true);
        TSingleton<GkUIManager>.Instance.ShowLoadingData(true);

        pkHelpText.text = string.Empty;
        bShowAniText = true;
        nIndexText = 0;
        fWaitTimer = 2;
        fCloseTimer = 0;
        bCloseAction = true;
        fReturnTimer = Time.time + 10;
    }

    private void ShowAniText()
    {
        if (pkHelpText == null)
            return;
        if (nIndexText >= szDefaultText.Length)
        {
            bShowAniText = false;
            return;
        }
        // The longest prefix shown has Length − 1 characters, so the space appended in SetHelpText
        // is the only character never displayed.
        pkHelpText.text = szDefaultText.Substring(0, nIndexText);
        nIndexText++;
    }

    /// <summary>
    /// Cancels the return-button deadline; closing itself waits until typing and the wait have
    /// finished.
    /// </summary>
    public void CloseAfterTime(float timer)
    {
        fCloseTimer = timer;
        fReturnTimer = 0;
    }

    private void OnClickReturnToVillage()
    {
        string szMsgPopupText = TSingleton<GkTextManager>.Instance.GetTextFromUI("govillage");
        // The button does not leave at once; it opens a confirmation message box carrying the
        // go-to-village event.
        TSingleton<PrivaRa.GkUIManager>.Instance.ShowMessageBoxDlg(szMsgPopupText, eUIButtonEvent.UIBTNEVENT_GOTOVILLAGE);
    }
}
