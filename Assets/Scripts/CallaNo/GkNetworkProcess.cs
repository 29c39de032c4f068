using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

namespace CallaNo
{
    //------------------------------------------------------------------------------------
    /// \brief 네트워크 프로세스 클래스
    /// <summary>
    /// 네트워크 프로세스 클래스
    /// </summary>
    //------------------------------------------------------------------------------------
    public class GkNetworkProcess
    {
        //--------------------------------------------------------------------------------
        // private member variable
        //--------------------------------------------------------------------------------
        private GkNetworkPacketCollect              kSendPacketCollect;             // 송신 패킷 콜렉트
        private GkNetworkPacketCollect              kSendMessageCollect;            // 송신 메시지 콜렉트
        private GkNetworkPacketCollect              kReceivePacketCollect;          // 수신 패킷 콜렉트
        private GkNetworkWeb                        pkNetworkWeb;                   // 네트워크 웹
        private SocketIO.SocketIOComponent          kSocketIO;                      // 소켓 통신

        /// <summary>
        /// Upper bound on received packets handed out per UpdateProcess call. After SetProcessCount
        /// it is also the length of kPacketInfo.
        /// </summary>
        private int                                 nPacketProcessCount;            // 패킷 처리 건수
        /// <summary>
        /// Number of kPacketInfo entries filled by the latest UpdateProcess. GetPacketInfo rejects
        /// any index at or above it.
        /// </summary>
        private int                                 nReturnPacketCount;             // 리턴 패킷 건수
        /// <summary>
        /// Null until SetProcessCount is called. While null, UpdateProcess hands out nothing and
        /// received packets stay queued.
        /// </summary>
        private GkNetworkPacketInfo[]               kPacketInfo;                    // 패킷 정보

        /// <summary>
        /// Set only by the "open" event and cleared by "close", OnDestroy and OnApplicationQuit.
        /// UpdateProcess leaves the socket untouched while it is false.
        /// </summary>
        private bool                                bOpenSocketIO;                  // 소켓이 열렸는지 유무

        private SocketEvent                         deSocketOpenEvent;              // 소켓의 Open 이벤트
        private SocketEvent                         deSocketCloseEvent;             // 소켓의 Close 이벤트

        /// <summary>
        /// Reused for every emit and refilled from the send queues, so no new info object is
        /// allocated per packet. Both are null after Close.
        /// </summary>
        private GkNetworkPacketInfo                 kSendSocketPacket;              // 소켓 패킷 전송용
        private GkNetworkPacketInfo                 kSendSocketMessage;             // 소켓 메시지 전송용

        //--------------------------------------------------------------------------------
        // 생성자
        public GkNetworkProcess()
        {
            kSendPacketCollect                      = new GkNetworkPacketCollect();
            kSendMessageCollect                     = new GkNetworkPacketCollect();
            kReceivePacketCollect                   = new GkNetworkPacketCollect();
            kSocketIO                               = new SocketIO.SocketIOComponent();

            kSendSocketPacket                       = new GkNetworkPacketInfo();
            kSendSocketMessage                      = new GkNetworkPacketInfo();
        }

        //--------------------------------------------------------------------------------
        /// \brief 초기화
        /// <summary>
        /// 초기화
        /// <para>초기화
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void Init()
        {
            if (kSendPacketCollect != null)
            {
                kSendPacketCollect.Init();
            }
            if (kSendMessageCollect != null)
            {
                kSendMessageCollect.Init();
            }
            if (kReceivePacketCollect != null)
            {
                kReceivePacketCollect.Init();
            }
            // 네트워크 웹
            if (pkNetworkWeb != null)
            {
                // pkNetworkWeb is overwritten by each HTTP request, so only the most recent
                // request object is disposed here. Earlier ones are released when their response
                // arrives.
                pkNetworkWeb.Dispose();
                pkNetworkWeb = null;
            }
            // kPacketInfo is not reallocated here. The array keeps its previous length while the
            // count drops back to 1 until SetProcessCount runs again.
            nPacketProcessCount                     = 1;
            nReturnPacketCount                      = 0;
        }

        /// <summary>
        /// Init runs first, so the queues are cleared and any held web request is released before
        /// the socket goes. Afterwards kSocketIO and both send buffers are null, and SocketStart
        /// and the socket send steps dereference them.
        /// </summary>
        public void Close()
        {
            Init();

            if (kSocketIO != null)
            {
                kSocketIO.Close();
                kSocketIO = null;
            }

            kSendSocketPacket = null;
            kSendSocketMessage = null;
        }

        //--------------------------------------------------------------------------------
        /// \brief 소켓 IO 얻기
        /// <summary>
        /// 소켓 IO 얻기
        /// <para>소켓 IO 얻기
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public SocketIO.SocketIOComponent GetSocketIO()
        {
            return kSocketIO;
        }

        //--------------------------------------------------------------------------------
        /// \brief 소켓이 연결되었는가
        /// <summary>
        /// 소켓이 연결되었는가
        /// <para>소켓이 연결되었는가
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public bool IsConnected()
        {
            // Needs both the component's connection state and the flag set by the "open" event.
            // Any null kSocketIO throws here.
            return kSocketIO.IsConnected & bOpenSocketIO;
        }

        /// <summary>
        /// Also requires the underlying socket to report a connection, which the component state
        /// alone may not reflect.
        /// </summary>
        public bool IsServerConnected()
        {
            if (kSocketIO.socket.IsConnected == false)
                return false;

            return IsConnected();
        }

        //--------------------------------------------------------------------------------
        /// \brief 패킷 처리건수 설정
        /// <summary>
        /// 패킷 처리건수 설정
        /// <para>패킷 처리건수 설정
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void SetProcessCount(int procnum)
        {
            // A fresh array is allocated on every call, discarding the previous entries. A
            // negative procnum throws on allocation. Zero gives an empty array, and then no
            // packets are handed out.
            nPacketProcessCount         = procnum;
            kPacketInfo                 = new GkNetworkPacketInfo[nPacketProcessCount];

            for (int i = 0; i < nPacketProcessCount; ++i)
            {
                if (kPacketInfo[i] == null)
                {
                    kPacketInfo[i]      = new GkNetworkPacketInfo();
                }
            }
        }

        //--------------------------------------------------------------------------------
        /// \brief 소켓 시작
        /// <summary>
        /// 소켓 시작
        /// <para>소켓 시작
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void SocketStart(string authkey, SocketEvent onOpenFunc, SocketEvent onCloseFunc)
        {
            // Handlers and the authkey header are set before Start.
            kSocketIO.Awake();
            kSocketIO.On("open", SocketOpen);
            kSocketIO.On("SMessage", SocketMessage);
            kSocketIO.On("SPacket", SocketPacket);
            kSocketIO.On("error", SocketError);
            kSocketIO.On("close", SocketClose);

            kSocketIO.SetHeader("authkey", authkey);

            kSocketIO.Start();

            // These are stored after Start. SocketOpen and SocketClose call whichever delegate is
            // stored when the event is handled.
            deSocketOpenEvent           = onOpenFunc;
            deSocketCloseEvent          = onCloseFunc;
        }

        //--------------------------------------------------------------------------------
        /// \brief HTTP 패킷 보내기
        /// <summary>
        /// HTTP 패킷 보내기
        /// <para>HTTP 패킷 보내기
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void SendHttpPacket(int packetid, string packetname, object pkObject, string url, string method)
        {
            // HTTP requests are sent at once rather than queued, unlike socket sends, which wait
            // for UpdateProcess.
            string szPacket                 = JsonUtility.ToJson(pkObject);

            GkPacketHeader pkHeader         = new GkPacketHeader();
            pkHeader.SetHeaderInfo(eNetworkPacketType.HTTP, packetid, packetname);

            RequestPacketAsync(url, method, szPacket, pkHeader);
        }

        //--------------------------------------------------------------------------------
        /// \brief Socket 패킷 보내기
        /// <summary>
        /// Socket 패킷 보내기
        /// <para>Socket 패킷 보내기
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void SendSocketPacket(int packetnum, string packetname, object pkObject)
        {
            // Only queued here. UpdateProcess emits it as "CPacket" once the socket is open and
            // connected.
            string szPacket                 = JsonUtility.ToJson(pkObject);
            
            GkPacketHeader pkHeader         = new GkPacketHeader();
            pkHeader.ePacketType            = eNetworkPacketType.SOCKET;
            pkHeader.nPacketID              = packetnum;
            pkHeader.szPacketName           = packetname;

            kSendPacketCollect.AddPacket(pkHeader, szPacket);
        }

        /// <summary>
        /// Uses its own queue. UpdateProcess emits at most one message per call as "CMessage".
        /// </summary>
        public void SendSocketMessage(int packetnum, string packetname, object pkObject)
        {
            string szPacket = JsonUtility.ToJson(pkObject);

            GkPacketHeader pkHeader = new GkPacketHeader();
            pkHeader.ePacketType = eNetworkPacketType.SOCKET;
            pkHeader.nPacketID = packetnum;
            pkHeader.szPacketName = packetname;

            kSendMessageCollect.AddPacket(pkHeader, szPacket);
        }

        //--------------------------------------------------------------------------------
        /// \brief HTTP & HTTPS 패킷 비동기 요청하기
        /// <summary>
        /// HTTP & HTTPS 패킷 비동기 요청하기
        /// <para>HTTP & HTTPS 패킷 비동기 요청하기
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        private void RequestPacketAsync(string url, string method, string packetdata, GkPacketHeader headerinfo)
        {
            // A new web object is created for every request, so several requests can be in flight
            // at once.
            pkNetworkWeb          = GkNetworkWeb.Create();

            // ServerCertificateValidationCallback is process-wide and static. One handler is added
            // per request and removed in ResponsePacketAsync, so each stays registered until its
            // response arrives.
            ServicePointManager.ServerCertificateValidationCallback += pkNetworkWeb.SSLCertificateValidationCallback;

            // Body shape is {"PID":id,"PNAME":name,"PDATA":{...}}. PDATA is the packet JSON parsed
            // and embedded as an object, not a quoted string.
            JSONObject pkJson               = JSONObject.Create();
            pkJson.AddField("PID", headerinfo.nPacketID);
            pkJson.AddField("PNAME", headerinfo.szPacketName);
            pkJson.AddField("PDATA", JSONObject.Create(packetdata));
            pkNetworkWeb.UploadStringAsync(url, method, pkJson.ToString(), headerinfo, ResponsePacketAsync);
        }

        //--------------------------------------------------------------------------------
        /// \brief Socket 패킷 비동기 요청하기
        /// <summary>
        /// Socket 패킷 비동기 요청하기
        /// <para>Socket 패킷 비동기 요청하기
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        private void RequestPacketSocket()
        {
            // Clears the reused buffer before refilling it. An empty queue returns without
            // emitting anything.
            kSendSocketPacket.Init();
            if( !kSendPacketCollect.GetFirstPacket(ref kSendSocketPacket) )
            {
                return;
            }

            JSONObject pkJson               = JSONObject.Create();
            pkJson.AddField("PID", kSendSocketPacket.kHeader.nPacketID);
            pkJson.AddField("PNAME", kSendSocketPacket.kHeader.szPacketName);
            pkJson.AddField("PDATA", JSONObject.Create(kSendSocketPacket.szPacketData));

            kSocketIO.Emit("CPacket", pkJson);
        }

        private void RequestMessageSocket()
        {
            kSendSocketMessage.Init();
            if (!kSendMessageCollect.GetFirstPacket(ref kSendSocketMessage))
            {
                return;
            }

            JSONObject pkJson = JSONObject.Create();
            pkJson.AddField("PID", kSendSocketMessage.kHeader.nPacketID);
            pkJson.AddField("PNAME", kSendSocketMessage.kHeader.szPacketName);
            pkJson.AddField("PDATA", JSONObject.Create(kSendSocketMessage.szPacketData));

            kSocketIO.Emit("CMessage", pkJson);
        }

        //--------------------------------------------------------------------------------
        /// \brief HTTP & HTTPS 패킷 비동기 응답받기
        /// <summary>
        /// HTTP & HTTPS 패킷 비동기 응답받기
        /// <para>HTTP & HTTPS 패킷 비동기 응답받기
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        private void ResponsePacketAsync(object sender, UploadStringCompletedEventArgs e)
        {
            // UserState is the header passed to UploadStringAsync, so error packets are tagged
            // with the request that produced them.
            GkPacketHeader pkHeaderInfo     = (GkPacketHeader)e.UserState;
            JSONObject pkJson;

            try
            {
                // Cancellation, transport errors and parse exceptions all become error packets in
                // the receive queue, so every request yields a reply.
                if (e.Cancelled)
                {
                    ErrorPacket(pkHeaderInfo, TelviNex.eSERVER_RESULT.RESULT_CANCELCONN, "Cancelled connection");
                }
                else if (e.Error != null)
                {
                    Debug.LogWarning("PacketAsyncError : " + e.Error.Message);
                    ErrorPacket(pkHeaderInfo, TelviNex.eSERVER_RESULT.RESULT_FAILEDCONN, "Failed connection");
                }
                else
                {
                    // e.Result is read only when the request was neither cancelled nor failed,
                    // because WebClient throws on Result otherwise.
                    pkJson          = JSONObject.Create(e.Result);
                    kReceivePacketCollect.AddPacket(eNetworkPacketType.HTTP, pkJson);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning(string.Format("ResponsePacketAsync Exception : {0}", ex.ToString()));
                ErrorPacket(pkHeaderInfo, TelviNex.eSERVER_RESULT.RESULT_ERROR, "System Exception");
            }

            // GkNetworkWeb passes itself as sender, which lets this undo the += from
            // RequestPacketAsync. The handler is removed before the object is disposed.
            GkNetworkWeb pkNetWeb = sender as GkNetworkWeb;
            if (pkNetWeb != null)
            {
                ServicePointManager.ServerCertificateValidationCallback -= pkNetWeb.SSLCertificateValidationCallback;
                pkNetWeb.Dispose();
                pkNetWeb = null;
            }
        }

        private void ErrorPacket(GkPacketHeader headerinfo, TelviNex.eSERVER_RESULT result, string errormsg)
        {
            // errormsg is concatenated without escaping, so it must not contain quotes or
            // backslashes. The code is sent as a quoted string: a result of value 7 gives
            // {"result":"7","errormsg":"Failed connection"}.
            string szErrorPacket            = "{\"result\":\"" + (int)result + "\",\"errormsg\":\"" + errormsg + "\"}";
            kReceivePacketCollect.AddPacket(headerinfo, szErrorPacket);


            Debug.LogWarning("Result Error : " + szErrorPacket);
        }

        //--------------------------------------------------------------------------------
        /// \brief 패킷의 입출력을 위한 프로세스를 수행한다.
        /// <summary>
        /// 패킷의 입출력을 위한 프로세스를 수행한다.
        /// <para>패킷의 입출력을 위한 프로세스를 수행한다.
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public bool UpdateProcess()
        {
            // Sending waits for the "open" event. kSocketIO.Update still runs while the flag is
            // set, even if IsConnected is false.
            if (bOpenSocketIO)
            {
                if (IsConnected())
                {
                    if (kSendPacketCollect.CurrentPacketCount() > 0)
                    {
                        // At most 5 queued packets per call. Extra attempts on an empty queue emit
                        // nothing.
                        for (int i = 0; i < 5; ++i)
                            RequestPacketSocket();
                        
                    }

                    RequestMessageSocket();
                }

                kSocketIO.Update();
            }

            // Reset on every call, so GetPacketInfo never returns entries left over from an
            // earlier update.
            nReturnPacketCount          = 0;

            if (kPacketInfo != null && kReceivePacketCollect.CurrentPacketCount() > 0)
            {
                // Asks for up to nPacketProcessCount packets. The returned count becomes the valid
                // index range for GetPacketInfo.
                nReturnPacketCount      = kReceivePacketCollect.GetPacketByCount(nPacketProcessCount, ref kPacketInfo);

                if (nReturnPacketCount > 0)
                {
                    return true;
                }
            }

            return false;
        }

        //--------------------------------------------------------------------------------
        /// \brief 패킷 정보를 초기화한다.
        /// <summary>
        /// 패킷 정보를 초기화한다.
        /// <para>구조체의 패킷 정보를 초기화한다.
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void InitPacketInfo()
        {
            // SetProcessCount must have run first, because kPacketInfo is null before it.
            for (int i = 0; i < nPacketProcessCount; ++i)
            {
                kPacketInfo[i].Init();
            }
        }

        //--------------------------------------------------------------------------------
        /// \brief 패킷 정보를 얻는다.
        /// <summary>
        /// 패킷 정보를 얻는다.
        /// <para>패킷 정보에서 해당 인덱스에 있는 정보를 얻는다.
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public GkNetworkPacketInfo GetPacketInfo(int index)
        {
            // Valid only for 0 to nReturnPacketCount - 1. The returned object is a shared array
            // entry and is overwritten by the next UpdateProcess.
            if (index < 0 || index >= nReturnPacketCount)
            {
                return null;
            }
            return kPacketInfo[index];
        }

        //--------------------------------------------------------------------------------
        /// \brief 소켓이 열렸을 때 콜백
        /// <summary>
        /// 소켓이 열렸을 때 콜백
        /// <para>소켓이 열렸을 때 호출되는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void SocketOpen(SocketIO.SocketIOEvent e)
        {
            if (deSocketOpenEvent != null)
            {
                deSocketOpenEvent(e);
            }

            // Set after the caller's callback, so IsConnected still reports false inside that
            // callback.
            bOpenSocketIO = true;
        }

        //--------------------------------------------------------------------------------
        /// \brief 소켓 메시지 받았을 때 콜백
        /// <summary>
        /// 소켓 메시지 받았을 때 콜백
        /// <para>소켓 메시지 받았을 때 호출되는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void SocketMessage(SocketIO.SocketIOEvent e)
        {
            // Events without data are dropped.
            if (e.data == null)
            {
                return;
            }

            // Messages and packets share one receive queue with the same SOCKET type, so the type
            // alone does not tell them apart.
            kReceivePacketCollect.AddPacket(eNetworkPacketType.SOCKET, e.data);
        }

        //--------------------------------------------------------------------------------
        /// \brief 소켓 패킷 받았을 때 콜백
        /// <summary>
        /// 소켓 패킷 받았을 때 콜백
        /// <para>소켓 패킷 받았을 때 호출되는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void SocketPacket(SocketIO.SocketIOEvent e)
        {
            if (e.data == null)
            {
                return;
            }

            kReceivePacketCollect.AddPacket(eNetworkPacketType.SOCKET, e.data);
        }

        //--------------------------------------------------------------------------------
        /// \brief 소켓 에러가 났을 때 콜백
        /// <summary>
        /// 소켓 에러가 났을 때 콜백
        /// <para>소켓 에러가 났을 때 호출되는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void SocketError(SocketIO.SocketIOEvent e)
        {
            // Only logged. bOpenSocketIO is unchanged, so sending continues until a "close" event.
            Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
        }

        //--------------------------------------------------------------------------------
        /// \brief 소켓이 닫혔을 때 콜백
        /// <summary>
        /// 소켓이 닫혔을 때 콜백
        /// <para>소켓이 닫혔을 때 호출되는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void SocketClose(SocketIO.SocketIOEvent e)
        {
            if (deSocketCloseEvent != null)
            {
                deSocketCloseEvent(e);
            }

            // Cleared after the caller's callback, so the flag is still set inside that callback.
            bOpenSocketIO = false;
        }

        //--------------------------------------------------------------------------------
        /// \brief 파괴자를 호출할 때 불리는 콜백
        /// <summary>
        /// 파괴자를 호출할 때 불리는 콜백
        /// <para>파괴자를 호출할 때 불리는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void OnDestroy()
        {
            // kSocketIO is kept, so the object is not nulled here.
            if (kSocketIO != null)
            {
                kSocketIO.OnDestroy();
            }
            bOpenSocketIO = false;
        }

        //--------------------------------------------------------------------------------
        /// \brief 앱 종료시 호출되는 콜백
        /// <summary>
        /// 앱 종료시 호출되는 콜백
        /// <para>앱 종료시 호출되는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void OnApplicationQuit()
        {
            // The component's quit handling runs only once the socket has opened.
            if (kSocketIO != null && bOpenSocketIO)
            {
                kSocketIO.OnApplicationQuit();
            }
            bOpenSocketIO = false;
        }

    } // Class : GkNetworkProcess
}
