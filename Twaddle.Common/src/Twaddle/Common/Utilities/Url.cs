/*
 * Percent-encodes and decodes strings byte by byte. Encoding turns the text into bytes with the
 * given encoding, UTF-8 by default. A delegate then decides for each byte whether it is written as
 * the character with that code or as %XX in upper-case hex. Decoding turns '+' into a space and
 * each valid %XX pair into a byte. It then decodes the collected bytes with the encoding.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;

namespace Twaddle.Common.Utilities
{
    public static class Url
    {
        /// <summary>
        /// Receives each encoded byte as a char, so the bytes of a multi-byte UTF-8 sequence arrive
        /// as values from 0x80 to 0xFF.
        /// </summary>
        public delegate bool NeedsEncodingDelegate(char code);

        #region UrlEncode methods
        public static string UrlEncode(string value)
        {
            return UrlEncode(value, Encoding.UTF8, NeedsEncoding);
        }

        public static string UrlEncode(string value, NeedsEncodingDelegate encodeChar)
        {
            return UrlEncode(value, Encoding.UTF8, encodeChar);
        }

        public static string UrlEncode(string value, Encoding enc, NeedsEncodingDelegate encodeChar)
        {
            StringBuilder sb = new StringBuilder();
            byte[] bytes = enc.GetBytes(value);

            foreach (byte code in bytes)
            {
                // With the default rule, 'é' becomes the UTF-8 bytes C3 A9 and is written
                // "%C3%A9", and a space becomes "%20" rather than '+'.
                char c = (char)code;
                if (!encodeChar(c))
                {
                    sb.Append(c);
                }
                else
                {
                    // X2 always gives two upper-case digits, so byte 10 becomes "%0A".
                    sb.Append(string.Format("%{0:X2}", code));
                }
            }

            return sb.ToString();
        }
        #endregion

        #region UrlDecode methods
        public static string UrlDecode(string value)
        {
            return UrlDecode(value, Encoding.UTF8);
        }

        public static string UrlDecode(string value, Encoding enc)
        {
            // The capacity is the input length, because each input character produces at most one
            // byte.
            using (MemoryStream memStream = new MemoryStream(value.Length))
            {
                for (int n = 0; n < value.Length; ++n)
                {
                    char c = value[n];
                    if (c == '+')
                    {
                        memStream.WriteByte((byte)' ');
                    }
                    else if (c == '%' && n + 2 < value.Length)
                    {
                        // The check above requires both hex digits to exist, so a trailing "%4" is
                        // copied as is.
                        string hex = string.Format("{0}{1}", value[n + 1], value[n + 2]);

                        try
                        {
                            // Parsing as hex rejects non-hex text such as "%zz" with a
                            // FormatException. The '%' is then written literally and the following
                            // characters are handled on the next passes.
                            byte val = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                            memStream.WriteByte(val);
                            n += 2;
                        }
                        catch (FormatException)
                        {
                            memStream.WriteByte((byte)c);
                        }
                    }
                    else
                    {
                        memStream.WriteByte((byte)c);
                    }
                }

                // GetBuffer can be longer than what was written, so only the first Length bytes
                // are decoded.
                return enc.GetString(memStream.GetBuffer(), 0, (int)memStream.Length);
            }
        }
        #endregion

        #region Private helper methods
        /// <summary>
        /// Letters, digits and the punctuation listed below pass through unchanged. Every other
        /// byte, such as '~' or a space, is percent-encoded.
        /// </summary>
        private static bool NeedsEncoding(char code)
        {
            bool encode = true;

            // don't encode simple characters
            if (code >= 'a' && code <= 'z' ||
                code >= 'A' && code <= 'Z' ||
                code >= '0' && code <= '9')
            {
                encode = false;
            }
            else
            {
                // don't encode the following ever
                switch (code)
                {
                    case '!':
                    case '\'':
                    case '(':
                    case ')':
                    case '*':
                    case '-':
                    case '.':
                    case '_':
                        {
                            encode = false;
                            break;
                        }

                    default:
                        break;
                }
            }

            return encode;
        }
        #endregion
    }
}
