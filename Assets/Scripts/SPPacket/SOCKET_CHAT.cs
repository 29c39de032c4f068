/*
 * Plain field-only classes for the chat exchanges. The join request sends an int character number,
 * and the join reply returns a name. The message and leave replies also carry charname, so a
 * receiver can tell whose message or departure it is.
 */
namespace SPPacket
{
    public class SOCKET_CHATJOIN_REQ
    {
        public int charunique = new int();

        public SOCKET_CHATJOIN_REQ()
        {
        }
    }

    public class SOCKET_CHATJOIN_ACK
    {
        public int result = new int();

        public string charname = string.Empty;

        public SOCKET_CHATJOIN_ACK()
        {
        }
    }

    public class SOCKET_CHATMSG_REQ
    {
        public string chatmsg = string.Empty;

        public SOCKET_CHATMSG_REQ()
        {
        }
    }

    public class SOCKET_CHATMSG_ACK
    {
        public string charname = string.Empty;
        public string chatmsg = string.Empty;

        public SOCKET_CHATMSG_ACK()
        {
        }
    }

    /// <summary>
    /// No fields; an instance carries nothing beyond its type.
    /// </summary>
    public class SOCKET_CHATLEAVE_REQ
    {
        public SOCKET_CHATLEAVE_REQ()
        {
        }
    }

    public class SOCKET_CHATLEAVE_ACK
    {
        public string charname = string.Empty;

        public SOCKET_CHATLEAVE_ACK()
        {
        }
    }
}
