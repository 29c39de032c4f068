/*
 * Drives the screen shown before a PVP match in the two modes set by SetPVPStartInfo. In mode 1
 * the player waits alone: once any loading page closes, a two-second delay runs and a single PVP
 * start request is sent for the current room. In mode 2 both sides are known. Names and flags are
 * placed by the player's side, a join notice appears, and Update runs a spoken 3-2-1 countdown
 * that ends by starting the battle, enabling movement and hiding the dialog. Mode 1 also resets
 * the counter that mode 2 counts down from.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ObvaTec;
using PrivaRa;

//-- Server
using SERVER_PACKET = SPPacket;
using SERVER_PACKET_ID = SPPacket.PID.eSOCKET_PacketID;

//-- Define
using eUIDialogID = PrivaRa.eUIDialogID;

public class PVPStartDlg : PrivaRa.UIBaseDialog
{
    public Image pkAllyFlag;
    public Image pkEnemyFlag;

    public Text pkAllyName;
    public Text pkEnemyName;

    public Text pkNoticeEnter;
    public Text pkStartCount;

    /// <summary>
    /// 1 waits to send the start request and 2 runs the countdown; other values leave Update idle.
    /// </summary>
    int nActMode = 0;

    float fWaitingTime = 3.0f;
    int nTimeLeft = 3;

    float fReadyTime = 2.0f;

    //-- Function
    private void Start()
    {
        SetDialog(eUIDialogID.UID_PVPSTART_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        if (nActMode == 1)
        {
            if (GkUIManager.Instance.IsShowLoadingPage())
                return;

            // The request is sent on the frame fReadyTime first drops below zero; after that it
            // stays negative, so this block is skipped and the request goes out once.
            if(fReadyTime >= 0.0f)
            {
                fReadyTime -= Time.deltaTime;

                if (fReadyTime < 0.0f)
                {
                    //PVP Start Request
                    SERVER_PACKET.SOCKET_PVP_START_REQ packet = new SERVER_PACKET.SOCKET_PVP_START_REQ();
                    packet.roomid = GkBattleManager.Instance.GetPVPRoomID();
                    packet.mode = 2;

                    GameProtocol.Instance.SendPacket(SERVER_PACKET_ID.SOCKET_PVP_START_REQ, packet);
                }
            }
        }
        else if (nActMode == 2)
        {
            fWaitingTime -= Time.deltaTime;
            // Starts the battle once under 0.1 seconds remain; from 3.95 that is about 3.85
            // seconds after mode 2 begins.
            if (fWaitingTime < 0.1f)
            {
                BattleVSStatusDlg pkBattleVSDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
                if(pkBattleVSDlg != null)
                {
                    pkBattleVSDlg.SetArmyInfo();
                    pkBattleVSDlg.SetBattleVSStart();
                }

                //-- Battle Start
                GkBattleManager.Instance.SetBattleStatus(true);

                MoveControlDlg pkMoveControlDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_MOVECONTROL_DLG) as MoveControlDlg;
                if (pkMoveControlDlg != null)
                {
                    pkMoveControlDlg.SetAvailableMove();
                }

                GkSoundManager.Instance.MakeSound(SPSound.eAudioType.VOICE, "VOI_FIGHT");

                SetShow(false);
            }
            else
            {
                // Truncating gives whole seconds: at 2.4 remaining leftSec is 2. When it first
                // drops below nTimeLeft, the digit changes, pops to triple size and its voice line
                // plays.
                int leftSec = (int)fWaitingTime;
                if (nTimeLeft > leftSec)
                {
                    nTimeLeft = leftSec;

                    pkStartCount.text = nTimeLeft.ToString();
                    pkStartCount.transform.localScale = Vector3.one * 3;

                    if (nTimeLeft > 0)
                    {
                        string strVoice = "VOI_COUNT" + nTimeLeft.ToString();
                        GkSoundManager.Instance.MakeSound(SPSound.eAudioType.VOICE, strVoice);
                    }
                    else
                    {
                        // Reaching 0 hides the digit instead of playing a voice line.
                        pkStartCount.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Between digit changes the scale eases back toward 1, producing the pop
                    // effect.
                    float val = Mathf.Lerp(pkStartCount.transform.localScale.x, 1.0f, Time.deltaTime * 20);
                    pkStartCount.transform.localScale = Vector3.one * val;
                }
            }
        }
    }

    public void SetPVPStartInfo(string myname, string charname, string allynation, string enemynation, int mode)
    {
        nActMode = mode;
        // The player's own flag sits on their side, and the opponent slot shows a placeholder icon
        // and waiting text.
        if (nActMode == 1)
        {
            if (GkBattleManager.MyCharType == GAME.eBattleCharType.ALLY)
            {
                pkAllyFlag.sprite = GkUIManager.Instance.GetNationalFlagIcon(allynation);
                pkEnemyFlag.sprite = GkUIManager.Instance.GetSpriteIcon("help");

                pkAllyName.text = myname;
                pkEnemyName.text = GkTextManager.Instance.GetTextFromUI("waiting");
            }
            else
            {
                pkAllyFlag.sprite = GkUIManager.Instance.GetSpriteIcon("help");
                pkEnemyFlag.sprite = GkUIManager.Instance.GetNationalFlagIcon(allynation);

                pkAllyName.text = GkTextManager.Instance.GetTextFromUI("waiting");
                pkEnemyName.text = myname;
            }

            pkNoticeEnter.gameObject.SetActive(false);

            // Reset so that the mode 2 countdown starts again from 3.
            nTimeLeft = 3;
            pkStartCount.text = nTimeLeft.ToString();
            pkStartCount.transform.localScale = Vector3.one * 3;

            pkStartCount.gameObject.SetActive(false);

            fReadyTime = 2.0f;
        }
        else if(nActMode == 2)
        {
            // The ally slot always holds the ally side. When the player is not ALLY, the
            // opponent's name and enemynation go there and the player's own name moves to the
            // enemy slot.
            if (GkBattleManager.MyCharType == GAME.eBattleCharType.ALLY)
            {
                pkAllyFlag.sprite = GkUIManager.Instance.GetNationalFlagIcon(allynation);
                pkEnemyFlag.sprite = GkUIManager.Instance.GetNationalFlagIcon(enemynation);

                pkAllyName.text = myname;
                pkEnemyName.text = charname;
            }
            else
            {
                pkAllyFlag.sprite = GkUIManager.Instance.GetNationalFlagIcon(enemynation);
                pkEnemyFlag.sprite = GkUIManager.Instance.GetNationalFlagIcon(allynation);

                pkAllyName.text = charname;
                pkEnemyName.text = myname;
            }

            string strJoin = GkTextManager.Instance.GetTextFromUI("pvpuserjoin");
            string strDesc = string.Format(strJoin, charname);
            pkNoticeEnter.text = strDesc;
            pkNoticeEnter.gameObject.SetActive(true);

            // With nTimeLeft at 3 this is 3.95, so 3 stays shown for just under a second before
            // the change to 2.
            fWaitingTime = nTimeLeft + 0.95f;

            pkStartCount.gameObject.SetActive(true);

            GkBattleManager.Instance.RecoverAllChar();
            GkUIManager.Instance.CloseNoticeMessage();

            // The count of 3 is voiced here because Update only plays a voice line when the digit
            // drops.
            GkSoundManager.Instance.MakeSound(SPSound.eAudioType.VOICE, "VOI_COUNT3");
        }

        SetShow(true);
    }
}
