/*
 * Field-only classes for removing a buff by buffid; the reply echoes buffid and adds a result and
 * an item string.
 */
namespace SPPacket
{
    public class SOCKET_ITEMBUFF_REMOVE_REQ
    {
        public int buffid = new int();

        public SOCKET_ITEMBUFF_REMOVE_REQ()
        {
        }
    }

    public class SOCKET_ITEMBUFF_REMOVE_ACK
    {
        public int result = new int();
        public int buffid = new int();

        public string iteminfo = string.Empty;

        public SOCKET_ITEMBUFF_REMOVE_ACK()
        {
        }
    }
}
