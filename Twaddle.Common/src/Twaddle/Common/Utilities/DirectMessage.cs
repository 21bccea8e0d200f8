/*
 * Helpers for direct messages: building one from a database row, choosing the overlay icons shown
 * with it, and fetching one by id through the direct-message repository. FromReader reads the
 * current row's fields, optionally under a column prefix. DetermineAttributes and SentAttribute
 * share the sent image name, so a sent message's marker is the same from either.
 */
namespace Twaddle.Common.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Twaddle.Common.Extensions;
    using Twaddle.Common.Repository;
    using Twaddle.Common.Repository.Database;
    using Twaddle.Common.Twitter.Types;
    using Twaddle.Interface.Twitter;
    using Twaddle.Interface;

    public static class DirectMessage
    {
        private const string kAttributeImageReceived = "dm_received.png";
        private const string kAttributeImageSent = "dm_sent.png";

        public static IDirectMessage FromReader(IDataReader reader)
        {
            return FromReader(reader, string.Empty);
        }

        public static IDirectMessage FromReader(IDataReader reader, string prefix)
        {
            Twaddle.Common.Twitter.Types.DirectMessage dm = null;

            // A null reader yields null rather than an empty message.
            if (reader != null)
            {
                dm = new Twaddle.Common.Twitter.Types.DirectMessage();
                dm.id = reader.Value<long>(prefix, "Id"); 
                dm.sender_id = reader.Value<long>(prefix, "SentByUserId"); 
                dm.recipient_id = reader.Value<long>(prefix, "RecipientUserId");
                dm.text = reader.Value<string>(prefix, "Text");
                dm.CreatedAt = reader.Value<DateTime>(prefix, "CreatedAt");
            }

            return dm;
        }

        public static OverlayIconInfo[] DetermineAttributes(IDirectMessage dm, bool received)
        {
            List<OverlayIconInfo> overlays = new List<OverlayIconInfo>();

            if (received)
            {
                // A received message overlays the recipient's avatar and a sent one the sender's;
                // a sender id of 42, for example, gives the path ../AvatarCache/42.
                overlays.Add(new OverlayIconInfo(string.Format("../AvatarCache/{0}", dm.Recipient.Id), OverlayIconInfo.IconLocation.BottomRight, OverlayIconInfo.DrawingOptions.Border));
                overlays.Add(new OverlayIconInfo(kAttributeImageReceived, OverlayIconInfo.IconLocation.BottomLeft));
            }
            else
            {
                overlays.Add(new OverlayIconInfo(string.Format("../AvatarCache/{0}", dm.Sender.Id), OverlayIconInfo.IconLocation.BottomRight, OverlayIconInfo.DrawingOptions.Border));
                overlays.Add(new OverlayIconInfo(kAttributeImageSent, OverlayIconInfo.IconLocation.BottomLeft));
            }

            return overlays.ToArray();
        }

        /// <summary>
        /// Returns a new overlay equal to the second entry DetermineAttributes builds for a sent
        /// message.
        /// </summary>
        public static OverlayIconInfo SentAttribute()
        {
            return new OverlayIconInfo(kAttributeImageSent, OverlayIconInfo.IconLocation.BottomLeft);
        }

        /// <summary>
        /// Wraps a repository made from the given factory so that a message can be fetched by key;
        /// Fetch returns whatever ById returns, including for a missing id.
        /// </summary>
        public class MissFactory
        {
            IDirectMessageRepository fRepository;

            public MissFactory(IDatabaseFactory factory)
            {
                fRepository = RepositoryFactory.DirectMessageRepository(factory);
            }

            public IDirectMessage Fetch(long key)
            {
                return fRepository.ById(key);
            }
        }
    }
}
