/*
 * Returns the whole seconds since 1970-01-01 UTC as a decimal string; Convert.ToInt64 rounds the
 * fractional seconds to the nearest integer.
 */
using System;
using System.Diagnostics.Contracts;
using System.Security.Cryptography;
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
    internal class UnixUTCTimestampGenerator :
        ITimestampGenerator
    {
        public string Generate()
        {
            return
                Convert.ToInt64((DateTime.UtcNow -
                                 new DateTime(1970, 1, 1, 0, 0, 0, 0)).
                                TotalSeconds).ToString();
        }
    }
}
