/*
 * Plain field-only classes for the item-trade exchanges, with numbers at 0 and strings empty.
 * Listings are keyed by a long tid. The list request can send one, and the take and buy requests
 * send one and get it echoed with a goldcoin count and an item string. The list reply repeats the
 * itemtype and weapontype values of the list request.
 */
namespace SPPacket
{
    public class SOCKET_ITEMTRADE_LIST_REQ
    {
		public long tid = new long();
        public int itemtype = new int();
		public int weapontype = new int();
		
        public SOCKET_ITEMTRADE_LIST_REQ()
        {
        }
    }

    public class SOCKET_ITEMTRADE_LIST_ACK
    {
		public int itemtype = new int();
		public int weapontype = new int();
        public string tradelist = string.Empty;

        public SOCKET_ITEMTRADE_LIST_ACK()
        {
        }
    }
    
    public class SOCKET_ITEMTRADE_MYLIST_REQ
    {
        public SOCKET_ITEMTRADE_MYLIST_REQ()
        {
        }
    }

    public class SOCKET_ITEMTRADE_MYLIST_ACK
    {
        public string tradelist = string.Empty;

        public SOCKET_ITEMTRADE_MYLIST_ACK()
        {
        }
    }
    
    public class SOCKET_ITEMTRADE_INSERT_REQ
    {
        public int itemtype = new int();
		public int weapontype = new int();
        public int itemunique = new int();
		public int itemnum = new int();
		/// <summary>
		/// sellprice is int, so prices above 2,147,483,647 cannot be represented.
		/// </summary>
		public int sellprice = new int();
		
        public SOCKET_ITEMTRADE_INSERT_REQ()
        {
        }
    }

    public class SOCKET_ITEMTRADE_INSERT_ACK
    {
        public int result = new int();
        public string iteminfo = string.Empty;
		/// <summary>
		/// Also returns a tradelist string, the same field the list and my-list replies use.
		/// </summary>
		public string tradelist = string.Empty;

        public SOCKET_ITEMTRADE_INSERT_ACK()
        {
        }
    }
	
	public class SOCKET_ITEMTRADE_TAKE_REQ
    {
        public long tid = new long();
		
        public SOCKET_ITEMTRADE_TAKE_REQ()
        {
        }
    }

    /// <summary>
    /// Has exactly the same fields as SOCKET_ITEMTRADE_BUY_ACK, so code that reads one can read the
    /// other the same way.
    /// </summary>
    public class SOCKET_ITEMTRADE_TAKE_ACK
    {
        public int result = new int();
		public long tid = new long();
		public int goldcoin = new int();
        public string iteminfo = string.Empty;
		
        public SOCKET_ITEMTRADE_TAKE_ACK()
        {
        }
    }
	
	public class SOCKET_ITEMTRADE_BUY_REQ
    {
        public long tid = new long();
		
        public SOCKET_ITEMTRADE_BUY_REQ()
        {
        }
    }

    public class SOCKET_ITEMTRADE_BUY_ACK
    {
        public int result = new int();
		public long tid = new long();
		public int goldcoin = new int();
        public string iteminfo = string.Empty;

        public SOCKET_ITEMTRADE_BUY_ACK()
        {
        }
    }
}
