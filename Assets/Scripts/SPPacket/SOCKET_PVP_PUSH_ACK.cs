/*
 * Plain data holder with one integer and three float public fields, and no methods.
 */
namespace SPPacket
{
    public class SOCKET_PVP_PUSH_ACK
    {
        public int c;
        public float x;	
        public float y;
        public float z;
    }
}
