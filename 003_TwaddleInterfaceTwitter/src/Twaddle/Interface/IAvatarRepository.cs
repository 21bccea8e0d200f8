using System;
using System.Collections.Generic;
using System.Drawing;
using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	/// <summary>
	/// The avatar pictures stored on the device.
	/// </summary>
	public interface IAvatarRepository : IDependency
	{
		Bitmap ForUser(IUser user);
		Bitmap ForUser(long userId);
		string PathForUser(IUser user);
		string PathForUser(long userId);
		bool Exists(IUser user);
		bool Exists(long userId);
		void Store(IUser user, byte[] data);
		void Store(long userId, byte[] data);
	}

	/// <summary>
	/// The avatar picture address known for each user.
	/// </summary>
	public interface IAvatarURLRepository : IDependency
	{
		string ByUserId(long userId);
		Dictionary<long, Uri> AvatarURLs();
		Dictionary<long, Uri> AvatarURLs(Predicate<long> match);
		void UpdateURLs(Dictionary<long, string> urls);
	}
}
