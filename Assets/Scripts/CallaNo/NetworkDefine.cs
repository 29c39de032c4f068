/*
 * Defines callback shapes for asynchronous file and string downloads, download progress and socket
 * events, plus the HTTP verbs and the packet transport kinds.
 */
using System.ComponentModel;
using System.Net;

namespace CallaNo
{
    public delegate void DownloadFileAsyncEvent(object sender, AsyncCompletedEventArgs e);
    public delegate void DownloadStringAsyncEvent(object sender, DownloadStringCompletedEventArgs args);
    public delegate void ProgressChangedEvent(object sender, DownloadProgressChangedEventArgs e);
    /// <summary>
    /// Unlike the download callbacks, this receives only the event, with no sender.
    /// </summary>
    public delegate void SocketEvent(SocketIO.SocketIOEvent e);

    /// <summary>
    /// 연결형태 (POST/GET)
    /// </summary>
    public enum eHTTP_Method { GET, PUT, POST, DELETE }

    public enum eNetworkPacketType
    {
        HTTP = 0,
        SOCKET,
    }
}
