namespace SPPacket
{
#region HTTP_CHECKCONN
    /// <summary>
    /// The field names and types here are the message layout exchanged with the web server, so
    /// renaming or retyping a field changes what is sent.
    /// </summary>
    public class HTTP_CHECKCONN_REQ
    {
        public int patchver = 0;        // 패치 버전
        public string language = string.Empty;       // 언어 코드(ko, en, ja, cn, fr, ru, ...)
        public string svcode = string.Empty;         // 무결성 체크에 이용하는 서비스 코드(android, ios)
        public string appver = string.Empty;         // 무결성 체크에 이용하는 클라이언트 버전
    }
    /// <summary>
    /// Only a result of 0 means success. Any other value is an error code, and errormsg carries its
    /// text.
    /// </summary>
    public class HTTP_CHECKCONN_ACK
    {
        public int result = 0;                      // 결과 코드(0-성공, 또는 에러코드)
        public string authkey = string.Empty;        // 유저 인증을 위한 키값
        public string errormsg = string.Empty;       // 결과 메세지
    }
#endregion

#region HTTP_REGIST_USER
    public class HTTP_REGIST_USER_REQ
    {
        /// <summary>
        /// The platform and idtype codes are fixed numbers agreed with the server, so new codes
        /// need a matching server change.
        /// </summary>
        public int platform = 0;        // 플랫폼종류(강제로플레이경우1001-SP1, 2001-CB, 3001-FF, 4001-VS, 기타게임사용시1002-SP2, ...)
        public int idtype = 0;          // 로그인 계정 타입(1-일반계정, 2-게스트, 3-페이스북, 4-애플, 5-구글)
        public string id = string.Empty;             // 유저 아이디
        public string pw = string.Empty;             // 비밀번호(md5 암호화)
        public string country = string.Empty;        // 국가 코드(ko, en, ja, ...)
        public string name = string.Empty;           // 유저 닉네임
        public string email = string.Empty;          // 유저 이메일
        public string deviceid = string.Empty;       // 유저 디바이스 식별자
        public string devicetype = string.Empty;     // 디바이스 종류(cellphone, tablet, desktob...)
        public string brandname = string.Empty;      // 디바이스 브랜드명
        public string modelname = string.Empty;      // 디바이스 모델명
        public string osver = string.Empty;          // 설치된 OS 버전
        public string location = string.Empty;       // 국가 위치정보(Asia/Seoul)
        public string imei = string.Empty;           // 디바이스 IMEI
        public string imsi = string.Empty;           // 디바이스 USIM 사용자 식별번호
        public string authkey = string.Empty;        // 유저 인증을 위한 키값
    }
    public class HTTP_REGIST_USER_ACK
    {
        public int result = 0;                  // 결과 코드(0-성공, 또는 에러코드)
        public string errormsg = string.Empty;       // 결과 메세지
    }
#endregion

#region HTTP_LOGIN_USER
    /// <summary>
    /// The authkey is presumably the one returned in HTTP_CHECKCONN_ACK, so the connection check
    /// has to come first.
    /// </summary>
    public class HTTP_LOGIN_USER_REQ
    {
        public int patchver = 0;        // 패치 버전
        public int idtype = 0;          // 로그인 계정 타입(1-일반계정, 2-게스트, 3-페이스북, 4-애플, 5-구글)
        public string id = string.Empty;             // 유저 아이디
        public string pw = string.Empty;             // 비밀번호(md5 암호화)
        public string deviceid = string.Empty;       // 유저 디바이스 식별자
        public string appver = string.Empty;         // 무결성 체크에 이용하는 클라이언트 버전
        public string ipaddr = string.Empty;         // 유저 외부 아이피 주소
        public string authkey = string.Empty;        // 유저 인증을 위한 키값
    }
    /// <summary>
    /// memid and loginkey from this reply are what SOCKET_LOAD_CHAR_REQ sends to the socket server.
    /// </summary>
    public class HTTP_LOGIN_USER_ACK
    {
        public int result = 0;                  // 결과 코드(0-성공, 또는 에러코드)
        public long memid = 0;                  // 유저 고유번호(회원번호)
        public string loginkey = string.Empty;       // 로그인 인증을 위한 키값
        public string country = string.Empty;        // 사용자 국가 코드(ko, en, ja, ...)
        public string errormsg = string.Empty;       // 결과 메세지
    }
#endregion

#region HTTP_GET_SERVERINFO
    // BOTH.GET_SERVERINFO
    public class HTTP_GET_SERVERINFO_REQ
    {
        public string ip = string.Empty;             // 접속할 서버의 도메인(주소:포트)
    }

    public class HTTP_GET_SERVERINFO_ACK
    {
        // gameserver connect information
        public string conn1 = string.Empty;
        public string conn2 = string.Empty;
        public string conn3 = string.Empty;
        public string conn4 = string.Empty;
        public string conn5 = string.Empty;
    }
#endregion
}
