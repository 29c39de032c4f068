/*
 * Field-only classes for redeeming a coupon string and getting result, currency and three key
 * counts back, all 0 by default.
 */
namespace SPPacket
{
    public class SOCKET_COUPON_USE_REQ
    {
        /// <summary>
        /// Unlike the other string fields in these classes, it has no initializer, so it is null
        /// until set.
        /// </summary>
        public string coupon;

        public SOCKET_COUPON_USE_REQ()
        {
        }
    }

    public class SOCKET_COUPON_USE_ACK
    {
        public int result = new int();
        public int crystal = new int();
        public int soulstone = new int();
        public int goldcoin = new int();

        public int key1 = new int();
        public int key2 = new int();
        public int key3 = new int();

        public SOCKET_COUPON_USE_ACK()
        {
        }
    }
}
