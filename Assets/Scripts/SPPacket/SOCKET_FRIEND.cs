/*
 * Plain field-only classes for the friend exchanges, all zero- or empty-initialized. Two kinds of
 * identifier appear. The accept and make steps use int unique numbers. The make reply carries a
 * long fid, which the delete, skill and reward requests send and their replies echo.
 */
namespace SPPacket
{
    public class SOCKET_FRIEND_ACCEPT_REQ
    {
        /// <summary>
        /// The accept request names its target with tounique, while the accept reply and the make
        /// request use fromunique; all three are int.
        /// </summary>
        public int tounique = new int();

        public SOCKET_FRIEND_ACCEPT_REQ()
        {
        }
    }

    public class SOCKET_FRIEND_ACCEPT_ACK
    {
        public int fromunique = new int();

        public string fromname = string.Empty;

        public SOCKET_FRIEND_ACCEPT_ACK()
        {
        }
    }

    public class SOCKET_FRIEND_MAKE_REQ
    {
        public int fromunique = new int();

        public SOCKET_FRIEND_MAKE_REQ()
        {
        }
    }

    public class SOCKET_FRIEND_MAKE_ACK
    {
        public int result = new int();
        /// <summary>
        /// long, so a value taken from here must stay long when it is sent back in a delete, skill
        /// or reward request; narrowing it to int could lose digits.
        /// </summary>
        public long fid = new long();

        public string finfo = string.Empty;

        public SOCKET_FRIEND_MAKE_ACK()
        {
        }
    }

    public class SOCKET_FRIEND_DEL_REQ
    {
        public long fid = new long();

        public SOCKET_FRIEND_DEL_REQ()
        {
        }
    }

    public class SOCKET_FRIEND_DEL_ACK
    {
        public int result = new int();
        public long fid = new long();

        public SOCKET_FRIEND_DEL_ACK()
        {
        }
    }

    public class SOCKET_FRIEND_LIST_REQ
    {
        public SOCKET_FRIEND_LIST_REQ()
        {
        }
    }

    public class SOCKET_FRIEND_LIST_ACK
    {
        /// <summary>
        /// The whole list arrives as one string; this class does not split or parse it.
        /// </summary>
        public string flist = string.Empty;

        public SOCKET_FRIEND_LIST_ACK()
        {
        }
    }

    public class SOCKET_FRIEND_SKILL_REQ
    {
        public long fid = new long();

        public SOCKET_FRIEND_SKILL_REQ()
        {
        }
    }

    public class SOCKET_FRIEND_SKILL_ACK
    {
        public long fid = new long();
        public int charstr = new int();
        public int chardex = new int();
        public int charphy = new int();
        public int charint = new int();
        public int charluc = new int();

        public int charhp = new int();
        public int charmp = new int();

        public int addhp = new int();
        public int addmp = new int();

        public string skillinfo = string.Empty;
        /// <summary>
        /// skillinfo and autoskill are the same pair of strings found in the pvp match and stage
        /// rank battle replies.
        /// </summary>
        public string autoskill = string.Empty;

        public SOCKET_FRIEND_SKILL_ACK()
        {
        }
    }

    public class SOCKET_FRIEND_REWARD_REQ
    {
        public long fid = new long();

        public SOCKET_FRIEND_REWARD_REQ()
        {
        }
    }

    public class SOCKET_FRIEND_REWARD_ACK
    {
        public int result = new int();
        public long fid = new long();
        public long charexp = new long();

        public SOCKET_FRIEND_REWARD_ACK()
        {
        }
    }
}
