using System;

namespace Twaddle.Interface.Twitter {

    /// <summary>
    /// A user object with included status.
    /// </summary>
    public interface IUserWithStatus : IUser,
            IComparable<IUser>,
            IEquatable<IUser>,
            IComparable<IUserWithStatus>,
            IEquatable<IUserWithStatus> {

        /// <summary>
        /// The user's latest post, carried alongside the inherited profile fields.
        /// </summary>
        IStatus Status { get; }

    }
}
