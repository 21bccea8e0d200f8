/*
 * A direct message between two users, with ordering and equality against other messages.
 */
using System;

namespace Twaddle.Interface.Twitter
{
	public interface IDirectMessage : IComparable<IDirectMessage>, IEquatable<IDirectMessage>
	{
		long Id { get; }
		DateTime CreatedAt { get; }
		IUser Sender { get; }
		IUser Recipient { get; }
		string Text { get; }
	}
}
