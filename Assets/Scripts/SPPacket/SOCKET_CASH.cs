/*
 * Plain field-only classes for the cash exchanges, with every number starting at 0 and every
 * string empty. The check reply and the buy request share the cashid and cashkey pair. The buy
 * request adds a store type, a transaction id, a receipt and a price.
 */
namespace SPPacket
{
    public class SOCKET_CASH_CHECK_ACK
    {
        public int cashid = new int();
        public string cashkey = string.Empty;

        public SOCKET_CASH_CHECK_ACK()
        {
        }
    }

    public class SOCKET_CASH_BUY_REQ
    {
        public int cashid = new int();
        public int storetype = new int();
        public string cashkey = string.Empty;
        public string transid = string.Empty;
        public string receipt = string.Empty;
        /// <summary>
        /// The price is kept as text rather than a number, so its formatting passes through
        /// unchanged.
        /// </summary>
        public string localprice = string.Empty;

        public SOCKET_CASH_BUY_REQ()
        {
        }
    }

    public class SOCKET_CASH_BUY_ACK
    {
        public int result = new int();
        public int cashid = new int();
        public int cashtype = new int();
        public int crystal = new int();
        public int soulstone = new int();
        public int goldcoin = new int();
        public string item1 = string.Empty;
        public string item2 = string.Empty;
        public string item3 = string.Empty;

        public SOCKET_CASH_BUY_ACK()
        {
        }
    }

    public class SOCKET_CASH_HISTORY_REQ
    {
        /// <summary>
        /// long, so sequence values beyond the int range fit; it stays 0 when not set.
        /// </summary>
        public long baseseq = new long();

        public SOCKET_CASH_HISTORY_REQ()
        {
        }
    }

    public class SOCKET_CASH_HISTORY_ACK
    {
        public int result = new int();
        public string history = string.Empty;

        public SOCKET_CASH_HISTORY_ACK()
        {
        }
    }
}
