/*
 * Wraps the CryptoAPI functions of coredll in static groups for contexts, hashes and random bytes,
 * and each wrapper passes the native result to Check. A hash is used in order: AcquireContext,
 * CreateHash, HashData as often as needed, GetHashParam, then DestroyHash. ReleaseContext comes
 * after the hashes made from that context are destroyed. Rand needs no context from the caller,
 * because it acquires and releases its own around each request.
 */
using System;
using System.Runtime.InteropServices;

namespace Twaddle.UI.OAuth.Crypto.Internal
{
	/// <summary>
	/// CryptoAPI calls of coredll; every failed call throws a CryptographicException with the last
	/// error code.
	/// </summary>
	internal static partial class NativeMethods
	{
		private const uint PROV_RSA_FULL = 1;
		private const uint CRYPT_VERIFYCONTEXT = 0xF0000000;
		private const uint HP_HASHVAL = 2;

		public enum CalgHash : uint
		{
			SHA = (uint)AlgClass.HASH | (uint)AlgType.ANY | 4
		}

		public static class Context
		{
			/// <summary>
			/// A context with no key container, enough for hashing and random bytes.
			/// </summary>
			public static IntPtr AcquireContext()
			{
				IntPtr context;
				// Null container and provider names select the default provider of the
				// PROV_RSA_FULL type.
				Check(CryptAcquireContext(out context, null, null, PROV_RSA_FULL, CRYPT_VERIFYCONTEXT));
				return context;
			}

			public static void ReleaseContext(IntPtr context)
			{
				Check(CryptReleaseContext(context, 0));
			}
		}

		public static class Hash
		{
			public static IntPtr CreateHash(IntPtr context, CalgHash algorithm)
			{
				IntPtr hash;
				// No key handle and no flags are passed, so this is a plain unkeyed hash; the
				// returned handle must later go to DestroyHash.
				Check(CryptCreateHash(context, (uint)algorithm, IntPtr.Zero, 0, out hash));
				return hash;
			}

			public static void HashData(IntPtr hash, byte[] data)
			{
				Check(CryptHashData(hash, data, (uint)data.Length, 0));
			}

			/// <summary>
			/// Asks for the size first, then for the value; the hash can take no more data after this.
			/// </summary>
			public static byte[] GetHashParam(IntPtr hash)
			{
				uint length = 0;
				Check(CryptGetHashParam(hash, HP_HASHVAL, null, ref length, 0));
				byte[] value = new byte[length];
				// length goes in as the size of the buffer and comes back as the number of bytes
				// written.
				Check(CryptGetHashParam(hash, HP_HASHVAL, value, ref length, 0));
				return value;
			}

			public static void DestroyHash(IntPtr hash)
			{
				Check(CryptDestroyHash(hash));
			}
		}

		public static class Rand
		{
			public static byte[] GetRandomBytes(int count)
			{
				byte[] data = new byte[count];
				IntPtr context = Context.AcquireContext();
				try
				{
					Check(CryptGenRandom(context, (uint)count, data));
				}
				finally
				{
					// The release sits in finally so a failed CryptGenRandom still frees the
					// context; if the release also fails, its exception is the one the caller
					// sees.
					Context.ReleaseContext(context);
				}
				return data;
			}
		}

		private static void Check(bool succeeded)
		{
			if (!succeeded)
			{
				// The error code comes from Marshal.GetLastWin32Error, which holds a value only
				// because every import sets SetLastError = true, and it must be read before
				// another native call replaces it.
				throw new System.Security.Cryptography.CryptographicException(Marshal.GetLastWin32Error());
			}
		}

		[DllImport("coredll.dll", EntryPoint = "CryptAcquireContextW", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool CryptAcquireContext(out IntPtr phProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern bool CryptCreateHash(IntPtr hProv, uint Algid, IntPtr hKey, uint dwFlags, out IntPtr phHash);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern bool CryptHashData(IntPtr hHash, byte[] pbData, uint dwDataLen, uint dwFlags);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern bool CryptGetHashParam(IntPtr hHash, uint dwParam, byte[] pbData, ref uint pdwDataLen, uint dwFlags);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern bool CryptDestroyHash(IntPtr hHash);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern bool CryptGenRandom(IntPtr hProv, uint dwLen, byte[] pbBuffer);
	}
}
