/*
 * Keeps a local store of user avatars up to date from whatever the event source retrieves. Each
 * retrieval handler passes its non-empty list to one of three Recurse methods. These read the
 * stored avatar URLs once, walk the items through the Examine methods to collect avatar URLs that
 * need fetching plus uncached user and status ids, then queue downloads on the command queue.
 * Downloaded users and statuses are saved and walked again with recursion off, so reply links are
 * followed only one level. Downloaded avatars are stored with their URLs, then the sink is told.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.AvatarDownloaderEventResponder
{
	public class Plugin : IEventResponderPlugin
	{
		/// <summary>
		/// Kept after Initialise because DownloadUsers, DownloadStatuses and the download handlers
		/// resolve more services from it at call time.
		/// </summary>
		private IDependencyResolver fResolver;
		private IEventSource fSource;
		private IEventSink fSink;
		private IAvatarRepository fAvatarRepo;
		private IAvatarURLRepository fAvatarURLRepo;
		private ICache<long, IUserWithStatus> fUserCache;
		private ICache<long, IStatus> fStatusCache;
		private ICommandQueue fCommandQueue;

		/// <summary>
		/// Must run before any event arrives, since every handler uses the services resolved here;
		/// the event subscriptions come last so handlers start only after the fields are set.
		/// </summary>
		public void Initialise(IDependencyResolver resolver)
		{
			fResolver = resolver;
			fSource = fResolver.Resolve<IEventSource>();
			fSink = fResolver.Resolve<IEventSink>();
			fAvatarRepo = fResolver.Resolve<IAvatarRepository>();
			fAvatarURLRepo = fResolver.Resolve<IAvatarURLRepository>();
			fUserCache = fResolver.Resolve<ICache<long, IUserWithStatus>>();
			fStatusCache = fResolver.Resolve<ICache<long, IStatus>>();
			fCommandQueue = fResolver.Resolve<ICommandQueue>();

			fSource.StatusesRetrieved += StatusesRetrieved;
			fSource.FriendsListRetrieved += FriendsListRetrieved;
			fSource.MentionsRetrieved += MentionsRetrieved;

			fSource.SentDirectMessagesRetrieved += SentDirectMessagesRetrieved;
			fSource.ReceivedDirectMessagesRetrieved += ReceivedDirectMessagesRetrieved;
	
			fSource.StatusesForUserRetrieved += StatusesForUserRetrieved;
			fSource.RetweetsToMeRetrieved += RetweetsToMeRetrieved;
		}

		public string Id
		{
			get { return "Twaddle.Plugin.Basic.AvatarDownloaderEventResponder"; }
		}

		public string Name
		{
			get { return "Avatar Downloader"; }
		}

		public string Description
		{
			get { return "Downloads the Avatars of the users you communicate with"; }
		}

		public IPluginConfiguration Configuration(IAppSettings settings)
		{
			return null;
		}

		public UsageAmount Data
		{
			get { return UsageAmount.High; }
		}

		public UsageAmount Memory
		{
			get { return UsageAmount.Medium; }
		}

		public UsageAmount CPU
		{
			get { return UsageAmount.Medium; }
		}

		public UsageAmount Battery
		{
			get { return UsageAmount.Medium; }
		}

		public UsageAmount Storage
		{
			get { return UsageAmount.High; }
		}

		private void StatusesRetrieved(IPlugin source, IList<IStatus> statuses)
		{
			// An empty list returns at once, without reading the stored URLs.
			if (statuses.Count > 0)
			{
				RecurseStatuses(statuses, true);
			}
		}

		private void StatusesForUserRetrieved(IPlugin source, IUser user, IList<IStatus> statuses)
		{
			if (statuses.Count > 0)
			{
				RecurseStatuses(statuses, true);
			}
		}

		private void ReceivedDirectMessagesRetrieved(IPlugin source, IList<IDirectMessage> messages)
		{
			if (messages.Count > 0)
			{
				RecurseMessages(messages);
			}
		}

		private void SentDirectMessagesRetrieved(IPlugin source, IList<IDirectMessage> messages)
		{
			if (messages.Count > 0)
			{
				RecurseMessages(messages);
			}
		}

		private void MentionsRetrieved(IPlugin source, IList<IStatus> mentions)
		{
			if (mentions.Count > 0)
			{
				RecurseStatuses(mentions, true);
			}
		}

		private void FriendsListRetrieved(IPlugin source, IList<IUserWithStatus> friends)
		{
			if (friends.Count > 0)
			{
				RecurseUsers(friends, true);
			}
		}

		private void RetweetsToMeRetrieved(IPlugin source, IList<IStatus> retweets)
		{
			if (retweets.Count > 0)
			{
				RecurseStatuses(retweets, true);
			}
		}

		/// <summary>
		/// Direct messages carry full sender and recipient users, so only avatars are queued here,
		/// with no user or status lookups.
		/// </summary>
		private void RecurseMessages(IList<IDirectMessage> messages)
		{
			Dictionary<long, Uri> existing = fAvatarURLRepo.AvatarURLs();
			Dictionary<long, Uri> fetch = new Dictionary<long, Uri>();
			foreach (IDirectMessage message in messages)
			{
				ExamineMessage(message, ref existing, ref fetch);
			}
			DownloadAvatars(fetch);
		}

		/// <summary>
		/// The stored URLs are read once per batch and not updated during the walk. Duplicates are
		/// absorbed because fetch is keyed by user id and the id lists are checked before adding.
		/// Users are queued before statuses, and both before the avatar batch.
		/// </summary>
		private void RecurseStatuses(IList<IStatus> statuses, bool recurse)
		{
			Dictionary<long, Uri> existing = fAvatarURLRepo.AvatarURLs();
			Dictionary<long, Uri> fetch = new Dictionary<long, Uri>();
			List<long> findStatus = new List<long>();
			List<long> findUser = new List<long>();
			foreach (IStatus status in statuses)
			{
				ExamineStatus(status, recurse, ref findStatus, ref findUser, ref existing, ref fetch);
			}
			DownloadUsers(findUser);
			DownloadStatuses(findStatus);
			DownloadAvatars(fetch);
		}

		private void RecurseUsers(IList<IUserWithStatus> users, bool recurse)
		{
			Dictionary<long, Uri> existing = fAvatarURLRepo.AvatarURLs();
			Dictionary<long, Uri> fetch = new Dictionary<long, Uri>();
			List<long> findStatus = new List<long>();
			List<long> findUser = new List<long>();
			foreach (IUserWithStatus user in users)
			{
				ExamineUser(user, recurse, ref findStatus, ref findUser, ref existing, ref fetch);
			}
			DownloadUsers(findUser);
			DownloadStatuses(findStatus);
			DownloadAvatars(fetch);
		}

		/// <summary>
		/// Checks the user's own avatar, then with recurse on looks at the user's latest status. A
		/// cached reply-to status is examined for its author only, with recurse false, and an
		/// uncached one has its id queued. A cached reply-to user has its avatar checked, and an
		/// uncached one has its id queued.
		/// </summary>
		private void ExamineUser(IUserWithStatus user, bool recurse, ref List<long> statuses, ref List<long> users, ref Dictionary<long, Uri> existingUrls, ref Dictionary<long, Uri> downloadUrls)
		{
			if (AvatarUpdateRequired(user.Id, user.ProfileImageURL, ref existingUrls))
			{
				downloadUrls[user.Id] = user.ProfileImageURL;
			}


			if (recurse && (user.Status != null))
			{
				if (user.Status.InReplyToStatusId != null)
				{
					IStatus status = fStatusCache.Fetch(user.Status.InReplyToStatusId.Value);
					if (status != null)
					{
						ExamineStatus(status, false, ref statuses, ref users, ref existingUrls, ref downloadUrls);
					}
					else
					{
						if (!statuses.Contains(user.Status.InReplyToStatusId.Value))
						{
							statuses.Add(user.Status.InReplyToStatusId.Value);
						}
					}
				}
				if (user.Status.InReplyToUserId != null)
				{
					IUserWithStatus inReplyToUser = fUserCache.Fetch(user.Status.InReplyToUserId.Value);
					if (inReplyToUser != null)
					{
						if (AvatarUpdateRequired(inReplyToUser.Id, inReplyToUser.ProfileImageURL, ref existingUrls))
						{
							downloadUrls[inReplyToUser.Id] = inReplyToUser.ProfileImageURL;
							return;
						}
					}
					else
					{
						if (!users.Contains(user.Status.InReplyToUserId.Value))
						{
							users.Add(user.Status.InReplyToUserId.Value);
						}
					}
				}
			}
		}


		/// <summary>
		/// Checks the author's avatar; with recurse on it also covers the reply-to user, the
		/// reply-to status's author and the retweeted status's author. Cache misses add ids for
		/// DownloadUsers and DownloadStatuses, and the retweeted status itself is walked no
		/// further.
		/// </summary>
		private void ExamineStatus(IStatus status, bool recurse, ref List<long> statuses, ref List<long> users, ref Dictionary<long, Uri> existingUrls, ref Dictionary<long, Uri> downloadUrls)
		{
			if (AvatarUpdateRequired(status.User.Id, status.User.ProfileImageURL, ref existingUrls))
			{
				downloadUrls[status.User.Id] = status.User.ProfileImageURL;
			}
			if (recurse)
			{
				if (status.InReplyToUserId != null)
				{
					IUserWithStatus inReplyToUser = fUserCache.Fetch(status.InReplyToUserId.Value);
					if (inReplyToUser != null)
					{
						if (AvatarUpdateRequired(inReplyToUser.Id, inReplyToUser.ProfileImageURL, ref existingUrls))
						{
							downloadUrls[inReplyToUser.Id] = inReplyToUser.ProfileImageURL;
						}

					}
					else
					{
						if (!users.Contains(status.InReplyToUserId.Value))
						{
							users.Add(status.InReplyToUserId.Value);
						}
					}
				}
				if (status.InReplyToStatusId != null)
				{
					IStatus inReplyToStatus = fStatusCache.Fetch(status.InReplyToStatusId.Value);
					if (inReplyToStatus != null)
					{
						if (AvatarUpdateRequired(inReplyToStatus.User.Id, inReplyToStatus.User.ProfileImageURL, ref existingUrls))
						{
							downloadUrls[inReplyToStatus.User.Id] = inReplyToStatus.User.ProfileImageURL;
						}
					}
					else
					{
						if (!statuses.Contains(status.InReplyToStatusId.Value))
						{
							statuses.Add(status.InReplyToStatusId.Value);
						}
					}
				}
				if (status.RetweetedStatus != null)
				{
					if (AvatarUpdateRequired(status.RetweetedStatus.User.Id, status.RetweetedStatus.User.ProfileImageURL, ref existingUrls))
					{
						downloadUrls[status.RetweetedStatus.User.Id] = status.RetweetedStatus.User.ProfileImageURL;
					}
				}
			}
		}

		private void ExamineMessage(IDirectMessage message, ref Dictionary<long, Uri> existingUrls, ref Dictionary<long, Uri> downloadUrls)
		{
			if (AvatarUpdateRequired(message.Sender.Id, message.Sender.ProfileImageURL, ref existingUrls))
			{
				downloadUrls[message.Sender.Id] = message.Sender.ProfileImageURL;
			}

			if (AvatarUpdateRequired(message.Recipient.Id, message.Recipient.ProfileImageURL, ref existingUrls))
			{
				downloadUrls[message.Recipient.Id] = message.Recipient.ProfileImageURL;
			}
		}

		private bool AvatarUpdateRequired(long userId, string url, ref Dictionary<long, Uri> existingUrls)
		{
			// The string is parsed with new Uri, which throws on a null or malformed value.
			return AvatarUpdateRequired(userId, new Uri(url), ref existingUrls);
		}

		/// <summary>
		/// A download is needed unless the repository holds an avatar for the user and the stored
		/// URL equals the current one. For example, a stored avatar whose stored URL ends in a.png,
		/// with a current URL ending in b.png, gives true. A stored avatar with no URL entry also
		/// gives true, as does a missing avatar whatever the map holds.
		/// </summary>
		private bool AvatarUpdateRequired(long userId, Uri url, ref Dictionary<long, Uri> existingUrls)
		{
			bool required = true;
			if (fAvatarRepo.Exists(userId))
			{
				if (existingUrls.ContainsKey(userId))
				{
					required = (existingUrls[userId] != url);
				}
			}
			return required;
		}

		/// <summary>
		/// Bundles every queued avatar into one command; the 0 passed as data comes back as the
		/// handler's int argument.
		/// </summary>
		private void DownloadAvatars(Dictionary<long, Uri> avatars)
		{
			if (avatars.Count > 0)
			{
				MultipleAvatarDownload command = new MultipleAvatarDownload();
				foreach (long userId in avatars.Keys)
				{
					command.AddRequest(userId, avatars[userId]);
				}
				fCommandQueue.Queue<List<DownloadInfo>, int>(command, 0, HandleAvatarDownloaded);
			}
		}

		/// <summary>
		/// Builds one User.Show child per id, signed with the current account's OAuth token and
		/// secret read at call time; the false passed as data reaches HandleUserDownload as its
		/// recurse argument.
		/// </summary>
		private void DownloadUsers(List<long> users)
		{
			if (users.Count > 0)
			{
				CompositeCommand<IUserWithStatus> command = new CompositeCommand<IUserWithStatus>();
				IUserInfo me = fResolver.Resolve<IUserInfo>();
				string token = me.OAuthToken;
				string secret = me.OAuthSecret;
				foreach (long userId in users)
				{
					command.AddChild(new Twaddle.Common.Twitter.User.Show(fResolver, token, secret, userId));
				}
				fCommandQueue.Queue<List<IUserWithStatus>, bool>(command, false, HandleUserDownload);
			}
		}

		/// <summary>
		/// Works like DownloadUsers, with one Status.Show per id, handled by HandleStatusDownload.
		/// </summary>
		private void DownloadStatuses(List<long> statuses)
		{
			if (statuses.Count > 0)
			{
				CompositeCommand<IStatus> command = new CompositeCommand<IStatus>();
				IUserInfo me = fResolver.Resolve<IUserInfo>();
				string token = me.OAuthToken;
				string secret = me.OAuthSecret;
				foreach (long statusId in statuses)
				{
					command.AddChild(new Twaddle.Common.Twitter.Status.Show(fResolver, token, secret, statusId));
				}
				fCommandQueue.Queue<List<IStatus>, bool>(command, false, HandleStatusDownload);
			}
		}

		/// <summary>
		/// Only successful downloads are stored and have their URL recorded. A user whose download
		/// failed stays without a stored avatar, so AvatarUpdateRequired returns true for them on a
		/// later event. The sink is notified once per batch, even when every download failed.
		/// </summary>
		private void HandleAvatarDownloaded(ICommand<List<DownloadInfo>> command, int data, List<DownloadInfo> results)
		{
			Dictionary<long, string> urls = new Dictionary<long, string>();
			foreach (DownloadInfo payload in results)
			{
				if (payload.Success)
				{
					fAvatarRepo.Store(payload.UserId, payload.Data);
					urls[payload.UserId] = payload.URL.ToString();
				}
			}
			fAvatarURLRepo.UpdateURLs(urls);
			fSink.OnAvatarsUpdated();
		}

		/// <summary>
		/// Saves the fetched statuses, then walks them with recurse set to the queued value, false.
		/// Their authors' avatars are fetched, but no further user or status lookups start from
		/// them.
		/// </summary>
		private void HandleStatusDownload(ICommand<List<IStatus>> command, bool recurse, List<IStatus> statuses)
		{
			Twaddle.Common.Repository.IStatusRepository repo = Twaddle.Common.Repository.RepositoryFactory.StatusRespository(fResolver.Resolve<IDatabaseFactory>());
			repo.UpdateStatusList(statuses);
			RecurseStatuses(statuses, recurse);
		}

		/// <summary>
		/// Same as HandleStatusDownload: the saved users are walked with recurse false, so only
		/// their own avatars are checked.
		/// </summary>
		private void HandleUserDownload(ICommand<List<IUserWithStatus>> command, bool recurse, List<IUserWithStatus> users)
		{
			Twaddle.Common.Repository.IUserWithStatusRepository repo = Twaddle.Common.Repository.RepositoryFactory.UserWithStatusRepository(fResolver.Resolve<IDatabaseFactory>());
			repo.UpdateUserList(users);
			RecurseUsers(users, recurse);
		}
	}
}
