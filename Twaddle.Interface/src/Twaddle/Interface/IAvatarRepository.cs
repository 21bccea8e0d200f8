using System;
using System.Collections.Generic;

namespace Twaddle.Interface
{
	/// <summary>
	/// The avatar pictures stored on the device.
	/// </summary>
	public interface IAvatarRepository : IDependency
	{
		string PathForUser(long userId);
		bool Exists(long userId);
		void Store(long userId, byte[] data);
	}

	/// <summary>
	/// The avatar picture address known for each user.
	/// </summary>
	public interface IAvatarURLRepository : IDependency
	{
		string ByUserId(long userId);
		Dictionary<long, Uri> AvatarURLs();
		void UpdateURLs(Dictionary<long, string> urls);
	}
}
