/*
 * Field-only classes for sending a character's country string and getting an int result back;
 * numbers start at 0 and strings empty.
 */
namespace SPPacket
{
    public class SOCKET_CHANGEFLAG_REQ
    {
        public int charunique = new int();
        public string country = string.Empty;

        public SOCKET_CHANGEFLAG_REQ()
        {
        }
    }

    public class SOCKET_CHANGEFLAG_ACK
    {
        public int result = new int();

        public SOCKET_CHANGEFLAG_ACK()
        {
        }
    }
}
