/*
 * Read-only view of a Twitter status: its text, author, reply links, an optional retweeted status
 * and optional coordinates, with ordering and equality required between statuses.
 */
using System;

namespace Twaddle.Interface.Twitter {
    public interface IStatus : IComparable<IStatus>, IEquatable<IStatus> {
        
        long Id { get; }

        DateTime CreatedAt { get; }

        string Text { get; }

        string Source { get; }

        bool Truncated { get; }

        long? InReplyToStatusId { get; }

        long? InReplyToUserId { get; }

        bool Favourited { get; }

        string InReplyToScreenName { get; }

        IUser User { get; }

        IStatus RetweetedStatus { get; }

        /// <summary>
        /// Nullable, so a status may carry no location.
        /// </summary>
        float? Latitude { get; }

        float? Longitude { get; }
        
        string Place { get; }

    }
}
