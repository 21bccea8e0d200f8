/*
 * Helpers that turn statuses into what the interface shows and stores: display text, overlay
 * icons, mentioned screen names and a Status built from a database row. Text and the mention
 * helpers decode HTML entities before use. Retweets are rendered through RetweetText, so the
 * original author and text are shown. MissFactory wraps a status repository created from a
 * database factory and fetches a single status by id.
 */
using System;
using Twaddle.Interface.Twitter;
using System.Collections.Generic;
using Twaddle.Interface;
using System.Text;
using Twaddle.Common.Repository;
using System.Data;
using Twaddle.Common.Twitter.Types;
using Twaddle.Common.Extensions;
namespace Twaddle.Common.Utilities
{
    public static class Status
    {
        public class MissFactory
        {
            private IStatusRepository fRepository;

            public MissFactory(IDatabaseFactory factory)
            {
                fRepository = RepositoryFactory.StatusRespository(factory);
            }

            public IStatus Fetch(long key)
            {
                return fRepository.ById(key, true);
            }
        }

        #region Concrete methods
        /// <summary>
        /// Icon file names used for the overlays; the reply icon is shared by DetermineAttributes
        /// and ReplyAttribute.
        /// </summary>
        private const string kAttributeImageFavourite = "favourite.png";
        private const string kAttributeImageProtected = "protected.png";
        private const string kAttributeImageReply = "reply.png";
        private const string kAttributeImageRetweet = "retweet.png";

        public static string Text(IStatus status)
        {
            string text = string.Empty;
            // For a retweet the text comes from the retweeted status and its author, so author bob
            // with text hi gives RT @bob: hi; entity decoding then runs on whichever text was
            // chosen.
            if (status.RetweetedStatus != null)
            {
                text = RetweetText(status.RetweetedStatus, status.RetweetedStatus.User);
            }
            else
            {
                text = status.Text;
            }
            return Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(text);
        }

        public static OverlayIconInfo[] DetermineAttributes(IStatus status)
        {
            // Overlays are added in a fixed order: favourite top-left, protected top-right, then
            // either the retweet pair or the reply pair in the bottom corners. For example, a
            // favourited retweet yields three entries: favourite, retweet icon and the retweeted
            // author's avatar.
            List<OverlayIconInfo> overlays = new List<OverlayIconInfo>();

            if (status.Favourited)
            {
                overlays.Add(new OverlayIconInfo(kAttributeImageFavourite, OverlayIconInfo.IconLocation.TopLeft));
            }
            if (status.User != null && status.User.Protected)
            {
                overlays.Add(new OverlayIconInfo(kAttributeImageProtected, OverlayIconInfo.IconLocation.TopRight));
            }
            // Retweet and reply overlays share the bottom corners, so only one of the two sets is
            // added.
            if (status.RetweetedStatus != null)
            {
                overlays.Add(new OverlayIconInfo(kAttributeImageRetweet, OverlayIconInfo.IconLocation.BottomLeft));
                // The avatar overlay names a path of the form ../AvatarCache/ followed by the user
                // id, and is drawn with a border.
                overlays.Add(new OverlayIconInfo(string.Format("../AvatarCache/{0}", status.RetweetedStatus.User.Id), OverlayIconInfo.IconLocation.BottomRight, OverlayIconInfo.DrawingOptions.Border));
            }
            else
            {
                if (status.InReplyToUserId != null)
                {
                    overlays.Add(new OverlayIconInfo(string.Format("../AvatarCache/{0}", status.InReplyToUserId), OverlayIconInfo.IconLocation.BottomRight, OverlayIconInfo.DrawingOptions.Border));
                }
                // Any one of the three reply fields is enough for the reply icon, while the avatar
                // needs InReplyToUserId; a status with only InReplyToScreenName set gets the icon
                // but no avatar.
                if (!string.IsNullOrEmpty(status.InReplyToScreenName) ||
                    status.InReplyToStatusId != null ||
                    status.InReplyToUserId != null)
                {
                    overlays.Add(new OverlayIconInfo(kAttributeImageReply, OverlayIconInfo.IconLocation.BottomLeft));
                }
            }

            return overlays.ToArray();
        }

        /// <summary>
        /// The same reply overlay that DetermineAttributes adds, for callers that need it on its
        /// own.
        /// </summary>
        public static OverlayIconInfo ReplyAttribute()
        {
            return new OverlayIconInfo(kAttributeImageReply, OverlayIconInfo.IconLocation.BottomLeft);
        }

        public static List<string> MentionedUsers(IUserInfo currentUser, IStatus status, bool includePostedUser)
        {
            List<string> users = Twaddle.Common.Utilities.Text.MentionedUsers(currentUser, Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(status.Text));
            // The posting user is appended last, with no check whether the name is already in the
            // list.
            if (includePostedUser)
            {
                users.Add(status.User.ScreenName);
            }
            return users;
        }

        public static string MentionedUsers(IUserInfo currentUser, IStatus status, bool includePostedUser, string prefix, string suffix)
        {
            List<string> users = Twaddle.Common.Utilities.Text.MentionedUsers(currentUser, Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(status.Text));
            StringBuilder builder = new StringBuilder();
            if (includePostedUser)
            {
                users.Add(status.User.ScreenName);
            }
            // Each name is wrapped in prefix and suffix with nothing between entries; prefix @ and
            // suffix a space with users ann and bob gives @ann @bob with a trailing space.
            foreach (string user in users)
            {
                builder.Append(prefix);
                builder.Append(user);
                builder.Append(suffix);
            }

            return builder.ToString();
        }

        static public IStatus FromReader(IDataReader reader)
        {
            // Reads columns with no prefix.
            return FromReader(reader, string.Empty);
        }

        /// <summary>
        /// Returns null for a null reader. It reads the reader's current row and never calls Read
        /// itself, so the caller positions the reader first. The prefix goes to every column
        /// lookup, so one mapping can read columns that share a name prefix.
        /// </summary>
        static public IStatus FromReader(IDataReader reader, string prefix)
        {
            Twaddle.Common.Twitter.Types.Status StatusResult = null;
            if (reader != null)
            {
                StatusResult = new Twaddle.Common.Twitter.Types.Status();
                StatusResult.id = reader.Value<long>(prefix, "Id");
                StatusResult.CreatedAt = reader.Value<DateTime>(prefix, "CreatedAt");
                StatusResult.text = reader.Value<string>(prefix, "Text");
                StatusResult.source = reader.Value<string>(prefix, "Source");
                StatusResult.truncated = reader.Value<bool>(prefix, "Truncated");
                // The reply ids are read with -1 passed as the fallback value.
                StatusResult.InReplyToStatusId = reader.Value<long>(prefix, "InReplyToStatusId", -1);
                StatusResult.InReplyToUserId = reader.Value<long>(prefix, "InReplyToUserId", -1);
                StatusResult.favorited = reader.Value<bool>(prefix, "Favourite");
                double? lat = reader.NullableValue<double>(prefix, "Latitude");
                double? lon = reader.NullableValue<double>(prefix, "Longitude");
                // Coordinates are kept only as a pair: if either column is null, both end up null.
                // Values that are present are narrowed from double to float.
                if (lat != null && lon != null)
                {
                    StatusResult.Latitude = Convert.ToSingle(lat.Value);
                    StatusResult.Longitude = Convert.ToSingle(lon.Value);
                }
                else
                {
                    StatusResult.Longitude = null;
                    StatusResult.Latitude = null;
                }
                // Place falls back to an empty string.
                StatusResult.place = reader.Value<string>(prefix, "Place", string.Empty);
            }
            return StatusResult;
        }

        /// <summary>
        /// Builds the retweet line from the given user's screen name and the status text without
        /// entity decoding; Text applies that afterwards.
        /// </summary>
        public static string RetweetText(IStatus status, IUser user)
        {
            return string.Format("RT @{0}: {1}", user.ScreenName, status.Text);
        }

        #endregion
    }
}
