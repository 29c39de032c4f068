/*
 * Lists the wave-battle rooms that can be joined, along with the per-round reward table.
 * RequestBattleList builds the reward rows once, shows the dialog and calls RefreshBattleList,
 * which sends a list request at most once every three seconds. The reply string reaches
 * SetWaveDataInfo. It destroys the previous room rows, parses the string into cloned UIWaveData
 * rows and resizes the content rect to fit them. The inactive pkWaveReward and pkWaveData objects
 * act as templates that are cloned under their own parent. OnClickJoinBattle sends a join request
 * for a room id.
 */
using UnityEngine;
using System.Collections.Generic;
using GAME;

using UnityEngine.UI;
using PID = SPPacket.PID.eSOCKET_PacketID;

public class BattleWaveDlg : PrivaRa.UIBaseDialog
{
    public RectTransform pkRewardRect;

    public GameObject pkBattleListArea;
    public RectTransform pkDataRect;

    public UIWaveReward pkWaveReward;
    public UIWaveData pkWaveData;

    public Button pkRefreshList;

    public Image pkNoRoom;

    /// <summary>
    /// Holds the room rows created by SetWaveDataList so ClearData can destroy them before the next
    /// list is built. Reward rows are not tracked because they are built only once.
    /// </summary>
    private List<UIWaveData> kClearViewList;

    /// <summary>
    /// Set only after reward rows were built. If no wave info was found it stays false, so the next
    /// RequestBattleList tries again.
    /// </summary>
    private bool bSetReward = false;

    /// <summary>
    /// Time.time before which another list request is refused. Its initial 0 lets the first request
    /// through.
    /// </summary>
    private float fRefreshTimer = 0.0f;
    /// <summary>
    /// Height per reward row plus padding. For example, 5 rows give 58 * 5 + 20 = 310.
    /// </summary>
    private float fIncRewardArea = 58.0f;
    private float fAddRewardArea = 20.0f;

    /// <summary>
    /// Height per room row plus padding. For example, 3 rooms give 180 * 3 + 20 = 560.
    /// </summary>
    private float fIncDataArea = 180.0f;
    private float fAddDataArea = 20.0f;

    private void Start()
    {
        SetDialog(PrivaRa.eUIDialogID.UID_BATTLEWAVE_DLG);

        TSingleton<PrivaRa.GkUIManager>.Instance.RegistGlobalUI(gameObject);

        // Templates and the list area start hidden. Each clone is activated on its own once
        // filled.
        pkBattleListArea.gameObject.SetActive(false);
        pkWaveReward.gameObject.SetActive(false);
        pkWaveData.gameObject.SetActive(false);
        pkNoRoom.gameObject.SetActive(false);

        pkRefreshList.onClick.AddListener(RefreshBattleList);

        // SetWaveDataList adds to this list, so Start must have run before room data arrives.
        if (kClearViewList == null)
        {
            kClearViewList = new List<UIWaveData>();
        }

        AddCloseButton();
        SetShow(false);
    }

    private void ClearData()
    {
        if (kClearViewList == null || kClearViewList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < kClearViewList.Count; i++)
        {
            // DestroyImmediate removes the rows at once, not at frame end, so old rows are gone
            // before SetWaveDataInfo builds the new ones in the same call.
            DestroyImmediate(kClearViewList[i].gameObject);
        }

        kClearViewList.Clear();
    }

    private void SetWaveRewardList()
    {
        // The reward table is built once per dialog lifetime; later calls keep the existing rows.
        if (bSetReward == true)
        {
            return;
        }

        List<BATTLE_WAVEINFO> waveinfo = TSingleton<GkGameDataManager>.Instance.GetListAllData<BATTLE_WAVEINFO>(BradaRen.GkBaseData.eGameDataType.eGDT_BATTLE_WAVEINFO);
        if (waveinfo.Count == 0)
        {
            return;
        }

        int cnt = 0;
        UIWaveReward uibase = null;
        for (int i = 0; i < waveinfo.Count; i++)
        {
            // Null entries are skipped and not counted toward the content height.
            if (waveinfo[i] == null)
            {
                continue;
            }

            uibase = Instantiate<UIWaveReward>(pkWaveReward, pkWaveReward.transform.parent);
            uibase.SetWaveRewardData(waveinfo[i]);
            uibase.gameObject.SetActive(true);

            cnt++;
        }

        if (cnt > 0)
        {
            // An x of 0 in sizeDelta leaves the width as the anchors define it; only the height
            // follows the row count.
            pkRewardRect.sizeDelta = new Vector2(0.0f, fIncRewardArea * cnt + fAddRewardArea);
        }

        bSetReward = true;
    }

    public void RequestBattleList()
    {
        SetWaveRewardList();

        // When the throttle allows a request, the loading indicator is shown and the old list
        // hidden until SetWaveDataInfo answers. When throttled, the old list stays and
        // RefreshBattleList shows a notice instead.
        if (Time.time >= fRefreshTimer)
        {
            TSingleton<PrivaRa.GkUIManager>.Instance.ShowLoadingData(true);

            pkBattleListArea.SetActive(false);
        }

        SetShow(true);

        RefreshBattleList();
    }

    //각방 정보들 셋팅한다.
    private int SetWaveDataList(string battlelist)
    {
        // Returns the number of room rows created. The string is split on three levels: into
        // rooms, each room into records, and each record into fields. Empty pieces are dropped at
        // every level.
        if (battlelist == null || battlelist.Length <= 0)
        {
            return 0;
        }

        // The literal text "empty" is treated as a list with no rooms.
        if (battlelist == "empty")
        {
            return 0;
        }

        string[] roomdatalist = battlelist.Split(CharDefine.ServerInfoSeperator, System.StringSplitOptions.RemoveEmptyEntries);
        if (roomdatalist.Length == 0)
        {
            return 0;
        }

        int cnt = 0;
        UIWaveData uibase = null;


        int userunique;
        string charname;
        string cardname;
        int levelval;
        string level;

        int round;
        int monstercnt;
        int createtime;
        int issuacc;
        int state;

        for (int i = 0; i < roomdatalist.Length; i++)
        {
            string[] userdatalist = roomdatalist[i].Split(CharDefine.RewardSeperator, System.StringSplitOptions.RemoveEmptyEntries);

            if (userdatalist.Length == 0)
            {
                continue;
            }

            uibase = Instantiate<UIWaveData>(pkWaveData, pkWaveData.transform.parent);
            
            // Resets the fresh clone before the records below fill it.
            uibase.InitWaveUserData();

            for (int j = 0; j < userdatalist.Length; j++)
            {
                string[] userdata = userdatalist[j].Split(CharDefine.ServerDataSeperator, System.StringSplitOptions.RemoveEmptyEntries);
                // Records with fewer than six fields are skipped; fields beyond the sixth are
                // ignored.
                if (userdata.Length < 6)
                {
                    continue;
                }

                // A first field of "U" marks a user record: unique id, two names, a numeric level
                // and a level text. Any other tag is read as the room's round record, whose five
                // values (round, monstercnt, createtime, issuacc, state) are all parsed as int.
                if (userdata[0].Equals("U") == true)
                {
                    userunique = int.Parse(userdata[1]);
                    charname = userdata[2];
                    cardname = userdata[3];
                    levelval = int.Parse(userdata[4]);
                    level = userdata[5];

                    uibase.SetWaveUserData(userunique, charname, cardname, levelval, level);
                }
                else
                {
                    round = int.Parse(userdata[1]);
                    monstercnt = int.Parse(userdata[2]);
                    createtime = int.Parse(userdata[3]);
                    issuacc = int.Parse(userdata[4]);
                    state = int.Parse(userdata[5]);

                    uibase.SetRoundData(round, monstercnt, createtime, issuacc, state);
                }
            }

            // A room is shown and counted even if none of its records were usable.
            uibase.gameObject.SetActive(true);
            cnt++;
            kClearViewList.Add(uibase);
        }

        return cnt;
    }

    //대기방 정보 셋팅한다.
    public void SetWaveDataInfo(string battleroomlist)
    {
        // Old rows are removed first, so an empty reply leaves no stale rows behind.
        ClearData();

        TSingleton<PrivaRa.GkUIManager>.Instance.ShowLoadingData(false);

        int cnt = SetWaveDataList(battleroomlist);
        // A count of zero shows the pkNoRoom image in place of the list area.
        if (cnt > 0)
        {
            pkDataRect.sizeDelta = new Vector2(0.0f, fIncDataArea * cnt + fAddDataArea);

            pkBattleListArea.SetActive(true);
            pkNoRoom.gameObject.SetActive(false);
        }
        else
        {
            pkBattleListArea.SetActive(false);
            pkNoRoom.gameObject.SetActive(true);
        }
    }

    private void RefreshBattleList()
    {
        // A refused request leaves fRefreshTimer unchanged, so repeated clicks do not extend the
        // wait.
        if (Time.time < fRefreshTimer)
        {
            string strtext = TSingleton<GkTextManager>.Instance.GetTextFromUI("roundrequest");
            TSingleton<PrivaRa.GkUIManager>.Instance.SetGeneralNotice(strtext);
            return;
        }

        SPPacket.SOCKET_WAVE_LIST_REQ packet = new SPPacket.SOCKET_WAVE_LIST_REQ();
        TSingleton<GameProtocol>.Instance.SendPacket(PID.SOCKET_WAVE_LIST_REQ, packet);

        // This three-second window throttles both the refresh button and RequestBattleList.
        fRefreshTimer = Time.time + 3.0f;
    }

    public void OnClickJoinBattle(int roomid)
    {
        // A room id of 0 sends nothing.
        if (roomid == 0)
        {
            return;
        }

        SPPacket.SOCKET_WAVE_JOIN_REQ packet = new SPPacket.SOCKET_WAVE_JOIN_REQ();
        packet.roomid = roomid;
        TSingleton<GameProtocol>.Instance.SendPacket(PID.SOCKET_WAVE_JOIN_REQ, packet);

    }
}
