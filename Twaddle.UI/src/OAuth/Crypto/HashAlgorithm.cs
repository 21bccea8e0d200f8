/*
 * Declares abstract hashing contracts: hashing a buffer, reporting the hash size and the last
 * hash. KeyedHashAlgorithm adds a readable and writable key.
 */
namespace Twaddle.UI.OAuth.Crypto
{
	public abstract class HashAlgorithm
	{
		protected HashAlgorithm()
		{
		}

		public abstract byte[] ComputeHash(byte[] buffer);

		public abstract int HashSize
		{
			get;
		}

		public abstract byte[] Hash
		{
			get;
		}
	}

	public abstract class KeyedHashAlgorithm : HashAlgorithm
	{
		// Methods

		protected KeyedHashAlgorithm()
		{
		}

		// Properties
		public abstract byte[] Key
		{
			get;
			set;
		}
	}

}
