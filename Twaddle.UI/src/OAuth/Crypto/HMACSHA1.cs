/*
 * Computes HMAC-SHA1 using native hash calls through NativeMethods, with the managed SHA-1 class
 * used only to shorten long keys. The constructors and the Key setter keep the key at no more than
 * 64 bytes. On each call, ComputeHash derives the inner and outer padded keys and runs two nested
 * SHA-1 passes, leaving the 20-byte result in Hash.
 */
using System;
using Twaddle.UI.OAuth.Crypto.Internal;

namespace Twaddle.UI.OAuth.Crypto
{
    public class HMACSHA1 : KeyedHashAlgorithm
    {
        private byte[] rgbInner;
        private byte[] rgbOuter;

        private byte[] key;
        private byte[] hash;

        public HMACSHA1()
        {
            // With no key given, a 64-byte random key is used, which fills the block exactly.
            key = NativeMethods.Rand.GetRandomBytes(64);
        }

        /// <summary>
        /// Each key byte is XORed with padding, and the remaining bytes equal padding. For example,
        /// a 20-byte key with 0x36 gives 20 mixed bytes followed by 44 bytes of 0x36. The key must
        /// be at most 64 bytes, which the constructors ensure.
        /// </summary>
        private byte[] KeySetup(byte[] key, byte padding)
        {
            // Allocate and zeroize the array.
            byte[] buffer = new byte[64];

            // Copy the key in the array.
            for (int i = 0; i < key.Length; i++)
            {
                buffer[i] = (byte)(key[i] ^ padding);
            }

            // Pad the key.
            for (int i = key.Length; i < 64; i++)
            {
                buffer[i] = padding;
            }

            return buffer;
        }

        public HMACSHA1(byte[] sessKey)
        {
            // A key longer than the 64-byte block is replaced by its 20-byte SHA-1 digest. A
            // shorter key is cloned, so later changes to the caller's array do not reach this
            // instance.
            if (sessKey.Length > 64)
            {
                using (System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create())
                {
                    key = sha1.ComputeHash(sessKey);

                    sha1.Clear();
                }
            }
            else
            {
                key = (byte[])sessKey.Clone();
            }
        }

        public override byte[] Key
        {
            get
            {
                return key;
            }
            set
            {
                // Taken as the constructor takes it: copied, or replaced by its SHA-1 digest when
                // longer than the 64-byte block.
                key = new HMACSHA1(value).Key;
            }
        }

        public override byte[] Hash { get { return hash; } }

        public override int HashSize
        {
            // 160 bits is the size of the 20-byte SHA-1 digest.
            get { return 160; }
        }

        public override byte[] ComputeHash(byte[] buffer)
        {
            byte[] tempHashBuffer = (byte[])buffer.Clone();

            rgbInner = KeySetup(key, 0x36);
            rgbOuter = KeySetup(key, 0x5c);

            IntPtr context = NativeMethods.Context.AcquireContext();

            // Perform the inner hash
            IntPtr hashProviderInner = NativeMethods.Hash.CreateHash(context, NativeMethods.CalgHash.SHA);
            // Inner pass: SHA-1 of the key XOR 0x36, followed by the message.
            NativeMethods.Hash.HashData(hashProviderInner, rgbInner);
            NativeMethods.Hash.HashData(hashProviderInner, tempHashBuffer);
            hash = NativeMethods.Hash.GetHashParam(hashProviderInner);
            NativeMethods.Hash.DestroyHash(hashProviderInner);

            // Perform the outer hash
            IntPtr hashProdiverOuter = NativeMethods.Hash.CreateHash(context, NativeMethods.CalgHash.SHA);
            // Outer pass: SHA-1 of the key XOR 0x5c, followed by the inner digest; its result is
            // the HMAC.
            NativeMethods.Hash.HashData(hashProdiverOuter, rgbOuter);
            NativeMethods.Hash.HashData(hashProdiverOuter, hash);
            hash = NativeMethods.Hash.GetHashParam(hashProdiverOuter);
            NativeMethods.Hash.DestroyHash(hashProdiverOuter);

            NativeMethods.Context.ReleaseContext(context);

            return hash;
        }
    }
}
