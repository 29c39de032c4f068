/*
 * Drives the in-battle wave panel: round number, monster count, the countdown to closing, one
 * status slot per player, and the between-round reward panel. Player data comes from
 * GkBattleManager's wave character list. nCharUnique records which character sits in each slot,
 * with 0 meaning empty, and every lookup by character id searches that array. ShowWaveStatus opens
 * the panel at round 0 with the map's battle time. SetRound restarts the countdown, which Update
 * redraws once a second and which ends in SetBattleWaveClose at zero. ShowRoundInfo and
 * SetRoundClear fill pkRoundInfo, and OnClickNextRound either requests the next round or, after
 * SetRoundClear, returns to the village.
 */
using UnityEngine;
using System.Collections.Generic;
using GAME;

using UnityEngine.UI;
using PID = SPPacket.PID.eSOCKET_PacketID;

public class BattleWaveStatusDlg : PrivaRa.UIBaseDialog
{
    public Text pkBattleRound;
    public Text pkMonsterCount;
    public Text pkCloseTime;

    public Button pkUserReady;

    public Image[] pkUserCountry;
    public Image[] pkUserVocation;
    public Text[] pkUserName;
    public Text[] pkUserStatus;

    public GameObject pkRoundInfo;

    public GameObject pkRewardArea;
    public Text pkRewardExplain;
    public Image[] pkRewardIcon;
    public Text[] pkRewardNum;
    public Button pkNextRound;

    /// <summary>
    /// Round currently displayed. ShowRoundInfo previews nRoundNum + 1.
    /// </summary>
    private int nRoundNum = 0;
    /// <summary>
    /// Absolute Time.time at which the battle closes.
    /// </summary>
    private float fCloseTime = 0.0f;

    /// <summary>
    /// Character id per slot, with 0 for an empty slot. It is sized in Start to match
    /// pkUserCountry.
    /// </summary>
    private int[] nCharUnique;
    /// <summary>
    /// ShowRoundInfo acts only while this is true. SetRound with round 0 sets it, and SetRoundWait
    /// changes it from outside.
    /// </summary>
    private bool bRoundWait = true;
    /// <summary>
    /// Set by SetRoundClear so the next-round button returns to the village; ShowRoundInfo clears
    /// it.
    /// </summary>
    private bool bClearRound = false;

    /// <summary>
    /// Time of the next countdown redraw; 0 stops the countdown.
    /// </summary>
    private float fUpdateTimer = 0.0f;

    private void Start()
    {
        SetDialog(PrivaRa.eUIDialogID.UID_BATTLEWAVESTATUS_DLG);

        SetChangeOrder(false);

        TSingleton<PrivaRa.GkUIManager>.Instance.RegistGlobalUI(gameObject);

        if (pkUserReady != null)
        {
            pkUserReady.onClick.AddListener(OnClickUserReady);
        }

        if (pkNextRound != null)
        {
            pkNextRound.onClick.AddListener(OnClickNextRound);
        }

        pkRoundInfo.SetActive(false);
        nRoundNum = 0;
        fCloseTime = 0.0f;
        // A new int array is all zeros, so every slot starts empty until SetWaveChar fills it.
        nCharUnique = new int[pkUserCountry.Length];
        bRoundWait = true;
        bClearRound = false;
        SetShowAni(false);
        SetShow(false);
    }

    protected override void Update()
    {
        // Runs at most once a second and only while a countdown is active. For example,
        // SetRound(2, 300) at Time.time 10 gives fCloseTime 310, and the first redraw after 11
        // shows about 299 seconds.
        if (fUpdateTimer > 0.0f && Time.time > fUpdateTimer)
        {
            float fTimeRemain = fCloseTime - Time.time;
            if (fTimeRemain <= 0.0f)
            {
                // SetBattleWaveClose sets fUpdateTimer to 0, so time-over fires only once.
                SetBattleWaveClose();
                return;
            }

            pkCloseTime.text = ObvaTec.SPUtil.GetTimeString(fTimeRemain);

            fUpdateTimer = Time.time + 1.0f;
        }

    }

    public void SetRound(int roundnum, int closetime)
    {
        nRoundNum = roundnum;
        // closetime is seconds from now; it is stored as an absolute time so Update can subtract
        // Time.time.
        fCloseTime = Time.time + closetime;

        pkBattleRound.text = string.Format("{0}  <color=yellow>{1}</color>", TSingleton<GkTextManager>.Instance.GetTextFromSystem("waveround"), nRoundNum);
        pkCloseTime.text = ObvaTec.SPUtil.GetTimeString(fCloseTime - Time.time);

        // Round 0 is the waiting state before play: the full time is shown but does not count
        // down, and ShowRoundInfo is allowed again.
        if (roundnum > 0)
        {
            fUpdateTimer = Time.time + 1.0f;
        }
        else
        {
            bRoundWait = true;
            fUpdateTimer = 0.0f;
        }
    }

    public void SetMonsterCount()
    {
        pkMonsterCount.text = string.Format("{0}  :  {1}", TSingleton<GkTextManager>.Instance.GetTextFromSystem("monster"), TSingleton<GkBattleManager>.Instance.GetWaveMonsterCount());
    }

    public void SetRoundWait(bool bWait)
    {
        bRoundWait = bWait;
    }

    public void ShowWaveStatus()
    {
        // Map info is looked up with the wave map index as a string key. Without
        // map info the panel never opens.
        MAP_INFO map = TSingleton<GkGameDataManager>.Instance.GetMapInfo(MapDefine.EASTWAVE_MAPINDEX.ToString());
        if (map == null)
        {
            return;
        }

        // Opens in the waiting state with the map's battle time; the cast to int drops any
        // fraction.
        SetRound(0, (int)map.BATTLETIME);
        SetMonsterCount();

        // false rebuilds names and icons as well as the statuses.
        RefreshWaveCharStatus(false);

        // SetBattleWaveClose later sets this status back to false.
        TSingleton<GkBattleManager>.Instance.SetBattleStatus(true);

        pkUserReady.gameObject.SetActive(true);

        SetShow(true);
    }

    private void SetWaveChar()
    {
        List<GkWaveCharInfo> waveusers = TSingleton<GkBattleManager>.Instance.GetWaveCharList();

        for (int i = 0; i < waveusers.Count; i++)
        {
            // nSlot picks the UI slot; out-of-range slots are skipped.
            int index = waveusers[i].nSlot;
            if (index < 0 || index >= pkUserCountry.Length)
            {
                continue;
            }

            pkUserCountry[index].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetNationalFlagIcon(waveusers[i].szCountry);
            pkUserVocation[index].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteIcon(waveusers[i].szVocation);
            pkUserName[index].text = waveusers[i].szName;

            pkUserCountry[index].gameObject.SetActive(true);
            pkUserVocation[index].gameObject.SetActive(true);
            nCharUnique[index] = waveusers[i].nCharUnique;
        }

        // Any slot still holding 0 is reset to waiting. A slot whose character is no longer in the
        // list keeps its entry; DelWaveChar is what empties a slot.
        for (int i = 0; i < nCharUnique.Length; i++)
        {
            if (nCharUnique[i] == 0)
            {
                SetWaitChar(i);
            }
        }
    }

    private void SetWaitChar(int index)
    {
        // Puts the slot in the waiting state: waiting text, icons and status hidden, and id set to
        // 0.
        if (index < 0 || index > nCharUnique.Length)
        {
            return;
        }

        pkUserName[index].text = TSingleton<GkTextManager>.Instance.GetTextFromUI("waiting");

        pkUserCountry[index].gameObject.SetActive(false);
        pkUserVocation[index].gameObject.SetActive(false);
        pkUserStatus[index].gameObject.SetActive(false);

        nCharUnique[index] = 0;
    }

    public void DelWaveChar(int charunique)
    {
        // Clears only the first slot holding that id; an unknown id changes nothing. Passing 0
        // matches the first empty slot, which is simply reset again.
        for (int i = 0; i < nCharUnique.Length; i++)
        {
            if (nCharUnique[i] == charunique)
            {
                SetWaitChar(i);
                break;
            }
        }
    }

    public void RefreshWaveCharStatus(bool bOnlyStatus)
    {
        if (bOnlyStatus == false)
        {
            SetWaveChar();
        }

        List<GkWaveCharInfo> waveusers = TSingleton<GkBattleManager>.Instance.GetWaveCharList();

        for (int i = 0; i < waveusers.Count; i++)
        {
            int index = waveusers[i].nSlot;
            if (index < 0 || index >= pkUserCountry.Length)
            {
                continue;
            }

            // Status priority: not ready shows "joined" in white; ready with no kills shows
            // "ready" in green; otherwise SetUserKillNum shows the kill count in red.
            if (waveusers[i].nReady == 0)
            {
                pkUserStatus[index].text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("joined");
                pkUserStatus[index].color = Color.white;
            }
            else if (waveusers[i].nKillCount == 0)
            {
                pkUserStatus[index].text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("ready");
                pkUserStatus[index].color = Color.green;
            }
            else
            {
                // SetUserKillNum finds the slot through nCharUnique, so with bOnlyStatus true the
                // character must already have been recorded by an earlier SetWaveChar.
                SetUserKillNum(waveusers[i].nCharUnique);
            }

            pkUserStatus[index].gameObject.SetActive(true);
        }

        SetMonsterCount();
    }

    public void SetUserKillNum(int charunique)
    {
        GkWaveCharInfo charinfo = TSingleton<GkBattleManager>.Instance.GetWaveCharInfo(charunique);
        if (charinfo == null)
        {
            return;
        }

        int index = -1;
        for (int i = 0; i < nCharUnique.Length; i++)
        {
            if (nCharUnique[i] == charunique)
            {
                index = i;
                break;
            }
        }

        if (index >= 0)
        {
            // The "hunting" text is a format string whose {0} receives the kill count.
            pkUserStatus[index].text = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("hunting"), charinfo.nKillCount);
            pkUserStatus[index].color = Color.red;
        }
    }

    public void ShowRoundInfo()
    {
        // Shown only while waiting between rounds, and only once the local character's nReady is
        // non-zero.
        if (bRoundWait == false)
        {
            return;
        }

        GkWaveCharInfo mychar = TSingleton<GkBattleManager>.Instance.GetWaveCharInfo(TSingleton<GameClient>.Instance.CharUnique);
        if (mychar == null)
        {
            return;
        }
        if (mychar.nReady == 0)
        {
            return;
        }

        int nextround = nRoundNum + 1;

        // The next round's table row is looked up with the round number as a string key. No row,
        // for example past the last round, means nothing is shown.
        BATTLE_WAVEINFO waveinfo = TSingleton<GkGameDataManager>.Instance.GetBattleWaveInfo(nextround.ToString());
        if (waveinfo == null)
        {
            return;
        }

        pkUserReady.gameObject.SetActive(false);

        string strWaveRound = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("roundstart"), nextround);
        string strTimeAdd = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("roundtimeadd"), waveinfo.ADDTIME);
        pkRewardExplain.text = string.Format("<color=yellow>{0}</color>\r\n {1}", strWaveRound, strTimeAdd);

        // Rewards are packed from slot 0 in a fixed order: item 1, item 2, gold, crystal, exp.
        // Only positive values take a slot. For example, if only item 2 and gold are positive,
        // slot 0 shows item 2, slot 1 shows gold, and the rest are hidden. Both reward arrays need
        // as many entries as there are positive rewards.
        int showindex = 0;
        if (waveinfo.REWARDITEM1 > 0)
        {
            pkRewardIcon[showindex].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(waveinfo.REWARDITEM1);
            pkRewardNum[showindex].text = string.Format("+{0}", waveinfo.REWARDNUM1);
            showindex++;
        }
        if (waveinfo.REWARDITEM2 > 0)
        {
            pkRewardIcon[showindex].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(waveinfo.REWARDITEM2);
            pkRewardNum[showindex].text = string.Format("+{0}", waveinfo.REWARDNUM2);
            showindex++;
        }

        if (waveinfo.GOLDCOIN > 0)
        {
            pkRewardIcon[showindex].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteIcon("GoldCoins");
            pkRewardNum[showindex].text = string.Format("+{0}", waveinfo.GOLDCOIN);
            showindex++;
        }

        if (waveinfo.CRYSTAL > 0)
        {
            pkRewardIcon[showindex].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteIcon("Crystal");
            pkRewardNum[showindex].text = string.Format("+{0}", waveinfo.CRYSTAL);
            showindex++;
        }

        if (waveinfo.EXP > 0)
        {
            pkRewardIcon[showindex].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteIcon("wings");
            pkRewardNum[showindex].text = string.Format("+{0}", waveinfo.EXP);
            showindex++;
        }

        // pkRewardNum must be at least as long as pkRewardIcon.
        for (int i = 0; i < pkRewardIcon.Length; i++)
        {
            if (i < showindex)
            {
                pkRewardIcon[i].gameObject.SetActive(true);
                pkRewardNum[i].gameObject.SetActive(true);
            }
            else
            {
                pkRewardIcon[i].gameObject.SetActive(false);
                pkRewardNum[i].gameObject.SetActive(false);
            }
        }

        pkRoundInfo.SetActive(true);

        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_STAGECLEAR");

        // Makes the next-round button request a round rather than return to the village.
        bClearRound = false;
    }

    public void SetRoundClear()
    {
        // Reuses the round panel; the reward icons keep whatever ShowRoundInfo last set.
        pkRewardExplain.text = "ALL Round Clear !!";

        Text backtext = pkNextRound.GetComponentInChildren<Text>();
        if (backtext != null)
        {
            backtext.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("returnvillage");
        }

        pkRoundInfo.SetActive(true);
        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BOSSCLEAR");

        bClearRound = true;
    }

    public void SetBattleWaveClose()
    {
        // Time-over path: battle status off, round request reset to 0, countdown stopped, then a
        // message box with the FINISH event.
        TSingleton<GkBattleManager>.Instance.SetBattleStatus(false);
        TSingleton<GkBattleManager>.Instance.SetWaveRoundRequest(0, 0.0f);

        fUpdateTimer = 0.0f;

        string msgtext = TSingleton<GkTextManager>.Instance.GetTextFromUI("timeover");
        TSingleton<PrivaRa.GkUIManager>.Instance.ShowMessageBoxDlg(msgtext, PrivaRa.eUIButtonEvent.FINISH);

        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_LOSER");
    }


    public void OnClickUserReady()
    {
        // If no battle character is found at 1, no ready request is sent. Otherwise the request
        // carries its area number and 2D position.
        GkBattleChar userchar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
        if (userchar == null)
        {
            return;
        }

        Vector2 pos = userchar.GetChar2DPos();

        SPPacket.SOCKET_WAVE_READY_REQ packet = new SPPacket.SOCKET_WAVE_READY_REQ();
        packet.a = userchar.GetAreaNum();
        packet.x = pos.x;
        packet.y = pos.y;

        TSingleton<GameProtocol>.Instance.SendPacket(PID.SOCKET_WAVE_READY_REQ, packet);

    }

    public void OnClickNextRound()
    {
        // After an all-clear, the button moves to the village and hides the panel instead of
        // requesting a round.
        if (bClearRound == true)
        {
            TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_VILLAGE);
            SetShow(false);
            return;
        }

        // Sends the local character's kill count, or 0 if its wave info is missing.
        int lastkillcount = 0;

        GkWaveCharInfo mychar = TSingleton<GkBattleManager>.Instance.GetWaveCharInfo(TSingleton<GameClient>.Instance.CharUnique);
        if (mychar != null)
        {
            lastkillcount = mychar.nKillCount;
        }

        SPPacket.SOCKET_WAVE_ROUND_REQ packet = new SPPacket.SOCKET_WAVE_ROUND_REQ();
        // The round number comes from the battle manager, not from nRoundNum.
        packet.round = TSingleton<GkBattleManager>.Instance.GetWaveRound() + 1;
        packet.kcount = lastkillcount;

        TSingleton<GameProtocol>.Instance.SendPacket(PID.SOCKET_WAVE_ROUND_REQ, packet);

        // The panel hides at once, without waiting for the server's reply.
        pkRoundInfo.SetActive(false);
    }
}
