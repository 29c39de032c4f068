/*
 * Holds the same fields as SOCKET_PVP_PUSH_ACK, plus an integer roomid, with no methods.
 */
namespace SPPacket
{
    public class SOCKET_PVP_PUSH_REQ
    {
        public int roomid;
        public int c;
        public float x;
        public float y;
        public float z;
    }
}
