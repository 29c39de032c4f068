/*
 * Frame header flag bits for final fragment, masking and reserved, each 0 or 1.
 */
namespace WebSocketSharp
{
    internal enum Fin : byte
    {
      More  = 0x0,
      Final = 0x1
    }

    internal enum Mask : byte
    {
      Unmask = 0x0,
      Mask   = 0x1
    }

    internal enum Rsv : byte
    {
      Off = 0x0,
      On  = 0x1
    }
}
