/*
 * Plain field-only classes for the pvp exchanges, all starting at 0 or empty. roomid ties the flow
 * together: the make, match, start, end, pos, battle and hpmp requests all include it. The pos,
 * battle and hpmp replies drop roomid but otherwise keep the same field names and types as their
 * requests. A value written on one side is therefore read under the same name on the other.
 */
using LitJson;

namespace SPPacket
{
    public class SOCKET_PVP_LIST_REQ
    {
        public SOCKET_PVP_LIST_REQ()
        {
        }
    }

    public class SOCKET_PVP_LIST_ACK
    {
        public string roomlist = string.Empty;

        public SOCKET_PVP_LIST_ACK()
        {
        }
    }

    public class SOCKET_PVP_MAKE_REQ
    {
        /// <summary>
        /// SOCKET_PVP_MATCH_REQ has exactly these two fields too, so both requests are filled the
        /// same way.
        /// </summary>
        public int roomid = new int();
        public int myhp = new int();

        public SOCKET_PVP_MAKE_REQ()
        {
        }
    }

    public class SOCKET_PVP_MAKE_ACK
    {
        public int result = new int();
        public int roomid = new int();

        public SOCKET_PVP_MAKE_ACK()
        {
        }
    }

    public class SOCKET_PVP_MATCH_REQ
    {
        public int roomid = new int();
        public int myhp = new int();

        public SOCKET_PVP_MATCH_REQ()
        {
        }
    }

    /// <summary>
    /// The largest pvp reply. Besides roomid and two int unique numbers, it carries the same char*
    /// stat block as the fight and friend skill replies, plus the buffinfo, skillinfo and autoskill
    /// strings.
    /// </summary>
    public class SOCKET_PVP_MATCH_ACK
    {
        public int roomid = new int();

        public int allyunique = new int();
        public int enemyunique = new int();

        /// <summary>
        /// The short-named fields a, b, d, e and c, f, g, h appear with the same types in
        /// SOCKET_STAGERANK_BATTLE_ACK; b is the only long among them.
        /// </summary>
        public int a = new int();
        public long b = new long();
        public int d = new int();
        public int e = new int();

        public int charstr = new int();
        public int chardex = new int();
        public int charphy = new int();
        public int charint = new int();
        public int charluc = new int();

        public int charhp = new int();
        public int charmp = new int();

        public int addhp = new int();
        public int addmp = new int();

        /// <summary>
        /// mvoc, weapon and age also appear, as int, in SOCKET_STAGERANK_BATTLE_ACK.
        /// </summary>
        public int mvoc = new int();
        public int weapon = new int();
        public int age = new int();

        public string c = string.Empty;

        public string f = string.Empty;
        public string g = string.Empty;
        public string h = string.Empty;

        public string buffinfo = string.Empty;

        public string skillinfo = string.Empty;
        public string autoskill = string.Empty;

        public SOCKET_PVP_MATCH_ACK()
        {
        }
    }

    public class SOCKET_PVP_START_REQ
    {
        public int roomid = new int();
        public int mode = new int();

        public SOCKET_PVP_START_REQ()
        {
        }
    }

    public class SOCKET_PVP_START_ACK
    {
        public int result = new int();
        public int mode = new int();
        /// <summary>
        /// charexp is long here, as in the end reply, so it can go past the int range.
        /// </summary>
        public long charexp = new long();

        public SOCKET_PVP_START_ACK()
        {
        }
    }

    public class SOCKET_PVP_END_REQ
    {
        public int roomid = new int();

        public SOCKET_PVP_END_REQ()
        {
        }
    }

    public class SOCKET_PVP_END_ACK
    {
        public int result = new int();
        public int winner = new int();

        public int key1 = new int();
        public int key2 = new int();
        public int key3 = new int();
        public long charexp = new long();
        /// <summary>
        /// Like the three key counts, keyindex and keynum default to 0, so a reply that omits them
        /// reads as zero.
        /// </summary>
        public int keyindex = new int();
        public int keynum = new int();

        public SOCKET_PVP_END_ACK()
        {
        }
    }

    /// <summary>
    /// Carries roomid plus six fields that SOCKET_PVP_POS_ACK repeats with identical names and
    /// types.
    /// </summary>
    public class SOCKET_PVP_POS_REQ
    {
        public int roomid = new int();
        public int c = new int();
        public int a = new int();
        public float x = new float();
        public float y = new float();
        public float z = new float();
        public int s = new int();

        public SOCKET_PVP_POS_REQ()
        {
        }
    }

    public class SOCKET_PVP_POS_ACK
    {
        public int c = new int();
        public int a = new int();
        public float x = new float();
        public float y = new float();
        public float z = new float();
        public int s = new int();


        public SOCKET_PVP_POS_ACK()
        {
        }
    }

    /// <summary>
    /// Same pattern as the pos request: SOCKET_PVP_BATTLE_ACK repeats every field here except
    /// roomid.
    /// </summary>
    public class SOCKET_PVP_BATTLE_REQ
    {
        public int roomid = new int();

        public int c = new int();
        public int t = new int();

        public int mp = new int();

        public int at = new int();
        public int ds = new int();

        public float x = new float();
        public float y = new float();
        public float z = new float();

        public SOCKET_PVP_BATTLE_REQ()
        {
        }
    }

    public class SOCKET_PVP_BATTLE_ACK
    {
        public int c = new int();
        public int t = new int();
        public int mp = new int();

        public int at = new int();
        public int ds = new int();

        public float x = new float();
        public float y = new float();
        public float z = new float();

        public SOCKET_PVP_BATTLE_ACK()
        {
        }
    }

    /// <summary>
    /// The smallest mirrored pair: SOCKET_PVP_HPMP_ACK repeats c and hp without roomid.
    /// </summary>
    public class SOCKET_PVP_HPMP_REQ
    {
        public int roomid = new int();

        public int c = new int();

        public int hp = new int();

        public SOCKET_PVP_HPMP_REQ()
        {
        }
    }

    public class SOCKET_PVP_HPMP_ACK
    {
        public int c = new int();

        public int hp = new int();

        public SOCKET_PVP_HPMP_ACK()
        {
        }
    }
}
