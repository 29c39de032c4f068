/*
 * Plain field-only classes for the fight exchanges, with every number starting at 0. The totalfee
 * and reward pair appears both in the fee reply and in the fight-result reply, so both replies
 * carry the same two values under the same names.
 */
namespace SPPacket
{
    public class SOCKET_FIGHT_TOTALFEE_REQ
    {
        public int charunique = new int();

        public SOCKET_FIGHT_TOTALFEE_REQ()
        {
        }
    }

    public class SOCKET_FIGHT_TOTALFEE_ACK
    {
        public int charunique = new int();
        public int totalfee = new int();
        public int reward = new int();

        public SOCKET_FIGHT_TOTALFEE_ACK()
        {
        }
    }

    public class SOCKET_FIGHT_USER_REQ
    {
        /// <summary>
        /// long, unlike the int charunique in the fee request, so the two identifiers cannot be
        /// swapped without a range check.
        /// </summary>
        public long usercid = new long();

        public SOCKET_FIGHT_USER_REQ()
        {
        }
    }

    public class SOCKET_FIGHT_USER_ACK
    {
        public int result = new int();
        public int goldcoin = new int();

        /// <summary>
        /// The same char* stat block, with the same names and int types, appears in
        /// SOCKET_FRIEND_SKILL_ACK and SOCKET_PVP_MATCH_ACK.
        /// </summary>
        public int charstr = new int();
        public int chardex = new int();
        public int charphy = new int();
        public int charint = new int();
        public int charluc = new int();

        public int charhp = new int();
        public int charmp = new int();

        public int addhp = new int();
        public int addmp = new int();

        public SOCKET_FIGHT_USER_ACK()
        {
        }
    }

    public class SOCKET_FIGHT_RESULT_REQ
    {
        public int fight = new int();

        public SOCKET_FIGHT_RESULT_REQ()
        {
        }
    }

    public class SOCKET_FIGHT_RESULT_ACK
    {
        public int result = new int();
        public int fight = new int();
        public int goldcoin = new int();

        public int key1 = new int();
        public int key2 = new int();
        public int key3 = new int();

        public int totalfee = new int();
        public int reward = new int();

        public SOCKET_FIGHT_RESULT_ACK()
        {
        }
    }
}
