namespace WebSocketSharp.Net
{
    /// <summary>
    /// Contains the values of the HTTP authentication schemes.
    /// </summary>
    [System.Flags]
    public enum AuthenticationSchemes
    {
        /// <summary>
        /// No authentication is allowed.
        /// </summary>
        None = 0,

        //
        // Summary:
        //     Digest authentication.
        // RFC #2617 - Obsoletes #2069
        //
        // HTTP/1.1
        // http://tools.ietf.org/html/rfc2617
        Digest = 1,
        //
        // Basic authentication.
        //
        // RFC #1945 - See section 11.1 
        // http://tools.ietf.org/html/rfc1945
        //
        // HTTP/1.1
        // Obsoleted via #2616
        // http://tools.ietf.org/html/rfc2616
        Basic = 8,
        //
        // Summary:
        //     Anonymous authentication (no authentication).
        Anonymous = 32768,
    }
}
