/*
 * Plain field-only classes for the skill exchanges, zero- or empty-initialized. skillid is in
 * every request. charunique goes with it in every request except the help request. The help and
 * join replies echo both fields.
 */
using LitJson;

namespace SPPacket
{
    public class SOCKET_SKILL_COLLECTHELP_REQ
    {
        public int skillid = new int();

        public SOCKET_SKILL_COLLECTHELP_REQ()
        {
        }
    }

    public class SOCKET_SKILL_COLLECTHELP_ACK
    {
        public int charunique = new int();
        public int skillid = new int();

        public string charvoc = string.Empty;

        public string charname = string.Empty;

        public SOCKET_SKILL_COLLECTHELP_ACK()
        {
        }
    }

    public class SOCKET_SKILL_COLLECTJOIN_REQ
    {
        public int charunique = new int();
        public int skillid = new int();
        /// <summary>
        /// usersp is repeated with the same name and type in the join reply.
        /// </summary>
        public int usersp = new int();

        public SOCKET_SKILL_COLLECTJOIN_REQ()
        {
        }
    }

    public class SOCKET_SKILL_COLLECTJOIN_ACK
    {
        public int charunique = new int();
        public int skillid = new int();

        public int usersp = new int();

        public string charname = string.Empty;

        public SOCKET_SKILL_COLLECTJOIN_ACK()
        {
        }
    }

    public class SOCKET_SKILL_COLLECTRESULT_REQ
    {
        public int charunique = new int();
        public int skillid = new int();

        public int dmgcount = new int();

        public SOCKET_SKILL_COLLECTRESULT_REQ()
        {
        }
    }

    public class SOCKET_SKILL_COLLECTRESULT_ACK
    {
        /// <summary>
        /// Identifies the character with a long charid, whereas the requests in this exchange use
        /// the int charunique.
        /// </summary>
        public long charid = new long();

        /// <summary>
        /// charexp is int here, while other replies hold it as long, so this one cannot hold values
        /// above 2,147,483,647.
        /// </summary>
        public int charexp = new int();

        public int goldcoin = new int();

        public int addexp = new int();
        public int addgold = new int();

        public string fromname = string.Empty;

        public SOCKET_SKILL_COLLECTRESULT_ACK()
        {
        }
    }

    public class SOCKET_SKILL_BUFF_REQ
    {
        public int charunique = new int();
        public int skillid = new int();

        public SOCKET_SKILL_BUFF_REQ()
        {
        }
    }

    public class SOCKET_SKILL_BUFF_ACK
    {
        public int result = new int();
        public string buffinfo = string.Empty;

        public SOCKET_SKILL_BUFF_ACK()
        {
        }
    }
}
