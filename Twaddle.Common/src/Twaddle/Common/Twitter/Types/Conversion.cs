using System;
using System.Globalization;
namespace Twaddle.Common.Twitter.Types
{
    /// <summary>
    /// Conversion helper functions
    /// </summary>
    internal static class Conversion
    {
        #region Public Methods

        /// <summary>
        /// Converts from a string to a boolean value
        /// </summary>
        /// <param name="value">The value.</param>
        public static bool ParseBool(string value)
        {
            // Returns false when the value is missing or invalid.
            return ParseBool(value, false);
        }

        /// <summary>
        /// Converts from a string to a boolean value
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="defaultValue">The default value.</param>
        public static bool ParseBool(string value, bool defaultValue)
        {
            // Any parse failure, including null, gives defaultValue instead of an exception.
            bool result = defaultValue;

            try
            {
                result = bool.Parse(value);
            }
            catch
            {
                result = defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Converts from a string to integer value
        /// </summary>
        /// <param name="value">The value.</param>
        public static int ParseInt(string value)
        {
            // -1 marks a missing or invalid number, so a real value of -1 cannot be told apart
            // from a failure.
            return ParseInt(value, -1);
        }

        /// <summary>
        /// Converts from a string to integer value
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="defaultValue">The default value.</param>
        public static int ParseInt(string value, int defaultValue)
        {
            int result = defaultValue;

            try
            {
                // Parsed with the current culture; overflow also falls back to defaultValue.
                result = int.Parse(value);
            }
            catch
            {
                result = defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Converts from a string to a long integer value
        /// </summary>
        /// <param name="value">The value.</param>
        public static long ParseInt64(string value)
        {
            // -1 marks a missing or invalid value, as with ParseInt.
            return ParseInt64(value, -1);
        }

        /// <summary>
        /// Converts from a string to a long integer value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="defaultValue">The default value.</param>
        public static long ParseInt64(string value, long defaultValue)
        {
            long result = defaultValue;

            try
            {
                result = long.Parse(value);
            }
            catch
            {
                result = defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Converts from a string to a date value
        /// </summary>
        /// <param name="value">The value.</param>
        public static DateTime ParseDateTime(string value)
        {
            // DateTime.MinValue marks a date that could not be read.
            return ParseDateTime(value, DateTime.MinValue);
        }

        /// <summary>
        /// Converts from a string to a date value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="defaultValue">The default value.</param>
        public static DateTime ParseDateTime(string value, DateTime defaultValue)
        {
            DateTime result = defaultValue;
            try
            {
                // Expects timestamps like "Wed Aug 27 13:08:45 +0000 2008". The offset is applied,
                // so the result is in local time.
                result = DateTime.ParseExact(value, "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture);
            }
            catch
            {
                try
                {
                    // Any other form is read with the current culture before giving up.
                    result = DateTime.Parse(value);
                }
                catch
                {
                    result = defaultValue;
                }
            }

            return result;
        }

        #endregion
    }
}
