using System.Collections.Generic;

namespace CallaNo
{
    /// <summary>
    /// A first-in first-out queue of packets. Web and socket callbacks add from other threads
    /// while the frame loop takes, so every access is locked.
    /// </summary>
    public class GkNetworkPacketCollect
    {
        private Queue<GkNetworkPacketInfo> kPacketQueue;
        private readonly object kLock = new object();

        public GkNetworkPacketCollect()
        {
            kPacketQueue = new Queue<GkNetworkPacketInfo>();
        }

        public void Init()
        {
            lock (kLock)
            {
                kPacketQueue.Clear();
            }
        }

        public void AddPacket(GkPacketHeader pkHeader, string szPacket)
        {
            GkNetworkPacketInfo pkInfo = new GkNetworkPacketInfo();
            pkInfo.kHeader.SetHeaderInfo(pkHeader);
            pkInfo.szPacketData = szPacket;

            lock (kLock)
            {
                kPacketQueue.Enqueue(pkInfo);
            }
        }

        /// <summary>
        /// Takes a received envelope {"PID":n,"PNAME":"NAME","PDATA":{...}} apart: the id and
        /// name become the header and PDATA is kept as JSON object text.
        /// </summary>
        public void AddPacket(eNetworkPacketType ePacketType, JSONObject pkData)
        {
            JSONObject pkPID = pkData.GetField("PID");
            JSONObject pkPName = pkData.GetField("PNAME");
            JSONObject pkPData = pkData.GetField("PDATA");

            int nPacketID = (pkPID != null) ? (int)pkPID.i : 0;
            string szPacketName = (pkPName != null && pkPName.str != null) ? pkPName.str : string.Empty;
            string szPacketData = string.Empty;
            if (pkPData != null)
            {
                // PDATA sent as a string holds the object text itself.
                szPacketData = (pkPData.type == JSONObject.Type.STRING) ? pkPData.str : pkPData.ToString();
            }

            GkPacketHeader pkHeader = new GkPacketHeader();
            pkHeader.SetHeaderInfo(ePacketType, nPacketID, szPacketName);
            AddPacket(pkHeader, szPacketData);
        }

        public int CurrentPacketCount()
        {
            lock (kLock)
            {
                return kPacketQueue.Count;
            }
        }

        // Copies the oldest packet into kPacketInfo; false when the queue is empty.
        public bool GetFirstPacket(ref GkNetworkPacketInfo kPacketInfo)
        {
            GkNetworkPacketInfo pkInfo;
            lock (kLock)
            {
                if (kPacketQueue.Count <= 0)
                {
                    return false;
                }
                pkInfo = kPacketQueue.Dequeue();
            }

            kPacketInfo.SetPacketInfo(pkInfo);
            return true;
        }

        // Copies up to nCount of the oldest packets into the slots of kPacketInfo and returns how many.
        public int GetPacketByCount(int nCount, ref GkNetworkPacketInfo[] kPacketInfo)
        {
            int nTaken = 0;
            lock (kLock)
            {
                while (nTaken < nCount && nTaken < kPacketInfo.Length && kPacketQueue.Count > 0)
                {
                    kPacketInfo[nTaken].SetPacketInfo(kPacketQueue.Dequeue());
                    nTaken += 1;
                }
            }
            return nTaken;
        }
    }
}
