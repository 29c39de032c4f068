/*
 * Plain data classes for the battle-vs exchanges. Each class has only public fields and an empty
 * public constructor, so a serializer that builds objects by reflection can create one and set its
 * fields by name. Numeric fields start at 0, because new int() and new long() give the default
 * value. String fields start as empty strings rather than null. Each _ACK class repeats the key
 * fields of its _REQ class (lastweek, groupnum, team1, team2, mapid) next to its extra reply
 * fields.
 */
using LitJson;

namespace SPPacket
{
    public class SOCKET_BATTLEVS_EXP_REQ
    {
        /// <summary>
        /// Stays 0 when the sender never sets it; SOCKET_BATTLEVS_EXP_ACK carries a lastweek field
        /// of the same name and type.
        /// </summary>
        public int lastweek = new int();

        public SOCKET_BATTLEVS_EXP_REQ()
        {
        }
    }

    public class SOCKET_BATTLEVS_EXP_ACK
    {
        public int result = new int();
        public int lastweek = new int();

        /// <summary>
        /// Held as one string; no class here parses it, so whatever structure it has is handled by
        /// the code that reads it.
        /// </summary>
        public string mapexpinfo = string.Empty;

        public SOCKET_BATTLEVS_EXP_ACK()
        {
        }
    }

    public class SOCKET_BATTLEVS_RANK_REQ
    {
        public int lastweek = new int();
        public int groupnum = new int();

        public SOCKET_BATTLEVS_RANK_REQ()
        {
        }
    }

    public class SOCKET_BATTLEVS_RANK_ACK
    {
        public int result = new int();
        public int lastweek = new int();
        public int myrank = new int();
        public int mypoint = new int();
        public int groupnum = new int();

        public string rankinfo = string.Empty;

        public SOCKET_BATTLEVS_RANK_ACK()
        {
        }
    }

    /// <summary>
    /// Has no fields at all, so every instance is identical.
    /// </summary>
    public class SOCKET_BATTLEVS_MYRANK_REQ
    {
        public SOCKET_BATTLEVS_MYRANK_REQ()
        {
        }
    }

    public class SOCKET_BATTLEVS_MYRANK_ACK
    {
        public int result = new int();

        public string lastinfo = string.Empty;
        public string nowinfo = string.Empty;

        public SOCKET_BATTLEVS_MYRANK_ACK()
        {
        }
    }

    public class SOCKET_BATTLEVS_TEAM_REQ
    {
        public int team1 = new int();
        public int team2 = new int();
        public int mode = new int();

        public SOCKET_BATTLEVS_TEAM_REQ()
        {
        }
    }

    public class SOCKET_BATTLEVS_TEAM_ACK
    {
        public int result = new int();
        public int soulstone = new int();

        public int team1 = new int();
        public int team2 = new int();

        public int team1time = new int();
        public int team2time = new int();

        public SOCKET_BATTLEVS_TEAM_ACK()
        {
        }
    }

    public class SOCKET_BATTLEVS_REWARD_REQ
    {
        public int mapid = new int();

        public SOCKET_BATTLEVS_REWARD_REQ()
        {
        }
    }

    public class SOCKET_BATTLEVS_REWARD_ACK
    {
        public int result = new int();
        public int mapid = new int();
        /// <summary>
        /// charexp is long while the other counters here are int, so it can go past 2,147,483,647.
        /// </summary>
        public long charexp = new long();
        public int goldcoin = new int();

        public string iteminfo = string.Empty;

        public SOCKET_BATTLEVS_REWARD_ACK()
        {
        }
    }
}
