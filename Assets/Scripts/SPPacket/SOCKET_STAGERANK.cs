/*
 * Plain field-only classes for the stage rank exchanges, with numbers at 0 and strings empty until
 * set. mapid is the shared key: the get, battle, update and reward requests send it, and the get,
 * battle and update replies echo it. rank travels alongside mapid from the battle request on. The
 * battle reply is the largest; it carries key counts, team numbers and a character profile that
 * reuses many field names of SOCKET_PVP_MATCH_ACK.
 */
using LitJson;

namespace SPPacket
{
    public class SOCKET_STAGERANK_GET_REQ
    {
        public int mapid = new int();

        public SOCKET_STAGERANK_GET_REQ()
        {
        }
    }

    public class SOCKET_STAGERANK_GET_ACK
    {
        public int result = new int();
        public int mapid = new int();
        /// <summary>
        /// savedexp is long, matching the long charexp of the reward reply below.
        /// </summary>
        public long savedexp = new long();
        public string rankinfo = string.Empty;

        public SOCKET_STAGERANK_GET_ACK()
        {
        }
    }

    public class SOCKET_STAGERANK_BATTLE_REQ
    {
        public int mapid = new int();
        public int rank = new int();

        public SOCKET_STAGERANK_BATTLE_REQ()
        {
        }
    }

    public class SOCKET_STAGERANK_BATTLE_ACK
    {
        public int result = new int();

        public int mapid = new int();
        public int rank = new int();

        public int key1 = new int();
        public int key2 = new int();
        public int key3 = new int();

        /// <summary>
        /// These short-named fields match a, b, d and e in SOCKET_PVP_MATCH_ACK by name and type.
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

        /// <summary>
        /// Unlike SOCKET_PVP_MATCH_ACK, this stat block has no charhp or charmp, only the add
        /// values, so code shared between the two replies cannot read those two here.
        /// </summary>
        public int addhp = new int();
        public int addmp = new int();

        public int mvoc = new int();
        /// <summary>
        /// team1 and team2 also appear, as int, in the battle-vs team request and reply.
        /// </summary>
        public int team1 = new int();
        public int team2 = new int();

        public int weapon = new int();
        public int age = new int();

        public string c = string.Empty;

        public string f = string.Empty;
        public string g = string.Empty;
        public string h = string.Empty;

        public string buffinfo = string.Empty;

        public string skillinfo = string.Empty;
        public string autoskill = string.Empty;

        public SOCKET_STAGERANK_BATTLE_ACK()
        {
        }
    }

    public class SOCKET_STAGERANK_FIGHT_REQ
    {
        /// <summary>
        /// The fight request and reply have identical fields, so values can be copied across name
        /// by name; the three long fields allow values past the int range.
        /// </summary>
        public int ft = new int();
        public long pm1 = new long();
        public long pm2 = new long();
        public long pm3 = new long();

        public SOCKET_STAGERANK_FIGHT_REQ()
        {
        }
    }

    public class SOCKET_STAGERANK_FIGHT_ACK
    {
        public int ft = new int();
        public long pm1 = new long();
        public long pm2 = new long();
        public long pm3 = new long();

        public SOCKET_STAGERANK_FIGHT_ACK()
        {
        }
    }

    public class SOCKET_STAGERANK_UPDATE_REQ
    {
        public int mapid = new int();
        public int rank = new int();
        /// <summary>
        /// mode is a string here, whereas the pvp start and battle-vs team requests hold mode as an
        /// int.
        /// </summary>
        public string mode = string.Empty;

        public SOCKET_STAGERANK_UPDATE_REQ()
        {
        }
    }

    public class SOCKET_STAGERANK_UPDATE_ACK
    {
        public int result = new int();
        public int mapid = new int();
        public int rank = new int();
        public string rankdata = string.Empty;

        public SOCKET_STAGERANK_UPDATE_ACK()
        {
        }
    }

    public class SOCKET_STAGERANK_REWARD_REQ
    {
        /// <summary>
        /// Only this request carries weekid; the reply returns rank but not mapid.
        /// </summary>
        public int weekid = new int();
        public int mapid = new int();
        public int rank = new int();
        
        public SOCKET_STAGERANK_REWARD_REQ()
        {
        }
    }
    public class SOCKET_STAGERANK_REWARD_ACK
    {
        public int result = new int();
        public long charexp = new long();
        public int goldcoin = new int();
        public int rank = new int();

        public string myinfo = string.Empty;

        public string iteminfo = string.Empty;

        public SOCKET_STAGERANK_REWARD_ACK()
        {
        }
    }
}
