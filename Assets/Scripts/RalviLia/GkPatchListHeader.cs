namespace RalviLia
{
    //--------------------------------------------------------------------------------
    /// \brief 패치 리스트 헤더
    /// <summary>
    /// 패치 리스트 헤더
    /// <para>패치 버전을 관리하기 위한 문자열을 갖는 클래스
    /// </para>
    /// </summary>
    //--------------------------------------------------------------------------------
    public class GkPatchListHeader
    {
        //--------------------------------------------------------------------------------
        // public member variable
        //--------------------------------------------------------------------------------
        public string                       szPlatform          = string.Empty;         // 패치 플랫폼
        /// <summary>
        /// Fields start as empty strings and 0, so a header never filled in holds no nulls.
        /// </summary>
        public string                       szAppVer            = string.Empty;         // 패치 어플리케이션 버전
        public int                          nPatchVer           = 0;                    // 패치 버전
        /// <summary>
        /// Kept as plain text; no date parsing or format check happens here.
        /// </summary>
        public string                       szPatchDate         = string.Empty;         // 패치 파일 작성 날짜

    } // Class : GkPatchListHeader
}
