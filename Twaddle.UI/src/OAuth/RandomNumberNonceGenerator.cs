/*
 * Generates a random decimal numeric string from four cryptographically random bytes, giving
 * numbers from 123400 up to 9999998.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
    public class RandomNumberNonceGenerator : INonceGenerator, IDependency
    {
        public string Generate()
        {
            byte[] data = new byte[4];
            RandomNumberGenerator generator = new RNGCryptoServiceProvider();
            generator.GetBytes(data);
            uint value = BitConverter.ToUInt32(data, 0);
            // The modulo keeps value below 9876599, so the int cast cannot overflow; value 10
            // gives "123410".
            return (123400 + (int)(value % (9999999 - 123400))).ToString();
        }
    }
}
