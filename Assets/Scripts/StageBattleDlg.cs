/*
 * Shows a ranking board for six stage maps, where the player can switch maps, see who holds each
 * rank slot, and then challenge, claim a reward for, or leave a slot. Opening goes through
 * ShowStageRanking, which either requests rank data for the map saved in PlayerPrefs or calls
 * SetStageRankInfo. SetStageRankInfo highlights the map button, fills each slot through
 * UpdateRankSlot, CheckRankMode and SetStatus, and starts the row entry animation that Update
 * plays. Each slot's chosen mode is stored on its rank record, where the once-per-second
 * UpdateCoolTime and the click handler OnClickRankAction read it back. Rank numbers are 1-based
 * throughout and map to array index rank - 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ObvaTec;
using PrivaRa;
using GAME;

public class StageBattleDlg : UIBaseDialog
{
    /// <summary>
    /// Seconds between the cooldown and close-time refreshes done at the end of Update.
    /// </summary>
    const float DEFAULT_UPDATE_TICK = 1.0f;

    // Stage서버의 맵 ID List.
    int[] nStageMapIndexList = new int[] { 10, 30, 50, 70, 90, 110 };
    
    public Text  pkTitle;
    public Text  pkLordRank;
    /// <summary>
    /// Map selection buttons, where button i stands for map nStageMapIndexList[i]; Start,
    /// ChangeButtonColor and OnClickChangeGroup all rely on this pairing.
    /// </summary>
    public Button[] pkMapButton;
    /// <summary>
    /// This and the per-slot arrays below are indexed by rank - 1, so element 0 belongs to rank 1.
    /// </summary>
    public Image[] pkCountry;
    public Text[] pkCharInfo;
    public Button[] pkBattleStatus;
    public Image[] pkVSIcon;
    public Text[] pkStatusText;
    public Image pkJoinKey;
    public Text  pkKeyNum;
    public Text  pkExpCount;
    public Text  pkCloseTime;
    /// <summary>
    /// Particle effects hidden while the screen mask is up after a rank action and shown again once
    /// it clears.
    /// </summary>
    public GameObject[] pkParticleObject;

    /// <summary>
    /// Rank records for the current map, sorted by rank in SetStageRankInfo; each record's
    /// eCurStatus carries the mode chosen for its slot.
    /// </summary>
    List<GkStageRankData> pkRankDataList;
    /// <summary>
    /// Parent rows of the status buttons, in button order; these are the objects scaled and
    /// revealed by the entry animation.
    /// </summary>
    List<GameObject> pkTopRankList;
    /// <summary>
    /// Map currently shown; it stays 0 until the first SetStageRankInfo, and 0 matches no map
    /// button.
    /// </summary>
    int nCurMapID;
    float fUpdateTimer = DEFAULT_UPDATE_TICK;
    /// <summary>
    /// bChangeStage runs the row entry animation, while bCheckScreen and bCloseParticle drive the
    /// two-phase particle hide and restore around the screen mask.
    /// </summary>
    bool bChangeStage;
    bool bCheckScreen;
    bool bCloseParticle;

	void Start()
    {
        this.SetDialog(eUIDialogID.UID_STAGEBATTLE_DLG);
        TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

        pkTopRankList = new List<GameObject>();

        // 지역 이름 셋팅
        for (int i = 0; i < pkMapButton.Length; i++)
        {
            // Copies the loop variable so each listener keeps its own button index instead of
            // sharing the final value of i.
            int index = i;
            pkMapButton[i].onClick.AddListener(() => { this.OnClickChangeGroup(index); });

            // Buttons past the end of the map list keep their listener but get no label.
            if(i < nStageMapIndexList.Length)
            {
                MAP_INFO mapinfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(nStageMapIndexList[i].ToString());
                if( mapinfo != null )
                {
                    Text txt = pkMapButton[i].GetComponentInChildren<Text>();
                    if(txt != null)
                        txt.text = mapinfo.SHORTNAME + " Stage";
                }
                else
                { 
                    // A map missing from game data hides its button.
                    pkMapButton[i].gameObject.SetActive(false);
                }
            } 
        }
        
        for(int i=0; i<pkBattleStatus.Length; i++)
        {
            int index = i;
            // Status buttons report a 1-based rank, so button 0 acts on rank 1.
            pkBattleStatus[i].onClick.AddListener(() => { this.OnClickRankAction(index + 1); });
            pkTopRankList.Add(pkBattleStatus[i].transform.parent.gameObject);
        }  
                                                      
        this.AddCloseButton();
        // The dialog starts hidden; SetStageRankInfo shows it.
        this.SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        // 처음에 등장하는 연출
        if( bChangeStage )
        {
            // Rows are revealed one at a time: ani_check counts rows already at scale 1, and the
            // first row still above 1 is the only one moved this frame.
            int ani_check = 0;
            for(int i=0; i<pkTopRankList.Count; i++)
            {
                float value = pkTopRankList[i].transform.localScale.x;
                if(value <= 1.0f)
                {
                    ani_check++;
                    continue;
                }

                // Eases the scale toward 1; from the starting 1.2 with a deltaTime of 0.016 the
                // factor is 0.096, giving about 1.181 after one frame.
                value = Mathf.Lerp(value, 1.0f, Time.deltaTime * 6.0f);
                // Lerp never reaches 1 exactly, so values under 1.01 are snapped, which marks the
                // row done. Here ani_check equals the row's index, so the click sound plays for
                // every row except the last.
                if(value < 1.01f)
                {
                    value = 1.0f;
                    if(ani_check < pkTopRankList.Count-1)
                        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BTNDONE");
                }
                
                pkTopRankList[i].transform.localScale = Vector3.one * value;
                // Rows were hidden by SetStageRankInfo and become visible when their turn starts.
                pkTopRankList[i].SetActive(true);
                break;
            }
            
            // Ends the animation once every row is at scale 1.
            if(pkTopRankList.Count == ani_check)
                bChangeStage = false;
        }

        // Key를 사용해서 입장할 때 화면차단되므로 파티클을 꺼준다.
        if (bCheckScreen == true)
        {
            // The first phase waits for the mask to appear and the second waits for it to go away,
            // then clears bCheckScreen so the watch runs once per rank action.
            if (bCloseParticle == false)
            {
                // 화면이 차단되었다면 파티클을 끈다.
                if (TSingleton<GkUIManager>.Instance.IsShowScreenMask() == true)
                {
                    bCloseParticle = true;
                    for (int i = 0; i < pkParticleObject.Length; i++)
                    {
                        if (pkParticleObject[i] == null) continue;
                        pkParticleObject[i].SetActive(false);
                    }
                }
            }
            else
            {
                // 텔래포트 연출이 끝나면 파티클을 켠다.
                if (TSingleton<GkUIManager>.Instance.IsShowScreenMask() == false)
                {
                    bCloseParticle = false;
                    for (int i = 0; i < pkParticleObject.Length; i++)
                    {
                        if (pkParticleObject[i] == null) continue;
                        pkParticleObject[i].SetActive(true);
                    }
                    this.bCheckScreen = false;
                }
            }
        }

        // 각 랭킹별 쿨타임 갱신.
        if( (fUpdateTimer -= Time.deltaTime) > 0.0f )
            return;
        
        this.UpdateCoolTime();
        this.SetCloseTime();
        fUpdateTimer = DEFAULT_UPDATE_TICK;
    }

    public int GetCurrentMapID() { return nCurMapID; }

    void SetCloseTime()
    {
        // 고정시간 변경에 따라 변경되는 부분에 반영해 줍니다.
        pkCloseTime.text = TSingleton<GameClient>.Instance.GetWeeklyCloseTimeString();
    }

    public void ShowStageRanking()
    {
        // The map choice persists in PlayerPrefs as an index into nStageMapIndexList, defaulting
        // to the first map, 10.
        int refindex = PlayerPrefs.GetInt("StageRankRefIndex", 0);
        int mapid = nStageMapIndexList[refindex];

        // When the data is missing, only the request is sent and nothing is shown here.
        if (TSingleton<GkMapManager>.Instance.IsReadyStageRankData(mapid) == false)
        {
            // 아직 서버로부터 데이터를 안받았을 때만 서버에 요청.
            SPPacket.SOCKET_STAGERANK_GET_REQ pkData = new SPPacket.SOCKET_STAGERANK_GET_REQ();
            pkData.mapid = mapid;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_STAGERANK_GET_REQ, pkData);
        }
        else
        { 
            this.SetStageRankInfo(mapid);
            // Clears the particle watch before showing the board.
            this.bCheckScreen = false;
            this.bCloseParticle = false;
        }
    }

    void SetSavedExp()
    {
        // Title, key cost and lord label come from map data and stay unchanged when the map is
        // unknown, but the stored experience is shown either way.
        MAP_INFO pkMapInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(nCurMapID.ToString() );
        if( pkMapInfo != null )
        {
            string szFormat = TSingleton<GkTextManager>.Instance.GetTextFromUI("stagerank");
            pkTitle.text = string.Format(szFormat, TSingleton<GkTextManager>.Instance.GetTextFromMap(pkMapInfo.MAPNAME));
            pkJoinKey.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("key" + pkMapInfo.NEEDKEYTYPE);
            pkKeyNum.text = string.Format("x {0}", pkMapInfo.NEEDKEYNUM);
            pkLordRank.text = string.Format("{0} {1}", pkMapInfo.SHORTNAME,
                TSingleton<GkTextManager>.Instance.GetTextFromSystem("lord"));
        }

        long exp = TSingleton<GkMapManager>.Instance.GetMapExpInfo(nCurMapID, false);
        // n0 adds group separators with no decimals, so 1234567 shows as 1,234,567 in a culture
        // using commas.
        pkExpCount.text = string.Format("{0:n0}", exp );
    }

    public void SetStageRankInfo(int mapid)
    {
        // 이전 지역의 버튼 칼라를 검정색으로
        if (nCurMapID != mapid)
        {
            ChangeButtonColor(nCurMapID, Color.black );
            nCurMapID = mapid;
        }

        // 현재 지역 비추.
        ChangeButtonColor(nCurMapID, SPUtil.NewHSV(63f, 69f, 128f, 255f));

        SetSavedExp();

        pkRankDataList = TSingleton<GkMapManager>.Instance.GetStageRankDataList(mapid);
        if (pkRankDataList != null)
        {
            // Sorted in place by ascending rank via CompareRank.
            pkRankDataList.Sort(CompareRank);
        }

        // nCurMapID already equals mapid here, so UpdateRankSlot's map check passes for every
        // slot.
        for (int i = 0; i < pkBattleStatus.Length; i++)
        {
            int rank = i + 1;
            UpdateRankSlot(mapid, rank);
            if(pkTopRankList[i] != null)
            {
                // Rows start enlarged and hidden for the entry animation: row 0 gets 1.1 + 5 ×
                // 0.02 = 1.2 and row 5 gets 1.1.
                pkTopRankList[i].transform.localScale = Vector3.one * (1.1f + (5 - i) * 0.02f);
                pkTopRankList[i].SetActive(false);
            }  
        }

        // Starts the row animation played in Update.
        bChangeStage = true;
        this.SetShow(true);
        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BTNDONE");
    }

    public void UpdateRankSlot(int mapid, int rank)
    {
        // Updates for a map other than the one on screen are ignored.
        if( nCurMapID != mapid )
            return;

        GkCharUser pkChar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (pkChar == null)
            return;

        GkStageRankData mydata = TSingleton<GkMapManager>.Instance.GetMyLastStageRankData();
        // Without the player's last rank record, the slot is left as it was.
        if (mydata == null)
            return;  

        int index = rank - 1;
        if (index < 0)
            return;

        eStageRankMode emode = eStageRankMode.CHALLENGE;
        GkStageRankData pkrank = null;
        // The player's own last record for this map and rank takes priority over the list and
        // forces REWARD.
        if( mydata.nMapID == nCurMapID && mydata.nRank == rank )
        {
            pkrank = mydata;
            emode = eStageRankMode.REWARD;
        }
        else
        { 
            pkrank = this.FindRankData(rank);
            emode = CheckRankMode(pkrank, pkChar.GetCharName());
        }

        if (pkrank == null)
        {
            // An empty slot still gets its status set, with a zero cooldown, and shows the monster
            // icon with the no-rank text.
            SetStatus(emode, rank, 0);
            pkCountry[index].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("Monster");
            pkCharInfo[index].text = TSingleton<GkTextManager>.Instance.GetTextFromUI("norank");
        }
        else
        {
            // The mode is kept on the record so UpdateCoolTime and OnClickRankAction can read it
            // later.
            pkrank.eCurStatus = emode;
            SetStatus(emode, pkrank.nRank, pkrank.nCoolTime);
            // An empty name or the literal string "null" counts as an unheld slot.
            if (pkrank.szCharName.Length == 0 || pkrank.szCharName.Equals("null") )
            {
                pkCountry[index].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("Monster");
                pkCharInfo[index].text = TSingleton<GkTextManager>.Instance.GetTextFromUI("norank");
            }
            else
            {
                pkCountry[index].sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(pkrank.szCountry);
                // Shows the vocation text and the character name on two lines.
                pkCharInfo[index].text = string.Format("{0}\r\n{1}",
                    TSingleton<GkTextManager>.Instance.GetTextFromSystem(pkrank.szVocation), pkrank.szCharName);
            }
        }  
    }

    /// <summary>
    /// Picks a slot's mode: the player's own slot is LEAVE, a held slot with cooldown left is
    /// COOLTIME, and anything else, including a null record, is CHALLENGE. The name check comes
    /// first, so the player's own slot never shows a cooldown.
    /// </summary>
    eStageRankMode CheckRankMode(GkStageRankData rankdata, string myname)
    {
        if( rankdata != null)
        {
            if (rankdata.szCharName.Equals( myname ))
            {
                return eStageRankMode.LEAVE;
            }

            if (rankdata.szCharName.Length > 0 && SPUtil.GetRemainSeconds(rankdata.nCoolTime) > 0.0)
            {
                return eStageRankMode.COOLTIME;
            }   
        }

        return eStageRankMode.CHALLENGE;
    }

    /// <summary>
    /// Returns the first record with the given rank, or null; the list is loaded for the current
    /// map when it is not yet set.
    /// </summary>
    GkStageRankData FindRankData(int rank)
    {
        if( pkRankDataList == null )
        { 
            pkRankDataList = TSingleton<GkMapManager>.Instance.GetStageRankDataList( nCurMapID );
            if( pkRankDataList == null )
                return null;
        }
        
        foreach( GkStageRankData data in pkRankDataList )
        { 
            if (data.nRank == rank)
                return data;
        }
        return null;
    }

    /// <summary>
    /// Ascending order, so rank 1 comes first.
    /// </summary>
    int CompareRank(GkStageRankData a, GkStageRankData b)
    {
        return a.nRank.CompareTo(b.nRank);
    }

    /// <summary>
    /// Styles one slot by mode: the status button's tint, its icon key and its label. A mode
    /// outside the switch leaves the tint white with an empty icon key and text.
    /// </summary>
    public void SetStatus(eStageRankMode status, int rank, long cooltime)
    {
        int index = rank - 1;
        if (index < 0)
            return;

        Color hcolor = Color.white;

        string szIconKey = string.Empty;
        string szStatusText = string.Empty;

        switch (status)
        {
            case eStageRankMode.CHALLENGE:
                hcolor = SPUtil.NewHSV(199, 41, 41, 200);
                szIconKey = "vsicon";
                szStatusText = TSingleton<GkTextManager>.Instance.GetTextFromSystem("challenge");
                break;

            case eStageRankMode.COOLTIME:
                hcolor = SPUtil.NewHSV(19, 148, 35, 200); 
                szIconKey = "time";
                // The label is whatever SPUtil.GetTimeString makes of the passed value;
                // UpdateCoolTime rewrites it with the remaining seconds on its next tick.
                szStatusText = SPUtil.GetTimeString(cooltime);
                break;

            case eStageRankMode.REWARD:
                hcolor = SPUtil.NewHSV(42, 98, 231, 200); 
                szIconKey = "gold3";
                szStatusText = TSingleton<GkTextManager>.Instance.GetTextFromSystem("getreward");
                break;

            case eStageRankMode.LEAVE:
                hcolor = SPUtil.NewHSV(42, 98, 231, 200);
                szIconKey = "vsicon";
                szStatusText = "Leave";
                break;
        }

        Image statusHolder = pkBattleStatus[index].GetComponent<Image>();
        if (statusHolder != null)
            statusHolder.color = hcolor;

        if (pkVSIcon[index] != null)
            pkVSIcon[index].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(szIconKey);

        if (pkStatusText[index] != null)
            pkStatusText[index].text = szStatusText;

        // Every call re-enables the button, undoing an earlier EnableStatus(rank, false).
        if (pkBattleStatus[index] != null)
            pkBattleStatus[index].interactable = true;
    }

    /// <summary>
    /// Runs once per tick from Update and touches only records whose stored mode is COOLTIME.
    /// </summary>
    public void UpdateCoolTime()
    {
        if( pkRankDataList == null )
            return;

        foreach( GkStageRankData data in pkRankDataList )
        {
            if( data.eCurStatus != eStageRankMode.COOLTIME )
                continue;  

            // Remaining time is truncated to whole seconds, so 0.7 seconds left counts as 0 and
            // switches the slot.
            int remain = (int)SPUtil.GetRemainSeconds(data.nCoolTime);
            if( remain > 0 )
            {
                // nRank is 1-based, so rank 3 writes to pkStatusText[2].
                int rank = data.nRank - 1;
                if( pkStatusText[rank] != null )
                    pkStatusText[rank].text = SPUtil.GetTimeString(remain);
            }
            else
            { 
                // An expired cooldown opens the slot for a challenge again.
                data.eCurStatus = eStageRankMode.CHALLENGE;
                SetStatus(eStageRankMode.CHALLENGE, data.nRank, data.nCoolTime);
            }
        }
    }

    void OnClickRankAction(int rank)
    {
        // The mode starts as CHALLENGE and becomes REWARD when the player's last record matches
        // this map and rank.
        eStageRankMode emode = eStageRankMode.CHALLENGE;
        int nWeekID = 0;

        // 내가 타이머 상태로 Local에 기록된 적이 있나?
        GkStageRankData mydata = TSingleton<GkMapManager>.Instance.GetMyLastStageRankData();
        if (mydata != null && mydata.nMapID == nCurMapID && mydata.nRank == rank )
        {
            emode = eStageRankMode.REWARD;
            nWeekID = mydata.nWeekID;
        }

        // 로컬에 아직 기록이 남지 않았다면 서버로부터 내려온 데이터를 이용하여 체크한다.
        if (nWeekID == 0)
        {
            // A week ID of 0 means there is no usable local record, so the list entry's stored
            // mode and week ID are used instead, which can replace the REWARD set above. With no
            // list entry either, the earlier mode stays.
            GkStageRankData pkrank = this.FindRankData(rank);
            if (pkrank != null)
            {
                emode = pkrank.eCurStatus;   // 상태 :
                nWeekID = pkrank.nWeekID;    // 보상요청, 나가기 요청 일때 사용
            }
        }

        // 선택한 버튼 날짜에 대한 상태에 따른 동작.
        switch (emode)
        {
            // Each branch opens a message box, and the confirming branches pass a comma-separated
            // parameter along with their button event.
            case eStageRankMode.CHALLENGE:
                MAP_INFO pkmap = TSingleton<GkGameDataManager>.Instance.GetMapInfo(nCurMapID.ToString());
                if (pkmap == null)
                    return;
                GkCharUser pkchar = TSingleton<GkCharManager>.Instance.GetMyChar();
                if (pkchar == null)
                    return;

                // 최소 레벨 체크
                if (pkchar.GetCharLevel() < pkmap.MINLEVEL)
                {
                    string message = TSingleton<GkTextManager>.Instance.GetTextFromUI("levelneed");
                    string msg = string.Format(message, pkmap.MINLEVEL);
                    TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(msg);
                    return;
                }

                // 입장에 필요한 키 체크
                string keyname = ItemDefine.KEY_NAME(pkmap.NEEDKEYTYPE);
                // Compares the count of the map's key type against NEEDKEYNUM.
                if (pkchar.GetKeyCount(pkmap.NEEDKEYTYPE) < pkmap.NEEDKEYNUM)
                {
                    string message = TSingleton<GkTextManager>.Instance.GetTextFromUI("keyneed");
                    string msg = string.Format(message, pkmap.NEEDKEYNUM, keyname);
                    TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(msg);
                    return;
                }

                // 도전. -> 해당 맵으로 이동
                string szBattleMsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("challengego");
                string szChallenge = string.Format(szBattleMsg, pkmap.NEEDKEYNUM, keyname);
                // The parameter is map and rank, so map 30, rank 2 gives "30,2".
                string param = string.Format("{0},{1}", nCurMapID, rank);
                TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(szChallenge,
                    param, eUIButtonEvent.UIBTNEVENT_RANKCHALLENGE);
                break;

            case eStageRankMode.COOLTIME:
                // 타이머 표시 
                string szWait = TSingleton<GkTextManager>.Instance.GetTextFromUI("challengewait");
                TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(szWait);
                break;

            case eStageRankMode.REWARD:
                // 보상받음. -> 보상받으면 mapid의 화면으로 이동하여 Stage로 들어가는 팝업을 출력해 준다.
                if (nWeekID == 0)
                    return;
                string szReward = TSingleton<GkTextManager>.Instance.GetTextFromUI("srankreward");
                // The reward parameter puts the week ID first: week ID 7, map 30, rank 1 gives
                // "7,30,1".
                string param2 = string.Format("{0},{1},{2}", nWeekID, nCurMapID, rank);
                TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(szReward,
                    param2, eUIButtonEvent.UIBTNEVENT_RANKREWARD);
                break;

            case eStageRankMode.LEAVE:
                // 나가기
                string szClose = TSingleton<GkTextManager>.Instance.GetTextFromUI("srankleave");
                string param3 = string.Format("{0},{1}", nCurMapID, rank);
                TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(szClose, 
                    param3, eUIButtonEvent.UIBTNEVENT_RANKLEAVE);
                break;

            default:
                // Unknown modes return before the particle watch starts.
                return;
        }

        // Reached only after a message box was shown; this starts the particle watch in Update.
        this.bCheckScreen = true;
    }

    /// <summary>
    /// Turns a slot's button on or off by 1-based rank; any later SetStatus for that rank turns it
    /// back on.
    /// </summary>
    public void EnableStatus(int rank, bool enable)
    {
        int index = rank-1;
        if (pkBattleStatus[index] != null)
            pkBattleStatus[index].interactable = enable;
    }

    void OnClickChangeGroup(int index)
    {
        // Saved before showing, so later calls to ShowStageRanking, including in later sessions,
        // use this map.
        PlayerPrefs.SetInt("StageRankRefIndex", index);        
        ShowStageRanking();
    }

    /// <summary>
    /// Finds the button by the map's position in nStageMapIndexList; a map ID not in the list
    /// changes nothing.
    /// </summary>
    void ChangeButtonColor(int mapid, Color tocolor)
    {
        for (int i = 0; i < nStageMapIndexList.Length; i++)
        {
            if (nStageMapIndexList[i] == mapid) 
            {
                Image btn = pkMapButton[i].GetComponent<Image>();
                btn.color = tocolor;
                break;
            }
        }
    }
}
