/*
 * Shows result messages one at a time for 4.2 seconds each, queueing any that arrive while one is
 * still on screen. SetNotifyMessage either buffers the text or displays it and restarts the
 * animation. When time runs out, Update calls CloseNotify, which shows the next buffered message
 * or hides the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PrivaRa;

//-- Define
using eUIDialogID = PrivaRa.eUIDialogID;

public class NotifyResultDlg : PrivaRa.UIBaseDialog
{
    public Image pkBackground;
    public Text pkMessageText;

    Animator pkNotifyAnimator;
    float fShowTextTime = 0.0f;

	List<string> kTextBuffer;

	//-- Function
	private void Start()
    {
        SetDialog(eUIDialogID.UID_NOTIFYRESULT_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        pkNotifyAnimator = gameObject.GetComponent<Animator>();

		kTextBuffer = new List<string>();

		SetShowAni(false);
        CloseNotify();
    }

    protected override void Update()
    {
        base.Update();

        if (fShowTextTime > 0.0f && Time.time > fShowTextTime)
        {
            CloseNotify();
        }
    }

  
    public void SetNotifyMessage(string info)
    {
        if (IsShow() && fShowTextTime > 0.0f && Time.time < fShowTextTime)
		{
			kTextBuffer.Add(info);
			return;
		}

        SetShow(true);
        pkMessageText.text = info;

        if (pkNotifyAnimator != null)
        {
            pkNotifyAnimator.Play("NotifyResult", -1, 0.0f);
        }

        fShowTextTime = Time.time + 4.2f;
    }

    void CloseNotify()
    {
		// Oldest first; the expired timer lets the re-entrant SetNotifyMessage call display the
		// text rather than buffer it again.
		if(kTextBuffer.Count > 0)
		{
			string next = kTextBuffer[0];
			kTextBuffer.RemoveAt(0);
			SetNotifyMessage(next);
			return;
		}

        fShowTextTime = 0.0f;
        SetShow(false);
    }
}
