/*
 * Shows short coloured reward lines that rise and fade out. Each public method drops non-positive
 * amounts, builds the text from a UI text template and passes it to SetNotice. SetNotice clones
 * the hidden pkNoticeLine, pushes older lines up to make room, and schedules the clone to fade and
 * be destroyed after fShowTextTime. Update then drifts every live line upward and prunes destroyed
 * ones from kTextBuffer.
 */
using PrivaRa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class RewardNoticeDlg : UIBaseDialog
{
    public Text pkNoticeLine;

    private List<Text> kTextBuffer;
    private float fLineHeight = 25.0f;
    private float fShowTextTime = 4.0f;

    private void Start()
    {
        SetDialog(eUIDialogID.UID_REWARDNOTICE_DLG);

        pkNoticeLine.gameObject.SetActive(false);
        kTextBuffer = new List<Text>();

        SetShowAni(false);
    }

    protected override void Update()
    {
        base.Update();

        if (kTextBuffer.Count == 0)
        {
            return;
        }

        // Unity's overloaded null check catches lines already removed by the timed Destroy. Only
        // one dead entry is removed per frame and the loop stops there, so the remaining lines
        // skip that frame's drift. The 0.1 rise is per frame, not per second.
        for (int i = 0; i < kTextBuffer.Count; ++i)
        {
            if (kTextBuffer[i] == null || kTextBuffer[i].gameObject == null)
            {
                kTextBuffer.RemoveAt(i);
                break;
            }

            kTextBuffer[i].rectTransform.anchoredPosition += Vector2.up * 0.1f;
        }
    }

    public void SetNoticeItem(int itemunique, int itemnum)
    {
        if (itemnum <= 0)
        {
            return;
        }

        GkItemInfo itemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(itemunique);
        if (itemInfo == null)
        {
            return;
        }

        string rewardInfo = string.Format(GkTextManager.Instance.GetTextFromUI("rewarditem"), GkTextManager.Instance.GetTextFromItem(itemInfo.GetItemName()), itemnum);
        SetNotice(rewardInfo, Color.green);
    }

    public void SetNoticeGold(int gold)
    {
        if (gold <= 0)
        {
            return;
        }

        string rewardInfo = string.Format(GkTextManager.Instance.GetTextFromUI("rewardgold"), gold);
        SetNotice(rewardInfo, Color.yellow);
    }

    public void SetNoticeSoulstone(int soul)
    {
        if (soul <= 0)
        {
            return;
        }

        string rewardInfo = string.Format(GkTextManager.Instance.GetTextFromUI("rewardsoul"), soul);
        SetNotice(rewardInfo, Color.magenta);
    }

    public void SetNoticeCrystal(int crystal)
    {
        if (crystal <= 0)
        {
            return;
        }

        string rewardInfo = string.Format(GkTextManager.Instance.GetTextFromUI("rewardcrystal"), crystal);
        SetNotice(rewardInfo, Color.blue);
    }

    public void SetNoticeKey(int keytype, int keynum)
    {
        // Keys whose name lookup gives an empty string are not announced.
        string keyName = GAME.ItemDefine.KEY_NAME(keytype);
        if (keyName.Length == 0 || keynum <= 0)
        {
            return;
        }

        string rewardInfo = string.Format(GkTextManager.Instance.GetTextFromUI("rewardkey"), keyName, keynum);
        SetNotice(rewardInfo, Color.white);
    }

    public void SetNoticeExp(long exp)
    {
        if (exp <= 0)
        {
            return;
        }

        string rewardInfo = string.Format(GkTextManager.Instance.GetTextFromUI("rewardexp"), exp);
        SetNotice(rewardInfo, Color.white);
    }

    private void SetNotice(string info, Color textcolor)
    {
        Text infoLine = Instantiate(pkNoticeLine, transform);
        if (infoLine == null)
        {
            return;
        }

        int bufferCount = kTextBuffer.Count;
        if (bufferCount > 0)
        {
            Text lastLine = kTextBuffer[bufferCount - 1];
            if (lastLine != null && lastLine.rectTransform != null)
            {
                // If the newest line has not yet risen fLineHeight, all lines shift up by the
                // shortfall so it sits at exactly 25. Example: a last line at y 5 gives moveSpace
                // 20, moving it to 25 and every older line up by 20.
                if (lastLine.rectTransform.anchoredPosition.y < fLineHeight)
                {
                    float moveSpace = fLineHeight - lastLine.rectTransform.anchoredPosition.y;
                    for (int i = 0; i < bufferCount; ++i)
                    {
                        if (kTextBuffer[i].rectTransform == null)
                        {
                            continue;
                        }

                        kTextBuffer[i].rectTransform.anchoredPosition += Vector2.up * moveSpace;
                    }
                }
            }
        }

        infoLine.text = info;
        infoLine.color = textcolor;
        infoLine.gameObject.SetActive(true);

        // Fade and destruction share fShowTextTime, so a line disappears just as it reaches zero
        // alpha, four seconds after it appears.
        infoLine.CrossFadeAlpha(0.0f, fShowTextTime, false);
        Destroy(infoLine.gameObject, fShowTextTime);

        kTextBuffer.Add(infoLine);
        SetLastDepth();
    }
}
