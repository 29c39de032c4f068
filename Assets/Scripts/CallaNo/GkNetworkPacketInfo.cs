/*
 * Holds one packet taken off GkNetworkPacketCollect's queue: SetPacketInfo overwrites this
 * instance with a queued packet's header and data, so callers can reuse one instance for each
 * packet they read.
 */
namespace CallaNo
{
    /// <summary>
    /// One queued packet: its header (type, id, name) and its data as JSON object text.
    /// </summary>
    public class GkNetworkPacketInfo
    {
        public GkPacketHeader kHeader;
        public string szPacketData;

        public GkNetworkPacketInfo()
        {
            // The header must exist before Init runs, since Init calls kHeader.Init().
            kHeader = new GkPacketHeader();
            Init();
        }

        public void Init()
        {
            kHeader.Init();
            szPacketData = string.Empty;
        }

        public void SetPacketInfo(GkNetworkPacketInfo pkInfo)
        {
            kHeader.SetHeaderInfo(pkInfo.kHeader);
            szPacketData = pkInfo.szPacketData;
        }

        public int GetPacketID()
        {
            return kHeader.nPacketID;
        }

        public string GetPacketName()
        {
            return kHeader.szPacketName;
        }

        public bool IsHttpPacket()
        {
            return kHeader.ePacketType == eNetworkPacketType.HTTP;
        }
    }
}
