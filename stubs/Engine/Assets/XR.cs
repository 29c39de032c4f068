// Stands in for UnityEngine.XR.XRSettings (XR module): no headset; the enabled flag is kept.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }
}
