namespace WebSocketSharp
{
    /// <summary>
    /// Indicates the byte order.
    /// </summary>
    public enum ByteOrder : byte
    {
      /// <summary>
      /// Equivalent to numeric value 0. Indicates little endian.
      /// </summary>
      Little,
      /// <summary>
      /// Equivalent to numeric value 1. Indicates big endian.
      /// </summary>
      Big
    }
}
