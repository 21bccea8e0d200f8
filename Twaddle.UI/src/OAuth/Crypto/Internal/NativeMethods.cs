/*
 * Mirrors CryptoAPI native structures: a blob holding a byte count and a pointer, and enums for
 * algorithm class and algorithm type values.
 */
using System;

namespace Twaddle.UI.OAuth.Crypto.Internal
{
    internal static partial class NativeMethods
    {
    #region Native Structures and enumerations

    public struct CRYPTOAPI_BLOB
    {
        public int cbData;
        public IntPtr pbData;
    }

    /// <summary>
    /// Class values start at bit 13, so HASH is 4 &lt;&lt; 13 = 32768.
    /// </summary>
    public enum AlgClass : uint
    {
        ANY = (0),
        SIGNATURE = (1 << 13),
        MSG_ENCRYPT = (2 << 13),
        DATA_ENCRYPT = (3 << 13),
        HASH = (4 << 13),
        KEY_EXCHANGE = (5 << 13),
        ALL = (7 << 13)
    }

    /// <summary>
    /// Type values reach at most 6 &lt;&lt; 9 = 3072, which stays below the class bits.
    /// </summary>
    public enum AlgType : uint
    {
        ANY = (0),
        DSS = (1 << 9),
        RSA = (2 << 9),
        BLOCK = (3 << 9),
        STREAM = (4 << 9),
        DH = (5 << 9),
        SECURECHANNEL = (6 << 9)
    }

    #endregion
}
}
