/*
 * Shows a one-line info label, kept on top, that reports network latency and refreshes it every
 * five seconds. SetText only stores the text and raises a flag, and Update writes it to the label
 * on its next frame. Text set by other callers stays until the next ping update replaces it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ObvaTec;
using PrivaRa;
using SPPacket;
using GAME;

public class SystemInfoDlg : UIBaseDialog
{
    public Text pkInfoText;
    
    string szInfoText = string.Empty;
    bool bChangedText;
    /// <summary>
    /// Time the next ping check is due; it starts at 0, so the first frame checks at once.
    /// </summary>
    float fPingCheckTimer;

    void Start()
    {
        this.SetDialog(eUIDialogID.UID_SYSTEMINFO_DLG);
        SetChangeOrder(false);      // 최상위 고정.

        TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

        this.SetShowAni(false);
        this.SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        if (bChangedText == true && pkInfoText != null)
        { 
            pkInfoText.text = szInfoText;
            bChangedText = false;
        }

        // ping time
        if (Time.time - fPingCheckTimer > 0.0f)
        {
            float ping = TSingleton<GameProtocol>.Instance.GetPingTime();
            // Ping time is in seconds and shown as truncated milliseconds, so 0.0456 becomes 45ms.
            string voice = string.Format("Net: {0}ms", (int)(ping * 1000f));
            SetText(voice);

            fPingCheckTimer = Time.time + 5f;
        }
    }

    public void SetText(string info)
    {
        szInfoText = info;
        bChangedText = true;
    }
}
