/*
 * Tracks how far a CR LF line ending has been read.
 */
namespace WebSocketSharp.Net
{
    internal enum LineState
    {
      None,
      CR,
      LF
    }
}
