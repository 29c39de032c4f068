/*
 * Holds a packet's type, numeric ID and name, resetting them to HTTP, zero and an empty string,
 * and copies all three from another header or from separate values.
 */
namespace CallaNo
{
	public class GkPacketHeader
	{
		/// <summary>
		/// Construction and reuse share Init, so a new header and a reset one start with the same
		/// defaults.
		/// </summary>
		public GkPacketHeader() { Init(); }
		public void Init()
		{
			ePacketType = eNetworkPacketType.HTTP;
			nPacketID = 0;
			szPacketName = string.Empty;
		}

		/// <summary>
		/// A null pkinfo throws NullReferenceException before any field changes.
		/// </summary>
		public void SetHeaderInfo(GkPacketHeader pkinfo)
		{
			ePacketType = pkinfo.ePacketType;
			nPacketID = pkinfo.nPacketID;
			szPacketName = pkinfo.szPacketName;
		}

		public void SetHeaderInfo(eNetworkPacketType packettype, int packetid, string packetname)
		{
			ePacketType = packettype;
			nPacketID = packetid;
			szPacketName = packetname;
		}

		public eNetworkPacketType ePacketType;
		public int nPacketID;
		public string szPacketName;
	}
}
