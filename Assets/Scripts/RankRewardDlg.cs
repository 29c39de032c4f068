/*
 * Shows a reward panel that unfolds horizontally and then counts its experience and gold labels up
 * to the amounts given to SetRewardData. Update runs a small state machine in nActionMode: 0 is
 * idle, 1 widens the panel, 2 counts, and it falls back to 0 when both counts finish. On
 * finishing, it reveals the optional item icon, re-enables the close button and posts a notice
 * plus a chat message, using the versus or stage-ranking text keys chosen by bStageRanking.
 */
using DG.Tweening;
using PrivaRa;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RankRewardDlg : UIBaseDialog
{
    public Text pkRewardExp;
    public Text pkRewardGold;
    public Image pkRewardItem;
    public Text pkRewardNum;
    public Button pkCloseButton;

    private bool bStageRanking = false;
    private long nExpReward = 0;
    private long nExpCalc = 0;
    private int nGoldReward = 0;
    private int nGoldCalc = 0;

    private int nActionMode = 0;
    private bool bReadyItem = false;

    private void Start()
    {
        SetDialog(eUIDialogID.UID_RANKREWARD_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        pkCloseButton.onClick.AddListener(onClickCloseDialog);
        pkRewardItem.gameObject.SetActive(false);

        bStageRanking = false;
        nExpReward = 0;
        nExpCalc = 0;
        nGoldReward = 0;
        nGoldCalc = 0;

        nActionMode = 0;
        bReadyItem = false;

        SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        if (nActionMode == 0)
        {
            return;
        }

        // SetRewardData sets the x scale to 0. Lerp then eases it toward 1.01 with factor
        // deltaTime*10, which is about 0.17 at 60 fps. It passes 0.95 after roughly sixteen frames
        // and is then snapped to exactly 1.
        if (nActionMode == 1)
        {
            float scale = transform.localScale.x;
            scale = Mathf.Lerp(scale, 1.01f, Time.deltaTime * 10.0f);

            if (scale > 0.95f)
            {
                scale = 1.0f;
                nActionMode = 2;
            }

            transform.localScale = Vector3.right * scale + Vector3.up;
        }

        // This is not an else-if, so the frame that leaves phase 1 also runs the first counting
        // step. Experience is counted fully before gold begins.
        if (nActionMode == 2)
        {
            if (nExpCalc < nExpReward)
            {
                long expr = nExpReward - nExpCalc;

                // The step shrinks with the remainder and never exceeds it, so the count lands
                // exactly on the target, one step per frame. Example: a remainder of 12 adds 5,
                // then 7 single steps, reaching 12 in 8 frames. A reward of zero or less is
                // skipped and its label stays "0".
                if (expr > 5000)
                {
                    nExpCalc += 5000;
                }
                else if (expr > 1000)
                {
                    nExpCalc += 500;
                }
                else if (expr > 100)
                {
                    nExpCalc += 50;
                }
                else if (expr > 10)
                {
                    nExpCalc += 5;
                }
                else
                {
                    nExpCalc += 1;
                }

                pkRewardExp.text = nExpCalc.ToString("n0");
            }
            else if (nGoldCalc < nGoldReward)
            {
                int gold = nGoldReward - nGoldCalc;

                if (gold > 5000)
                {
                    nGoldCalc += 5000;
                }
                else if (gold > 1000)
                {
                    nGoldCalc += 500;
                }
                else if (gold > 100)
                {
                    nGoldCalc += 50;
                }
                else if (gold > 10)
                {
                    nGoldCalc += 5;
                }
                else
                {
                    nGoldCalc += 1;
                }

                pkRewardGold.text = nGoldCalc.ToString("n0");
            }
            else
            {
                // This branch is reached once per SetRewardData, because nActionMode drops to 0
                // below, so the messages fire a single time.
                if (bReadyItem)
                {
                    pkRewardItem.gameObject.SetActive(true);
                }

                pkCloseButton.interactable = true;
                nActionMode = 0;

                GkCharUser myc = GkCharManager.Instance.GetMyChar();
                if (myc != null)
                {
                    // Each case shows a local notice and sends a user chat message naming this
                    // character, with experience formatted as its absolute value.
                    if (!bStageRanking)
                    {
                        string rTextVSR1 = string.Format(GkTextManager.Instance.GetTextFromUI("vsresult1"), Math.Abs(nExpReward), nGoldReward);
                        GkUIManager.Instance.SetGeneralNotice(rTextVSR1);

                        string rTextVSR2 = string.Format(GkTextManager.Instance.GetTextFromUI("vsresult2"), myc.GetCharName(), Math.Abs(nExpReward), Math.Abs(nGoldReward));
                        GkUIManager.Instance.SendChatPacket(TelviNex.eChatMsgMode.USERMSG, rTextVSR2);
                    }
                    else
                    {
                        string rTextSTR1 = string.Format(GkTextManager.Instance.GetTextFromUI("srankresult1"), Math.Abs(nExpReward), nGoldReward);
                        GkUIManager.Instance.SetGeneralNotice(rTextSTR1);

                        string rTextSTR2 = string.Format(GkTextManager.Instance.GetTextFromUI("srankresult2"), myc.GetCharName(), Math.Abs(nExpReward), Math.Abs(nGoldReward));
                        GkUIManager.Instance.SendChatPacket(TelviNex.eChatMsgMode.USERMSG, rTextSTR2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restarts the sequence: the counters go to 0, the panel collapses to zero width, and the
    /// close button stays disabled until counting ends. The item icon is prepared only when both
    /// itemunique and itemnum are positive, and it is revealed at the end.
    /// </summary>
    public void SetRewardData(long exp, int gold, bool stagerank, int itemunique, int itemnum)
    {
        bStageRanking = stagerank;

        nExpReward = exp;
        nExpCalc = 0;
        nGoldReward = gold;
        nGoldCalc = 0;

        nActionMode = 1;

        pkRewardExp.text = "0";
        pkRewardGold.text = "0";

        if (itemunique > 0 && itemnum > 0)
        {
            pkRewardItem.sprite = GkUIManager.Instance.GetSpriteItemIcon(itemunique);
            pkRewardNum.text = string.Format("x {0}", itemnum);

            bReadyItem = true;
        }
        else
        {
            bReadyItem = false;
        }

        transform.localScale = Vector3.up;
        pkCloseButton.interactable = false;
        pkRewardItem.gameObject.SetActive(false);

        SetShow(true);

        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_REWARD");
    }
}
