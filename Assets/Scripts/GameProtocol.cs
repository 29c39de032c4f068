/*
 * Wraps a network process object in a singleton that builds the HTTP and socket URLs, sends
 * packets over HTTP or Socket.IO, and dispatches received JSON packets to handler methods by name.
 * Each Update drains up to nProcessPacketNum received packets. Each packet whose data starts with
 * '{' goes through reflection to a public static Recv_ method on ReceivePacketProc. Initialize
 * must run before Start and before any connect call, because SetConnectInfo writes to the socket
 * component fetched there. FixedUpdate sends a ping every 20 seconds once the connection is
 * enabled and the socket is open. LateUpdate polls the server connection and shows a reconnect
 * dialog when a failure persists.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using SocketIO;
using SPPacket;
using CallaNo;
using PrivaRa;
using RalviLia;

// 게임 서버 프로토콜 처리 클래스
// NetworkProcess에서 recv한 결과를 처리한다.
// 이 클래스는 서버처럼 큐를 돌리지 않고, 바로 처리한다.

public class GameProtocol : TSingleton<GameProtocol>
{	
	/// <summary>
	/// Stays INIT until the first open callback; FixedUpdate pings only while it is OPEN.
	/// </summary>
	enum eSockettStatus
	{
		INIT,
		OPEN,
		CLOSE
	}

	private GkNetworkProcess kNetworkProcess;
	private SocketIOComponent pkSocketIO = null;
	/// <summary>
	/// Number of packet slots read per NetworkUpdate; Start also hands it to the network process.
	/// </summary>
	private int nProcessPacketNum;
	/// <summary>
	/// The packet being dispatched, shared by NetworkUpdate and ReceivePacketMapping and reset to
	/// null after each one.
	/// </summary>
	private GkNetworkPacketInfo pkReceivedPacketInfo;

	private string szHttpURL = "http://127.0.0.1:9410";
	private string szSocketURL = "ws://127.0.0.1:9410";
	private bool bSecureConnect;
	private bool bPrepareServerInfo;
	private bool bEnableServerConnection;
	private eSockettStatus eConnectState;

	private string szAuthKey;

	/// <summary>
	/// fPingTimer is the realtime when the next ping is due, fPingReqTime is when the last ping
	/// went out, and fLastPingTime is the averaged round trip.
	/// </summary>
	private float fPingTimer;
	private float fPingReqTime;
	private float fLastPingTime;
	private long nServerTime;

	/// <summary>
	/// Seconds left until LateUpdate's next connection check; bServerConnCheck records that the
	/// previous check already failed.
	/// </summary>
	private float fConnectCheckTime;
	private bool bServerConnCheck;

	private GameProtocol()
	{
		kNetworkProcess = new GkNetworkProcess();
		pkSocketIO = null;
	}

	public bool Initialize()
	{
		kNetworkProcess.Init();
		pkSocketIO = kNetworkProcess.GetSocketIO();

		nProcessPacketNum = 10;

		pkReceivedPacketInfo = null;

		bSecureConnect = false;
		bPrepareServerInfo = false;
		bEnableServerConnection = false;
		eConnectState = eSockettStatus.INIT;

		szAuthKey = string.Empty;

		// Makes the first ping due as soon as FixedUpdate lets pings through.
		fPingTimer = Time.realtimeSinceStartup;
		fPingReqTime = 0.0f;
		fLastPingTime = 0.0f;
		nServerTime = 0;

		fConnectCheckTime = 1.0f;
		bServerConnCheck = false;

		return true;
	}

	public void Awake()
	{
	}

	// Use this for initialization
	public void Start()
	{
		// Reads nProcessPacketNum, which is only set in Initialize, so Initialize must be called
		// before Start.
		if (kNetworkProcess != null)
		{
			kNetworkProcess.SetProcessCount(nProcessPacketNum);
		}
	}

	// Update is called once per frame
	public void Update()
	{
		NetworkUpdate();
	}

	public void FixedUpdate()
	{
		// 서버와 연결을 할 수 있는 상황이 아니면 스킵
		if (bEnableServerConnection == false)
		{
			return;
		}

		if (eConnectState != eSockettStatus.OPEN)
		{
			return;
		}

		float nowtiem = Time.realtimeSinceStartup;

		if (nowtiem > fPingTimer)
		{
			int charunique = TSingleton<GameClient>.Instance.CharUnique;
			// No ping is sent without a character, but the timer below still moves on, so the next
			// try comes 20 seconds later.
			if (charunique > 0)
			{
				// 서버에 Ping을 보낸다.
				SOCKET_PING_TIMER_REQ pkPingReqPacket = new SOCKET_PING_TIMER_REQ();
				pkPingReqPacket.charunique = charunique;
				SendPacket(PID.eSOCKET_PacketID.SOCKET_PING_TIMER_REQ, pkPingReqPacket);
				fPingReqTime = nowtiem;
			}

			// 다음 체크 타임을 세팅한다.
			fPingTimer = nowtiem + 20.0f;
		}
	}

	public void LateUpdate()
	{
		if (bEnableServerConnection == false)
		{
			return;
		}

		// Connection checks run only in scenes ordered at or after MAIN.
		if (GkScene.CurScene < eSCENE.MAIN)
		{
			return;
		}

		fConnectCheckTime -= Time.deltaTime;
		if(fConnectCheckTime < 0.0f)
		{
			// Trace: the first failed check sets bServerConnCheck. If the next check still fails,
			// the dialog opens and battle is stopped. A successful check clears the flag.
			if(kNetworkProcess.IsServerConnected() == false)
			{
				if (bServerConnCheck == true)
				{
					MessageBoxDlg pkDlg = TSingleton<GkUIManager>.Instance.GetMessageBoxDlg();
					if (pkDlg != null && pkDlg.IsShow() == false)
					{
						string txt = TSingleton<GkTextManager>.Instance.GetTextFromUI("serverconnfail");
						// Case 1001 means the process reports a connection but not a server
						// connection; Case 1003 means neither.
						if (kNetworkProcess.IsConnected() == true)
						{
							txt += "\r\n(Case 1001)";
						}
						else
						{
							txt += "\r\n(Case 1003)";
						}

						TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(txt, eUIButtonEvent.UIBTNEVENT_RECONNECT);
					}
					TSingleton<GkBattleManager>.Instance.SetBattleStatus(false);
				}
				else
				{
					fConnectCheckTime = 20.0f;
					bServerConnCheck = true;
				}
			}
			else
			{
				bServerConnCheck = false;
			}

			// Every check, passing or failing, schedules the next one 5 seconds later.
			fConnectCheckTime = 5.0f;
		}
	}

	// 종료시 모든 Thread를 종료한다.
	public void OnDestroy()
	{
		if (kNetworkProcess != null)
		{
			kNetworkProcess.OnDestroy();
		}
	}

	// 종료시 모든 Thread를 종료한다.
	public void OnApplicationQuit()
	{
		if (kNetworkProcess != null)
		{
			kNetworkProcess.OnApplicationQuit();
		}
	}

	// 초기화
	// 서버와의 연결을 시작하는 함수
	public void InitServerConnect(bool secure)
	{
		bSecureConnect = secure;
		string svrip = TSingleton<GkPatchManager>.Instance.GetServerIP();
		SetConnectInfo(svrip, true);

	}

	public void SetConnectInfo(string domain, bool checkconnect)
	{
		if (bSecureConnect == false)
		{
			szHttpURL = "http://";
			szSocketURL = "ws://";
		}
		else
		{
			szHttpURL = "https://";
			szSocketURL = "wss://";
		}

		if (domain.Contains(":") == false)
		{
			szHttpURL += domain;
			szSocketURL += domain;

			szHttpURL += ":" + 9410.ToString();
			szSocketURL += ":" + 9410.ToString();
		}
		else
		{
			szHttpURL += domain;
			szSocketURL += domain;
		}
		
		szSocketURL += "/socket.io/?EIO=3&transport=websocket";

		// Requires Initialize to have fetched the socket component; otherwise this throws on null.
		pkSocketIO.url = szSocketURL;
		pkSocketIO.autoConnect = true;
		pkSocketIO.reconnectDelay = 5;
		pkSocketIO.ackExpirationTime = 30.0f;
		pkSocketIO.pingInterval = 25.0f;
		pkSocketIO.pingTimeout = 60.0f;

		if (checkconnect == true)
		{
			CheckServerConnect();
		}
	}

	/// <summary>
	/// Each pass overwrites both URLs, and SendPacket joins szHttpURL when it is called. Each
	/// server-info request therefore goes to its own server, and afterwards the URLs point at the
	/// last server. bPrepareServerInfo stays false until SetPreparedServerInfo is called.
	/// </summary>
	public void InitServerConnectAll(bool secure)
	{
		bSecureConnect = secure;
		bPrepareServerInfo = false;
		int svrnums = TSingleton<GkPatchManager>.Instance.GetServerNum();
		string svrip = string.Empty;

		for (int i = 0; i < svrnums; ++i)
		{
			svrip = TSingleton<GkPatchManager>.Instance.GetServerIP(i);

			SetConnectInfo(svrip, false);

			TSingleton<GameClient>.Instance.AddServerInfo(svrip);

			RequestServerInfo(svrip);
		}
	}

	private void RequestServerInfo(string domain)
	{
		HTTP_GET_SERVERINFO_REQ pkReq = new HTTP_GET_SERVERINFO_REQ();
		pkReq.ip = domain;
		SendPacket(SPPacket.PID.eHTTP_PacketID.HTTP_GET_SERVERINFO_REQ, pkReq);
	}

	private void CheckServerConnect()
	{
		HTTP_CHECKCONN_REQ pkReq = new HTTP_CHECKCONN_REQ();
		pkReq.language = GkSystemInformation.szLanguage;
		pkReq.svcode = GkSystemInformation.szServiceCode;
		pkReq.appver = GkSystemInformation.szAppVersion;
		pkReq.patchver = TSingleton<GkSystemInformation>.Instance.GetLastPatchedVersion();

		SendPacket(SPPacket.PID.eHTTP_PacketID.HTTP_CHECKCONN_REQ, pkReq);
	}

	// 로그인시 받은 AuthKey를 세팅해준다.
	private void SetAuthKey(string authkey)
	{
		szAuthKey = authkey;
	}

	public void SetSocketConnectInfo()
	{
		// Passes the stored auth key, so SetServerConnection must have set it before this is
		// called.
		kNetworkProcess.SocketStart(szAuthKey, ReceiveSocketOpen, ReceiveSocketClose);
	}

	public void SetPreparedServerInfo()
	{
		bPrepareServerInfo = true;
	}

	public bool IsPreparedServerInfo()
	{
		return bPrepareServerInfo;
	}

	// 서버에 접속 가능상태 True가 들어왔을 경우에(Auth응답 및 에러체크) 서버에 접근 가능하다.
	// 못할때는 False.
	public void SetServerConnection(bool enabled, string authkey)
	{
		// The key is stored even when enabled is false.
		SetAuthKey(authkey);
		bEnableServerConnection = enabled;
	}

	public bool IsEnableServerConnection()
	{ 
		return bEnableServerConnection;
	}

	//=====================================================================================
	// Server 연결부
	//=====================================================================================

	// NetworkProcess에서 수신한 처리들을 이곳에서 처리한다.
	private void NetworkUpdate()
	{
		// Packets are read only when the process reports new data. The loop stops at the first
		// empty slot, and the slots are cleared after the loop.
		if(kNetworkProcess.UpdateProcess() == true)
		{
			for (int i = 0; i < nProcessPacketNum; ++i)
			{
				pkReceivedPacketInfo = kNetworkProcess.GetPacketInfo(i);
				if (pkReceivedPacketInfo == null)
				{
					break;
				}

				// Data that does not start with '{' is logged and not dispatched.
				if (pkReceivedPacketInfo.szPacketData.Length > 0 && pkReceivedPacketInfo.szPacketData[0] == '{')
				{
					ReceivePacketMapping();
				}
				else
				{
					Debug.LogWarning("ReceivedPacketInfo : " + pkReceivedPacketInfo.szPacketData);
				}
			}

			kNetworkProcess.InitPacketInfo();
		}
	}

	public void SendPacket(PID.eHTTP_PacketID ePacketID, System.Object pkObject, eHTTP_Method method, string suburl)
	{
		kNetworkProcess.SendHttpPacket((int)ePacketID, ePacketID.ToString(), pkObject, szHttpURL + suburl, method.ToString());
	}

	public void SendPacket(PID.eHTTP_PacketID ePacketID, System.Object pkObject)
	{
		kNetworkProcess.SendHttpPacket((int)ePacketID, ePacketID.ToString(), pkObject, szHttpURL + "/users/packetproc", eHTTP_Method.POST.ToString());
	}

	public void SendPacket(PID.eSOCKET_PacketID ePacketID, System.Object pkObject)
	{
		kNetworkProcess.SendSocketPacket((int)ePacketID, ePacketID.ToString(), pkObject);
	}

	public void SendMessage(PID.eSOCKET_PacketID ePacketID, System.Object pkObject)
	{
		kNetworkProcess.SendSocketMessage((int)ePacketID, ePacketID.ToString(), pkObject);
	}

	// 받은 패킷을 처리해 주는 곳으로 이동시킨다.
	private void ReceivePacketMapping()
	{
		try
		{
			if (pkReceivedPacketInfo == null)
			{
				return;
			}

			int id = pkReceivedPacketInfo.GetPacketID();
			string name = pkReceivedPacketInfo.GetPacketName();

			// 응답이 없는 패킷의 경우 추가된 REQ를 빼고 처리한다.
			if (id > 0 && name.Contains("_REQ") == true)
			{
				++id;

				if (pkReceivedPacketInfo.IsHttpPacket() == true)
				{
					name = System.Enum.GetName(typeof(PID.eHTTP_PacketID), id);
				}
				else
				{
					name = System.Enum.GetName(typeof(PID.eSOCKET_PacketID), id);
				}
			}

			string recvMethodName = "Recv_" + name;
			// Only public methods are found, and Invoke gets a null target, so handlers must be
			// static. The JSON is read into the type SPPacket.<name>, and any exception here is
			// caught and logged.
			MethodInfo pkInfo = typeof(ReceivePacketProc).GetMethod(recvMethodName);
			if(pkInfo != null)
			{
				object pkObject = JsonUtility.FromJson(pkReceivedPacketInfo.szPacketData, System.Type.GetType("SPPacket." + name));

				object[] args = { pkObject };
				pkInfo.Invoke(null, args);
			}
			else
			{
				Debug.LogWarning("Cannot find Method : " + recvMethodName);
			}		
		}
		catch(System.Exception e)
		{
			Debug.LogWarning("ReceivePacket Exception : " + e.ToString());
		}

		// Cleared on every path, including after an exception.
		pkReceivedPacketInfo = null;
	}

	private void ReceiveSocketOpen(SocketIOEvent e)
	{
		UnityEngine.Debug.Log("Server Connected: " + e.name + " " + e.data);

		// When the socket opens, the auth key is sent to request a socket id, and marking OPEN
		// then allows pings.
		SOCKET_GET_SOCKETID_REQ pkReqPacket = new SOCKET_GET_SOCKETID_REQ();
		pkReqPacket.authkey = szAuthKey;
		SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_GET_SOCKETID_REQ, pkReqPacket);

		eConnectState = eSockettStatus.OPEN;
	}

	private void ReceiveSocketClose(SocketIOEvent e)
	{
		UnityEngine.Debug.Log("Server Closed: " + e.name + " " + e.data);

		eConnectState = eSockettStatus.CLOSE;
		// Moves LateUpdate's next connection check to 0.2 seconds after the socket closes.
		fConnectCheckTime = 0.2f;
	}
	
	private void ShowNoticeConnectFail()
	{
		string txt = TSingleton<GkTextManager>.Instance.GetTextFromUI("serverconnfail");
		txt += "\n(Case 1002)";
		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(txt, eUIButtonEvent.UIBTNEVENT_RECONNECT);

		TSingleton<GkBattleManager>.Instance.SetBattleStatus(false);
	}

	public void SetReceivedPingTimer(long servertime)
	{
		// Averages the new round trip with the previous value. Trace: previous 0.1 and round trip
		// 0.3 give 0.2. Because it starts at 0, the first result is half the first round trip.
		fLastPingTime = (fLastPingTime + (Time.realtimeSinceStartup - fPingReqTime)) / 2.0f;
		nServerTime = servertime;
	}

	public float GetPingTime()
	{
		return fLastPingTime;
	}

	public long GetServerTime()
	{ 
		return nServerTime;
	}

}
