/*
 * Field-only classes for two ranker queries. SOCKET_MAP_RANKER_ACK returns a rank string and a
 * myinfo string, while SOCKET_MAP_RANKERNEW_ACK returns only the rank string. Neither request has
 * any field.
 */
using LitJson;


namespace SPPacket
{
    public class SOCKET_MAP_RANKER_REQ
    {
		public SOCKET_MAP_RANKER_REQ()
		{
		}
    }

	public class SOCKET_MAP_RANKER_ACK
	{
        public int result = new int();

		public string rankinfo = string.Empty;
		public string myinfo = string.Empty;

		public SOCKET_MAP_RANKER_ACK()
		{
		}
	}

    public class SOCKET_MAP_RANKERNEW_REQ
    {
        public SOCKET_MAP_RANKERNEW_REQ()
        {
        }
    }

    public class SOCKET_MAP_RANKERNEW_ACK
    {
        public int result = new int();

        public string rankinfo = string.Empty;

        public SOCKET_MAP_RANKERNEW_ACK()
        {
        }
    }
}
