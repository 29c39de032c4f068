/*
 * Parser stages for chunked input, with the trailer coming after the body.
 */
namespace WebSocketSharp.Net
{
    internal enum InputChunkState
    {
      None,
      Body,
      BodyFinished,
      Trailer
    }
}
