/*
 * Scrolls queued notice strings across the screen from right to left, one at a time.
 * SetMessageText queues each message twice and starts it at once if nothing is scrolling.
 * ShowMessage takes the head of kMessageList, places it at x 1000 and gives it 40 seconds. Update
 * moves it and advances to the next message when it passes -800 or its time runs out, hiding the
 * dialog when the queue is empty.
 */
using PrivaRa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class RealtimeNoticeDlg : UIBaseDialog
{
    public Text pkNoticeText;

    private List<string> kMessageList;
    private Vector2 vTextPos;
    private float fNoticeTimer = 0.0f;
    private float fShowTime = 40.0f;
    private float fScrollSpeed = 60.0f;
    private bool bFadeText = false;

    private void Start()
    {
        SetDialog(eUIDialogID.UID_REALTIMENOTICE_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        kMessageList = new List<string>();
        vTextPos = Vector2.zero;
        bFadeText = false;

        SetShowAni(false);
        SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (Time.time < fNoticeTimer)
        {
            // Uses deltaTime, so the scroll speed is the same at any frame rate. At 60 units per
            // second it goes from 1000 to -800 well within the 40-second show time.
            vTextPos.x = Mathf.MoveTowards(vTextPos.x, -840.0f, Time.deltaTime * fScrollSpeed);
            pkNoticeText.rectTransform.anchoredPosition = vTextPos;

            // Starts a two-second fade-out once the text has moved 1100 units from its start.
            // bFadeText makes this happen only once per message.
            if (!bFadeText && vTextPos.x < -100.0f)
            {
                pkNoticeText.CrossFadeAlpha(0.0f, 2.0f, false);
                bFadeText = true;
            }

            if (vTextPos.x < -800.0f)
            {
                RefreshMessage();
            }
        }
        else
        {
            RefreshMessage();
        }
    }

    private void RefreshMessage()
    {
        if (kMessageList.Count > 0)
        {
            ShowMessage();
        }
        else
        {
            kMessageList.Clear();
            SetShow(false);
        }
    }

    public void SetMessageText(string msg)
    {
        // Added twice, so each message scrolls by two times in a row.
        kMessageList.Add(msg);
        kMessageList.Add(msg);

        // While fNoticeTimer is still ahead, a message is on screen, and the new ones wait for it
        // to finish.
        if (Time.time > fNoticeTimer)
        {
            ShowMessage();
        }

        SetShow(true);
    }

    private void ShowMessage()
    {
        if (kMessageList.Count > 0)
        {
            if (pkNoticeText != null)
            {
                pkNoticeText.text = kMessageList[0];

                vTextPos = Vector2.right * 1000.0f;
                pkNoticeText.rectTransform.anchoredPosition = vTextPos;

                pkNoticeText.CrossFadeAlpha(1.0f, 2.0f, false);
            }

            fNoticeTimer = Time.time + fShowTime;
            bFadeText = false;

            kMessageList.RemoveAt(0);
        }
    }
}
