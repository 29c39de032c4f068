/*
 * Plain field-only classes for the postal exchanges. Messages are identified by a long postid,
 * which the check, list, read and item requests all send. The read and item replies echo postid,
 * the check reply returns only an int postnum, and the list reply returns a single postlist
 * string.
 */
namespace SPPacket
{
    public class SOCKET_POSTAL_CHECK_REQ
    {
        public long postid = new long();

        public SOCKET_POSTAL_CHECK_REQ()
        {
        }
    }

    public class SOCKET_POSTAL_CHECK_ACK
    {
        public int postnum = new int();

        public SOCKET_POSTAL_CHECK_ACK()
        {
        }
    }

    public class SOCKET_POSTAL_LIST_REQ
    {
        public long postid = new long();

        /// <summary>
        /// Only the list request carries langtype; it stays 0 when not set.
        /// </summary>
        public int langtype = new int();

        public SOCKET_POSTAL_LIST_REQ()
        {
        }
    }

    public class SOCKET_POSTAL_LIST_ACK
    {
        public string postlist = string.Empty;

        public SOCKET_POSTAL_LIST_ACK()
        {
        }
    }

    public class SOCKET_POSTAL_READ_REQ
    {
        public long postid = new long();

        public SOCKET_POSTAL_READ_REQ()
        {
        }
    }

    public class SOCKET_POSTAL_READ_ACK
    {
        public long postid = new long();

        public SOCKET_POSTAL_READ_ACK()
        {
        }
    }

    public class SOCKET_POSTAL_ITEM_REQ
    {
        public long postid = new long();

        public SOCKET_POSTAL_ITEM_REQ()
        {
        }
    }

    public class SOCKET_POSTAL_ITEM_ACK
    {
        public long postid = new long();

        /// <summary>
        /// Only crystal is returned here among the currencies, next to three item strings.
        /// </summary>
        public int crystal = new int();

        public string item1 = string.Empty;
        public string item2 = string.Empty;
        public string item3 = string.Empty;

        public SOCKET_POSTAL_ITEM_ACK()
        {
        }
    }
}
