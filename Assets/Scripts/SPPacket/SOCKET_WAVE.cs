/*
 * Plain field-only classes for the wave exchanges, with every number starting at 0 and every
 * string empty. Most steps are keyed by an int cuid. The join reply supplies a cuid with roomid,
 * round and a clist string, and the leave, char, area, pos, hp, battle and clear requests each
 * send a cuid. The pos, battle and chat pairs mirror each other exactly, and three _NFY classes
 * have no matching _REQ class.
 */
using LitJson;

namespace SPPacket
{
    public class SOCKET_WAVE_LIST_REQ
    {
        public SOCKET_WAVE_LIST_REQ()
        {
        }
    }

    public class SOCKET_WAVE_LIST_ACK
    {
        public string battlelist = string.Empty;

        public SOCKET_WAVE_LIST_ACK()
        {
        }
    }

    public class SOCKET_WAVE_JOIN_REQ
    {
        public int roomid = new int();

        public SOCKET_WAVE_JOIN_REQ()
        {
        }
    }

    public class SOCKET_WAVE_JOIN_ACK
    {
        public int result = new int();
        public int roomid = new int();

        /// <summary>
        /// cuid is int in every wave class, so it can be copied between them without conversion.
        /// </summary>
        public int cuid = new int();
        public int round = new int();
        /// <summary>
        /// clist stays a single string; this class does not split it.
        /// </summary>
        public string clist = string.Empty;

        public SOCKET_WAVE_JOIN_ACK()
        {
        }
    }

    public class SOCKET_WAVE_LEAVE_REQ
    {
        public int cuid = new int();

        public SOCKET_WAVE_LEAVE_REQ()
        {
        }
    }

    public class SOCKET_WAVE_LEAVE_ACK
    {
        public int cuid = new int();
        /// <summary>
        /// The leave reply adds a and ca to cuid, the same two names the area reply starts with.
        /// </summary>
        public int a = new int();
        public int ca = new int();

        public SOCKET_WAVE_LEAVE_ACK()
        {
        }
    }

    /// <summary>
    /// Unlike most wave requests, the ready request has no cuid.
    /// </summary>
    public class SOCKET_WAVE_READY_REQ
    {
        public int a = new int();
     
        public float x = new float();
        public float y = new float();

        public SOCKET_WAVE_READY_REQ()
        {
        }
    }

    public class SOCKET_WAVE_READY_ACK
    {
        public int cuid = new int();

        /// <summary>
        /// The ready reply carries several strings (cinfo, cstat, binfo, sinfo, askill) next to its
        /// int values; none of them is parsed here.
        /// </summary>
        public int rd = new int();
        public int a = new int();
        public int wp = new int();
        public int age = new int();

        public string cinfo = string.Empty;
        public string cstat = string.Empty;
        public string binfo = string.Empty;
        public string sinfo = string.Empty;
        public string askill = string.Empty;

        public SOCKET_WAVE_READY_ACK()
        {
        }
    }

    public class SOCKET_WAVE_CHAR_REQ
    {
        public int cuid = new int();
        /// <summary>
        /// kind appears only in the char request; the char reply returns just cuid, x and y.
        /// </summary>
        public int kind = new int();
        public int a = new int();

        public float x = new float();
        public float y = new float();

        public SOCKET_WAVE_CHAR_REQ()
        {
        }
    }

    public class SOCKET_WAVE_CHAR_ACK
    {
        public int cuid = new int();

        public float x = new float();
        public float y = new float();


        public SOCKET_WAVE_CHAR_ACK()
        {
        }
    }

    public class SOCKET_WAVE_ROUND_REQ
    {
        /// <summary>
        /// round is echoed by the round reply, which drops kcount and adds closetime.
        /// </summary>
        public int round = new int();
        public int kcount = new int();

        public SOCKET_WAVE_ROUND_REQ()
        {
        }
    }

    public class SOCKET_WAVE_ROUND_ACK
    {
        public int round = new int();
        public int closetime = new int();
        public SOCKET_WAVE_ROUND_ACK()
        {
        }
    }

    /// <summary>
    /// No _REQ class pairs with this one; it holds a cuid and an int knum.
    /// </summary>
    public class SOCKET_WAVE_KILL_NFY
    {
        public int cuid = new int();
        public int knum = new int();

        public SOCKET_WAVE_KILL_NFY()
        {
        }
    }

    public class SOCKET_WAVE_START_NFY
    {
        public int result = new int();
        public int round = new int();
        public int updatetype = new int();
        public int itemunique = new int();
        public string iteminfo = string.Empty;

        public SOCKET_WAVE_START_NFY()
        {
        }
    }

    public class SOCKET_WAVE_AREA_REQ
    {
        public int cuid = new int();
        public int a = new int();

        public SOCKET_WAVE_AREA_REQ()
        {
        }
    }

    public class SOCKET_WAVE_AREA_ACK
    {
        public int cuid = new int();

        public int a = new int();
        /// <summary>
        /// The area reply extends the request's cuid and a with ca, pa and pca.
        /// </summary>
        public int ca = new int();
        public int pa = new int();
        public int pca = new int();

        public SOCKET_WAVE_AREA_ACK()
        {
        }
    }

    /// <summary>
    /// Identical in fields to SOCKET_WAVE_POS_ACK, so values can be copied across name by name.
    /// </summary>
    public class SOCKET_WAVE_POS_REQ
    {
        public int cuid = new int();
        public float x = new float();
        public float y = new float();
        public int s = new int();

        public SOCKET_WAVE_POS_REQ()
        {
        }
    }

    public class SOCKET_WAVE_POS_ACK
    {
        public int cuid = new int();

        public float x = new float();
        public float y = new float();
        public int s = new int();
        
        public SOCKET_WAVE_POS_ACK()
        {
        }
    }

    public class SOCKET_WAVE_HP_REQ
    {
        public int cuid = new int();
        public int auid = new int();

        public int hp = new int();

        public SOCKET_WAVE_HP_REQ()
        {
        }
    }

    public class SOCKET_WAVE_HP_ACK
    {
        public int cuid = new int();
        public int auid = new int();

        public int hp = new int();
        /// <summary>
        /// attd is the one field the hp reply adds to the three it shares with the hp request.
        /// </summary>
        public int attd = new int();

        public SOCKET_WAVE_HP_ACK()
        {
        }
    }

    /// <summary>
    /// Same fields, names and types as SOCKET_WAVE_BATTLE_ACK.
    /// </summary>
    public class SOCKET_WAVE_BATTLE_REQ
    {
        public int cuid = new int();
        public int tuid = new int();
        public int mp = new int();
        public int at = new int();
        public int ds = new int();

        public float x = new float();
        public float y = new float();

        public SOCKET_WAVE_BATTLE_REQ()
        {
        }
    }

    public class SOCKET_WAVE_BATTLE_ACK
    {
        public int cuid = new int();
        public int tuid = new int();
        public int mp = new int();
        public int at = new int();
        public int ds = new int();
        public float x = new float();
        public float y = new float();

        public SOCKET_WAVE_BATTLE_ACK()
        {
        }
    }

    public class SOCKET_WAVE_CLEAR_REQ
    {
        public int cuid = new int();

        public SOCKET_WAVE_CLEAR_REQ()
        {
        }
    }

    public class SOCKET_WAVE_CLEAR_ACK
    {
        /// <summary>
        /// The clear reply returns only a monlist string, with no cuid.
        /// </summary>
        public string monlist = string.Empty;

        public SOCKET_WAVE_CLEAR_ACK()
        {
        }
    }

    public class SOCKET_WAVE_CHAT_REQ
    {
        /// <summary>
        /// chatmode, charname and chatmsg are repeated unchanged in the chat reply.
        /// </summary>
        public int chatmode = new int();
        public string charname = string.Empty;
        public string chatmsg = string.Empty;

        public SOCKET_WAVE_CHAT_REQ()
        {
        }
    }

    public class SOCKET_WAVE_CHAT_ACK
    {
        public int chatmode = new int();
        public string charname = string.Empty;
        public string chatmsg = string.Empty;

        public SOCKET_WAVE_CHAT_ACK()
        {
        }
    }

    public class SOCKET_WAVE_RESULT_NFY
    {
        public int result = new int();

        /// <summary>
        /// charexp is long, as in the other result and reward replies; the remaining counts are
        /// int.
        /// </summary>
        public long charexp = new long();
        public int goldcoin = new int();
        public int crystal = new int();

        /// <summary>
        /// Two item strings here, against three in the cash and postal replies.
        /// </summary>
        public string item1 = string.Empty;
        public string item2 = string.Empty;

        public SOCKET_WAVE_RESULT_NFY()
        {
        }
    }
}
