using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SPPacket;
using PrivaRa;
using RalviLia;
using RenbeRia;
using GAME;

/// <summary>
/// The client's own state: account and character ids, the server and channel lists, the server's
/// op modes, the daily bonus info, the screen rates and the click flags of UI and characters.
/// GameFrameWork drives it through Unity's lifecycle, always before GameProtocol; it initialises
/// the managers and runs each frame the managers nothing else updates, StageManager first.
/// </summary>
public class GameClient : TSingleton<GameClient>
{
	// The UI is laid out for 1280 x 720.
	const float REFERENCE_WIDTH = 1280.0f;
	const float REFERENCE_HEIGHT = 720.0f;

	// Rays that find the ground start this high above the map and reach twice as far down.
	const float RAYCAST_HEIGHT = 1000.0f;

	// Mobile devices with less memory than this (MB) run in optimised mode.
	const int OPTIMIZE_MEMORY_SIZE = 2048;

	//==================================================
	// Account and character
	//==================================================
	public long MemberID { get; set; }
	public long CharID { get; set; }
	public int CharUnique { get; set; }
	public string CharAuthKey { get; set; }
	public string CountryCode { get; set; }
	public string CashBuyKey { get; set; }

	//==================================================
	// Server and channel
	//==================================================
	public int ServerID { get; set; }
	public int ChannelID { get; set; }
	public string Village { get; set; }

	// The addresses asked for server info, and the channel entries their answers carried.
	List<string> kServerAddressList;
	List<ServerInfo> kServerInfoList;

	//==================================================
	// Op modes sent by the server (SOCKET_CHAR_OPMODE_ACK); rates are percent
	//==================================================
	bool bOPModeCashShop;
	bool bOPModeBattleVS;
	bool bOPModeCashOpenAll;
	int nOPModeDailyGoldRate;
	int nOPModeBattleExpRate;
	int nOPModeMonStatRate;

	//==================================================
	// VS team monsters (kind 0 = empty slot) and their times
	//==================================================
	int nVSTeamMonKind1;
	int nVSTeamMonTime1;
	int nVSTeamMonKind2;
	int nVSTeamMonTime2;

	DailyBonusInfo kDailyInfo;

	//==================================================
	// Flags
	//==================================================
	bool bGameDataLoadCompleted;
	bool bNeedChangeLanguage;
	bool bNewTopRankerEvent;
	bool bNoticeEnterVillage;
	bool bEventOnChar;
	bool bOptimize;

	//==================================================
	// Screen
	//==================================================
	int nScreenWidth;
	int nScreenHeight;
	float fScreenRate;
	float fScreenUIRate;
	float fScreenWorldRate;

	GameFrameWork pkMainFrameWork;
	Transform kGlobalRoot;

	private GameClient()
	{
		kServerAddressList = new List<string>();
		kServerInfoList = new List<ServerInfo>();
		kDailyInfo = new DailyBonusInfo();

		InitClientInfo();
	}

	void InitClientInfo()
	{
		MemberID = 0L;
		CharID = 0L;
		CharUnique = 0;
		CharAuthKey = string.Empty;
		CountryCode = string.Empty;
		CashBuyKey = string.Empty;

		ServerID = 0;
		ChannelID = 0;
		Village = string.Empty;
		kServerAddressList.Clear();
		kServerInfoList.Clear();

		bOPModeCashShop = false;
		bOPModeBattleVS = false;
		bOPModeCashOpenAll = false;
		nOPModeDailyGoldRate = 100;
		nOPModeBattleExpRate = 100;
		nOPModeMonStatRate = 100;

		SetVSTeamMonKind(0, 0, 0, 0);

		kDailyInfo.Init();

		bGameDataLoadCompleted = false;
		bNeedChangeLanguage = false;
		bNewTopRankerEvent = false;
		bNoticeEnterVillage = false;
		bEventOnChar = false;
		bOptimize = false;

		// Starts at the layout's own size until the screen is read.
		nScreenWidth = 0;
		nScreenHeight = 0;
		fScreenRate = REFERENCE_WIDTH / REFERENCE_HEIGHT;
		fScreenUIRate = 1.0f;
		fScreenWorldRate = 1.0f;
	}

	//==================================================
	// Lifecycle (relayed by GameFrameWork)
	//==================================================
	public void Awake()
	{
		InitClientInfo();

		bOptimize = GkPlatform.IsMobile && SystemInfo.systemMemorySize < OPTIMIZE_MEMORY_SIZE;
		UpdateScreenRate();

		// GameProtocol.Start, right after this client's Start, hands the packet count set here to
		// the network process.
		TSingleton<GameProtocol>.Instance.Initialize();
		TSingleton<StageManager>.Instance.Initialize();
		TSingleton<GkPatchManager>.Instance.Initialize();
		TSingleton<GkATB_Manager>.Instance.Initialize();
		// Both fill tables that a second call would fill twice, so they run here once.
		TSingleton<GkGameDataManager>.Instance.Start();
		TSingleton<GkItemManager>.Instance.Initialize();
		TSingleton<GkCharManager>.Instance.Initialize();
		TSingleton<GkMapManager>.Instance.Initialize();
	}

	public void Start()
	{
		// Effects and sounds put their roots under the global root, which GameFrameWork sets after
		// Awake; the bundle loader and the audio listener are objects of the first scene.
		TSingleton<GkEffectManager>.Instance.Initialize();
		TSingleton<GkSoundManager>.Instance.Initialize();
		TSingleton<GkSoundManager>.Instance.Start();
		TSingleton<GkBundleManager>.Instance.Initialize();
		TSingleton<GkCharManager>.Instance.Start();
		TSingleton<GkMapManager>.Instance.Start();

		TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_INTRO);
	}

	public void Update()
	{
		UpdateScreenRate();

		TSingleton<StageManager>.Instance.Update();
		UpdateMyCharMove();
		// The battle acts on the characters before they load and move this frame, so a model that
		// just came up has run its Start (its HP bar takes its sizes there) when the battle first
		// reads it.
		TSingleton<GkBattleManager>.Instance.Update();
		TSingleton<GkCharManager>.Instance.Update();
		TSingleton<GkMapManager>.Instance.Update();
		TSingleton<GkItemManager>.Instance.Update();
		TSingleton<GkEffectManager>.Instance.Update();
		TSingleton<GkSoundManager>.Instance.Update();
		TSingleton<GkUIManager>.Instance.Update();
	}

	/// <summary>
	/// The player's own steering outside battle: the arrow keys (the "Horizontal" and "Vertical"
	/// axes) walk the character relative to the camera, and letting go stops it where it stands.
	/// </summary>
	void UpdateMyCharMove()
	{
		if (GkScene.IsBattleScene())
			return;

		GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if (pkMyChar == null || pkMyChar.IsReadyCharAction() == false)
			return;

		GkCharMove pkMove = pkMyChar.GetCharMove();
		if (Input.GetAxisRaw("Horizontal") != 0f || Input.GetAxisRaw("Vertical") != 0f)
			pkMove.KeyboardMove();
		else if (pkMove.IsKeyboardOrMouseMove())
			pkMove.MoveStop(true, false);
	}

	public void FixedUpdate()
	{
		TSingleton<GkCharManager>.Instance.FixedUpdate();
	}

	public void LateUpdate()
	{
		TSingleton<GkCharManager>.Instance.LateUpdate();
		TSingleton<GkEffectManager>.Instance.LateUpdate();
		TSingleton<GkSoundManager>.Instance.LateUpdate();
		TSingleton<GkBattleManager>.Instance.LateUpdate();

		// A click on a character is handled once in the frame it happens.
		bEventOnChar = false;
	}

	public void OnDestroy()
	{
		pkMainFrameWork = null;
		kGlobalRoot = null;
	}

	public void OnApplicationQuit()
	{
		PlayerPrefs.Save();
	}

	public void SetMainFrameWork(GameFrameWork framework)
	{
		pkMainFrameWork = framework;
	}

	/// <summary>
	/// The root object kept across scene loads (GameFrameWork's parent).
	/// </summary>
	public void SetGlobalRoot(Transform parent)
	{
		kGlobalRoot = parent;
	}

	/// <summary>
	/// Puts a root object under the global root, so it survives scene loads; without a global root
	/// the object itself is kept across loads.
	/// </summary>
	public void PutOnDontDestroyRoot(Transform root)
	{
		if (root == null)
			return;

		if (kGlobalRoot != null)
		{
			root.parent = kGlobalRoot;
		}
		else
		{
			UnityEngine.Object.DontDestroyOnLoad(root.gameObject);
		}
	}

	//==================================================
	// Server and channel
	//==================================================

	/// <summary>
	/// Notes an address that is asked for its server info. GameProtocol asks every address of the
	/// patch server list in one go; an address asked again starts a new round, so the channel
	/// entries of the last round are dropped and the answers rebuild them.
	/// </summary>
	public void AddServerInfo(string svrip)
	{
		if (kServerAddressList.Contains(svrip))
		{
			kServerAddressList.Clear();
			kServerInfoList.Clear();
		}

		kServerAddressList.Add(svrip);
	}

	/// <summary>
	/// Reads one connN entry of HTTP_GET_SERVERINFO_ACK: a ServerInfo as JSON (ip, sid, cid,
	/// usernum, curnum, eastnum, westnum, southnum, northnum, rtime). An empty entry is an unused
	/// slot; an entry for a known address replaces the old one.
	/// </summary>
	public void ParseServerInfo(string conn)
	{
		if (string.IsNullOrEmpty(conn))
			return;

		ServerInfo info = JsonUtility.FromJson<ServerInfo>(conn);
		if (info == null || string.IsNullOrEmpty(info.ip))
			return;

		int index = kServerInfoList.FindIndex(each => each.ip == info.ip);
		if (index >= 0)
		{
			kServerInfoList[index] = info;
		}
		else
		{
			kServerInfoList.Add(info);
		}
	}

	public int GetServerCount()
	{
		return kServerInfoList.Count;
	}

	/// <summary>
	/// Picks the channel of server nServerID to connect to: the last channel while it has room,
	/// else the channel with the fewest users that is not full. The village is the last one if
	/// that channel has room in it, else the one ServerInfo.ProperVillage balances to. False when
	/// every channel is full or none is known.
	/// </summary>
	public bool GetAvailableServer(int nServerID, string szChannelDomain, string szChannelVillage, ref string szServerDomain, ref string szServerVillage)
	{
		ServerInfo kSelect = null;

		foreach (ServerInfo info in kServerInfoList)
		{
			if (info.sid != nServerID || info.IsFull())
				continue;

			if (info.ip == szChannelDomain)
			{
				kSelect = info;
				break;
			}

			if (kSelect == null || info.curnum < kSelect.curnum)
			{
				kSelect = info;
			}
		}

		if (kSelect == null)
			return false;

		szServerDomain = kSelect.ip;
		szServerVillage = kSelect.ProperVillage(szChannelVillage);
		return true;
	}

	/// <summary>
	/// The channel ids of the current server, lowest first.
	/// </summary>
	public void GetChannelList(ref List<int> kChannelList)
	{
		kChannelList.Clear();
		foreach (ServerInfo info in kServerInfoList)
		{
			if (info.sid != ServerID)
				continue;

			if (kChannelList.Contains(info.cid) == false)
			{
				kChannelList.Add(info.cid);
			}
		}
		kChannelList.Sort();
	}

	/// <summary>
	/// The channel of the current server with that id, or null.
	/// </summary>
	public ServerInfo GetServerInfo(int channelid)
	{
		foreach (ServerInfo info in kServerInfoList)
		{
			if (info.sid == ServerID && info.cid == channelid)
				return info;
		}
		return null;
	}

	/// <summary>
	/// The channel at that address, or null.
	/// </summary>
	public ServerInfo GetServerInfo(string szServerDomain)
	{
		foreach (ServerInfo info in kServerInfoList)
		{
			if (info.ip == szServerDomain)
				return info;
		}
		return null;
	}

	/// <summary>
	/// Starts over from the system check, which reads the saved channel (LastChannelIP), asks the
	/// servers again and connects to the channel; the character is kept, so the login that follows
	/// only connects the socket again and goes back to the village.
	/// </summary>
	public void Reconnection()
	{
		TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_SYSTEM_CHECK);
	}

	/// <summary>
	/// Asks the socket server to end this session.
	/// </summary>
	public void SendDisconnect()
	{
		SOCKET_DISCONNECT_REQ req = new SOCKET_DISCONNECT_REQ();
		req.charunique = CharUnique;
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_DISCONNECT_REQ, req);
	}

	/// <summary>
	/// Signs the deleted account out: its saved login key and ids are dropped, the character is
	/// cleared and the client goes back to the login stage.
	/// </summary>
	public void SignOut()
	{
		PlayerPrefs.DeleteKey("LastLoginKey");

		MemberID = 0L;
		CharID = 0L;
		CharUnique = 0;
		CharAuthKey = string.Empty;
		CashBuyKey = string.Empty;

		TSingleton<GkCharManager>.Instance.InitAll();
		TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_LOGIN);
	}

	/// <summary>
	/// The village is named "east", "west", "south" or "north".
	/// </summary>
	public bool IsWesternVillage()
	{
		return Village == "west";
	}

	//==================================================
	// Op modes
	//==================================================
	public void SetOPModeCashShop(bool enable)		{ bOPModeCashShop = enable; }
	public bool GetOPModeCashShop()					{ return bOPModeCashShop; }
	public void SetOPModeBattleVS(bool enable)		{ bOPModeBattleVS = enable; }
	public bool GetOPModeBattleVS()					{ return bOPModeBattleVS; }
	public void SetOPModeCashOpenAll(bool enable)	{ bOPModeCashOpenAll = enable; }
	public bool GetOPModeCashOpenAll()				{ return bOPModeCashOpenAll; }
	public void SetOPModeDailyGoldRate(int rate)	{ nOPModeDailyGoldRate = rate; }
	public int GetOPModeDailyGoldRate()				{ return nOPModeDailyGoldRate; }
	public void SetOPModeBattleExpRate(int rate)	{ nOPModeBattleExpRate = rate; }
	public int GetOPModeBattleExpRate()				{ return nOPModeBattleExpRate; }
	public void SetOPModeMonStatRate(int rate)		{ nOPModeMonStatRate = rate; }

	//==================================================
	// VS team
	//==================================================
	public void SetVSTeamMonKind(int team1, int team1time, int team2, int team2time)
	{
		nVSTeamMonKind1 = team1;
		nVSTeamMonTime1 = team1time;
		nVSTeamMonKind2 = team2;
		nVSTeamMonTime2 = team2time;
	}

	public int GetVSTeamMonKind1()	{ return nVSTeamMonKind1; }
	public int GetVSTeamMonTime1()	{ return nVSTeamMonTime1; }
	public int GetVSTeamMonKind2()	{ return nVSTeamMonKind2; }
	public int GetVSTeamMonTime2()	{ return nVSTeamMonTime2; }

	//==================================================
	// Daily bonus and missions
	//==================================================
	public DailyBonusInfo GetDailyInfo()
	{
		return kDailyInfo;
	}

	public int GetDailyMissionData(eDailyMission mission)
	{
		return kDailyInfo.GetMissionData(mission);
	}

	/// <summary>
	/// Reads the mission goals and stay thresholds from the daily bonus table; needs the game data.
	/// </summary>
	public void SetDailyMissionInfo()
	{
		kDailyInfo.SetMissionCount();
	}

	/// <summary>
	/// Called with the server's day (YYYYMMDD) on every ping answer. A later day starts a new
	/// daily record: bonuses and missions are cleared, the goals read again and the stay clock
	/// restarted. An earlier day (the server's midnight is not the client's) changes nothing.
	/// </summary>
	public void RefreshDailyInfo(int dayid)
	{
		if (dayid <= kDailyInfo.DayID)
			return;

		kDailyInfo.Init();
		kDailyInfo.SetMissionCount();
		kDailyInfo.DayID = dayid;
		kDailyInfo.SetDailyBonus(eDailyBonus.DAYBONUS_STAY, -1, 0);
	}

	/// <summary>
	/// Shows the login bonus dialog when today's login bonus has not been taken yet.
	/// </summary>
	public void CheckLoginBonus()
	{
		if (kDailyInfo.GetBonusData(eDailyBonus.DAYBONUS_LOGIN) > 0)
			return;

		DailyBonusDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_DAILYBONUS_DLG) as DailyBonusDlg;
		if (dlg != null)
		{
			dlg.SetBonusInfo(eDailyBonus.DAYBONUS_LOGIN, 0);
		}
	}

	/// <summary>
	/// The time left until the weekly close of the stage battle, Monday 00:00 UTC (the stage
	/// battle stays closed until 08:00).
	/// </summary>
	public string GetWeeklyCloseTimeString()
	{
		DateTime now = DateTime.UtcNow;
		int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
		DateTime close = now.Date.AddDays(days);
		if (close <= now)
		{
			close = close.AddDays(7);
		}

		return ObvaTec.SPUtil.GetTimeStringForDate((close - now).TotalSeconds);
	}

	//==================================================
	// Flags
	//==================================================
	public void SetGameDataLoadCompleted(bool completed)	{ bGameDataLoadCompleted = completed; }
	public bool GetGameDataLoadCompleted()					{ return bGameDataLoadCompleted; }
	public void SetNeedChangeLanguage(bool need)			{ bNeedChangeLanguage = need; }
	public bool IsNeedChangeLanguage()						{ return bNeedChangeLanguage; }
	public void SetNewTopRankerEvent(bool shown)			{ bNewTopRankerEvent = shown; }
	public bool IsNewTopRankerEvent()						{ return bNewTopRankerEvent; }
	public void SetNoticeEnterVillage(bool sent)			{ bNoticeEnterVillage = sent; }
	public bool IsNoticeEnterVillage()						{ return bNoticeEnterVillage; }

	public bool IsOptimize()
	{
		return bOptimize;
	}

	/// <summary>
	/// Set by a character that handled a click; cleared at the end of the frame.
	/// </summary>
	public void SetEventOnChar(bool handled)
	{
		bEventOnChar = handled;
	}

	public bool IsEventOnChar()
	{
		return bEventOnChar;
	}

	/// <summary>
	/// True while a click or tap on the UI is going on, so a dialog shown now was opened by the
	/// player.
	/// </summary>
	public bool IsEventOnUI()
	{
		if (Input.GetMouseButtonDown(0) == false && Input.GetMouseButtonUp(0) == false)
			return false;

		return TSingleton<GkUIManager>.Instance.IsPointerOverUIObject();
	}

	/// <summary>
	/// Starts the slow motion of a cleared boss area.
	/// </summary>
	public void SetGameSlowMotion()
	{
		if (pkMainFrameWork != null)
		{
			pkMainFrameWork.SetSlowMotion(1.0f);
		}
	}

	//==================================================
	// Screen
	//==================================================
	void UpdateScreenRate()
	{
		int width = Screen.width;
		int height = Screen.height;
		if (width == nScreenWidth && height == nScreenHeight)
			return;

		nScreenWidth = width;
		nScreenHeight = height;
		if (width <= 0 || height <= 0)
			return;

		// Width over height.
		fScreenRate = (float)width / (float)height;
		// The layout's height over 720 when its width is kept at 1280: above 1 on screens
		// narrower than 16:9, below 1 on wider ones.
		fScreenUIRate = (REFERENCE_WIDTH / REFERENCE_HEIGHT) / fScreenRate;
		// Screen pixels per layout unit: the layout keeps its width, or on a wide screen its
		// height (CheckUIResolution).
		fScreenWorldRate = Mathf.Min(width / REFERENCE_WIDTH, height / REFERENCE_HEIGHT);
	}

	public float GetScreenRate()
	{
		return fScreenRate;
	}

	public float GetScreenUIRate()
	{
		return fScreenUIRate;
	}

	public float GetScreenWorldRate()
	{
		return fScreenWorldRate;
	}

	/// <summary>
	/// True when the screen is wider than 16:9 (a little tolerance keeps 1366 x 768 at 16:9).
	/// </summary>
	public bool IsWideScreen()
	{
		return fScreenRate > (REFERENCE_WIDTH / REFERENCE_HEIGHT) + 0.01f;
	}

	/// <summary>
	/// Fits a UI root to a wide screen: its canvases keep the 720 height and gain width, instead
	/// of keeping the 1280 width and losing height.
	/// </summary>
	public void CheckUIResolution(GameObject goUI)
	{
		if (goUI == null)
			return;

		CanvasScaler[] scalers = goUI.GetComponentsInChildren<CanvasScaler>(true);
		foreach (CanvasScaler scaler in scalers)
		{
			scaler.matchWidthOrHeight = 1.0f;
		}
	}

	/// <summary>
	/// The ground point below x, z: a ray straight down onto the map colliders (layer "Map").
	/// Where no ground is hit the point keeps height 0.
	/// </summary>
	public Vector3 GetRaycastPos(float x, float z)
	{
		Vector3 pos = new Vector3(x, 0.0f, z);

		int layer = LayerMask.NameToLayer("Map");
		int layermask = (layer >= 0) ? (1 << layer) : ~0;

		RaycastHit hit;
		if (Physics.Raycast(new Vector3(x, RAYCAST_HEIGHT, z), Vector3.down, out hit, RAYCAST_HEIGHT * 2.0f, layermask))
		{
			pos = hit.point;
		}

		return pos;
	}
}
