/*
 * Parser stages for incoming HTTP: the request line, then the headers.
 */
namespace WebSocketSharp.Net
{
    internal enum InputState
    {
      RequestLine,
      Headers
    }
}
