/*
 * Field-only classes for crafting and enchanting a weapon; each request sends just a weapon
 * number. The craft reply echoes weapon and adds a target number and five item strings. The
 * enchant reply returns crystal and four item strings but no weapon, so the caller has to keep the
 * weapon it asked about.
 */
namespace SPPacket
{
    public class SOCKET_WEAPON_CRAFT_REQ
    {
        public int weapon = new int();

        public SOCKET_WEAPON_CRAFT_REQ()
        {
        }
    }

    public class SOCKET_WEAPON_CRAFT_ACK
    {
        public int result = new int();
        public int weapon = new int();
        public int target = new int();

        public string item1 = string.Empty;
        public string item2 = string.Empty;
        public string item3 = string.Empty;
        public string item4 = string.Empty;
        public string item5 = string.Empty;

        public SOCKET_WEAPON_CRAFT_ACK()
        {
        }
    }

    public class SOCKET_WEAPON_ENCHANT_REQ
    {
        public int weapon = new int();

        public SOCKET_WEAPON_ENCHANT_REQ()
        {
        }
    }

    public class SOCKET_WEAPON_ENCHANT_ACK
    {
        public int result = new int();
        public int crystal = new int();

        public string item1 = string.Empty;
        public string item2 = string.Empty;
        public string item3 = string.Empty;
        public string item4 = string.Empty;

        public SOCKET_WEAPON_ENCHANT_ACK()
        {
        }
    }
}
