/*
 * Read-only view of a Twitter user's profile, counts and account flags; implementers must also
 * supply ordering and equality between users, which IUserWithStatus keeps while adding a status.
 */
using System;

namespace Twaddle.Interface.Twitter {
    public interface IUser : IComparable<IUser>, IEquatable<IUser> {
        long Id { get; }

        string Name { get; }

        string ScreenName { get; }

        string Location { get; }

        string Description { get; }

        /// <summary>
        /// Image and profile links are typed as Uri rather than strings.
        /// </summary>
        Uri ProfileImageURL { get; }

        Uri Uri { get; }

        bool Protected { get; }

        int Followers { get; }

        int Friends { get; }

        int Favourites { get; }

        DateTime CreatedAt { get; }

        bool Following { get; }

        bool Notifications { get; }

        int UTCOffset { get; }

        int StatusCount { get; }

        bool GeoEnabled { get; }

        bool Verified { get; }

        string Language { get; }

        bool ContributorsEnabled { get; }

    }
}
