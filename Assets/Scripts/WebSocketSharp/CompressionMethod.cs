namespace WebSocketSharp
{
    /// <summary>
    /// Indicates the method of compression for a WebSocket connection.
    /// </summary>
    /// <remarks>
    /// The values of this enumeration are defined in
    /// <see href="http://tools.ietf.org/html/draft-ietf-hybi-permessage-compression-19#section-8.1">
    /// Compression Extensions for WebSocket</see>.
    /// </remarks>
    public enum CompressionMethod : byte
    {
      /// <summary>
      /// Equivalent to numeric value 0. Indicates non compression.
      /// </summary>
      None,
      /// <summary>
      /// Equivalent to numeric value 1. Indicates using deflate.
      /// </summary>
      Deflate
    }
}
