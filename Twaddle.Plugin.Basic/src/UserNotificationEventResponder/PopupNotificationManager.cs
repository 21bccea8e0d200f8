/*
 * Keeps a queue of incoming statuses and direct messages and shows them one at a time in a single
 * soft-key notification popup. Each item is turned into HTML once, when it is added, with its text
 * escaped and its URLs made into command links. Add, Show and the popup's event handlers all take
 * the same lock, then change the item list and the current index, and call MakeStatusActive to
 * update the caption and text. The soft keys, the spinner arrows and the links in the HTML all
 * feed command strings into ResponseSubmitted, which removes, replies to or clears items and hides
 * the popup once the list is empty.
 */
using System;
using Microsoft.WindowsCE.Forms;
using Twaddle.Common.Utilities;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

using Twaddle.Plugin.Basic.UserNotificationEventResponder.ImprovedNotification;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder
{
    public sealed class PopupNotificationManager : IDisposable
    {
        /// <summary>
        /// These command strings are the response values that ResponseSubmitted switches on. The
        /// soft keys and the HTML links both carry them.
        /// </summary>
        private const string kCommandDismiss = "Dismiss";
        private const string kCommandDismissAll = "DismissAll";
        private const string kCommandReply = "Reply";
		private const string kCommandLaunchURL = "URL";

        /// <summary>
        /// Assigned to the popup's InitialDuration each time MakeStatusActive shows it.
        /// </summary>
        private const int kPopupDuration = 5000;
        
		private enum ItemType
		{
			Status,
			DirectMessage
		}
		
		/// <summary>
		/// Immutable snapshot of one queued item. Only one of fStatus and fMessage is set, and
		/// fType says which one.
		/// </summary>
		private class PopupItemInfo
		{
			private PopupNotificationManager.ItemType fType;
			private IStatus fStatus;
			private IDirectMessage fMessage;
			/// <summary>
			/// Copied from CreatedAt and shown as HH:mm in the caption.
			/// </summary>
			private DateTime fTime;

			/// <summary>
			/// Built once in the constructor, so the avatar lookup and HTML escaping happen at Add
			/// time, not each time the item is displayed.
			/// </summary>
			private string fContent;
		
			public PopupItemInfo(IDependencyResolver resolver, IStatus status)
			{
				this.fType    = PopupNotificationManager.ItemType.Status;
				this.fStatus  = status;
				this.fTime    = status.CreatedAt;
				this.fContent = BuildContent(resolver, status);
			}
			
			public PopupItemInfo(IDependencyResolver resolver, IDirectMessage message)
			{
				this.fType    = PopupNotificationManager.ItemType.DirectMessage;
				this.fMessage = message;
				this.fTime    = message.CreatedAt;
				this.fContent = BuildContent(resolver, message);
			}
			
			public PopupNotificationManager.ItemType Type
			{
				get
				{
					return this.fType;
				}
			}

			public IStatus Status
			{
				get
				{
					return this.fStatus;
				}
			}
			
			public IDirectMessage Message
			{
				get
				{
					return this.fMessage;
				}
			}
			
			/// <summary>
			/// Reads the id from whichever object matches fType. The 0 default is only reached if
			/// fType is neither value.
			/// </summary>
			public long Id
			{
				get
				{
					long result = 0;

					switch(this.fType)
					{
						case ItemType.DirectMessage:
							result = this.fMessage.Id;
							break;
						case ItemType.Status:
							result = this.fStatus.Id;
							break;
					}

					return result;
				}
			}
			
			public DateTime CreatedAt
			{
				get
				{
					return this.fTime;
				}
			}
			public string Content
			{
				get
				{
					return this.fContent;
				}
			}
			
			private string BuildContent(IDependencyResolver resolver, IStatus status)
			{
				StringBuilder builder = new StringBuilder();
				
                builder.Append("<html>");
                builder.Append("  <body>");
                builder.Append("    <div>");
                builder.Append("      <div style=\"float: left; width: 48px; margin-right: 5px;\">");
                builder.Append(string.Format(@"<img src=""file://{0}"" style=""border: solid 1px #000000"" />", resolver.Resolve<IAvatarRepository>().PathForUser(status.User.Id).Replace('\\', '/')));
                builder.Append("      </div>");
                builder.Append("      <div style=\"display: block; margin-left: 53px;\">");
                builder.Append("        <div style=\"display: inline; font-weight: 900; float: left;\">");
                // The screen name is escaped because it is written straight into markup.
                builder.Append(string.Format("{0}:&nbsp", HtmlEncode(status.User.ScreenName)));
                builder.Append("        </div>");
                builder.Append("        <div style=\"display: block;\">");
                builder.Append(ReplaceURLsWithLinks(Twaddle.Common.Utilities.Status.Text(status)));
                builder.Append("        </div>");
                builder.Append("        <div>");
                // The link's href is the bare command, so clicking it should reach the DismissAll
                // case in ResponseSubmitted.
                builder.Append(string.Format("          <a href=\"{0}\">Dismiss All</a>", kCommandDismissAll));
                builder.Append("        </div>");
                builder.Append("      </div>");
                builder.Append("    </div>");
                builder.Append("  </body>");
                builder.Append("</html>");
				
				return builder.ToString();
			}
			
			/// <summary>
			/// Same layout as the status version, but uses the sender's avatar and name and the raw
			/// message text.
			/// </summary>
			private string BuildContent(IDependencyResolver resolver, IDirectMessage message)
			{
				StringBuilder builder = new StringBuilder();
				
                builder.Append("<html>");
                builder.Append("  <body>");
                builder.Append("    <div>");
                builder.Append("      <div style=\"float: left; width: 48px; margin-right: 5px;\">");
                builder.Append(string.Format(@"<img src=""file://{0}"" style=""border: solid 1px #000000"" />", resolver.Resolve<IAvatarRepository>().PathForUser(message.Sender.Id).Replace('\\', '/')));
                builder.Append("      </div>");
                builder.Append("      <div style=\"display: block; margin-left: 53px;\">");
                builder.Append("        <div style=\"display: inline; font-weight: 900; float: left;\">");
                builder.Append(string.Format("{0}:&nbsp", HtmlEncode(message.Sender.ScreenName)));
                builder.Append("        </div>");
                builder.Append("        <div style=\"display: block;\">");
                builder.Append(ReplaceURLsWithLinks(message.Text));
                builder.Append("        </div>");
                builder.Append("        <div>");
                builder.Append(string.Format("          <a href=\"{0}\">Dismiss All</a>", kCommandDismissAll));
                builder.Append("        </div>");
                builder.Append("      </div>");
                builder.Append("    </div>");
                builder.Append("  </body>");
                builder.Append("</html>");
				
				return builder.ToString();
			}
			
			private static string ReplaceURLsWithLinks(string text)
			{
				StringBuilder builder = new StringBuilder();
				int position = 0;
				
				Regex regex = Text.URLRegEx;

				if(regex.IsMatch(text))
				{
					MatchCollection matches = regex.Matches(text);
					foreach (Match match in matches) 
					{
						builder.Append(HtmlEncode(text.Substring(position, match.Index - position)));
						builder.Append(string.Format(@"<a href=""{0}:{1}"">{1}</a>", kCommandLaunchURL, HtmlEncode(match.Value)));
						// Advances past the match so the next gap, or the tail, starts right after
						// it.
						position = match.Index + match.Length;
					}
				}

				// Runs whether or not anything matched. With no match, position is 0 and the whole
				// text is escaped.
				builder.Append(HtmlEncode(text.Substring(position)));

				return builder.ToString();
			}
			
			private static string HtmlEncode(string value)
			{
				// A null field becomes empty output instead of an exception.
				if(value == null)
				{
					return string.Empty;
				}
				
				StringBuilder builder = new StringBuilder(value.Length);
				foreach(char c in value)
				{
					switch(c)
					{
						case '&': builder.Append("&amp;"); break;
						case '<': builder.Append("&lt;"); break;
						case '>': builder.Append("&gt;"); break;
						case '"': builder.Append("&quot;"); break;
						case '\'': builder.Append("&#39;"); break;
						default: builder.Append(c); break;
					}
				}
				
				return builder.ToString();
			}
		}
		
		/// <summary>
		/// Holds the target for List.Exists. MatchStatus works only on an instance built from a
		/// status, and MatchMessage only on one built from a message, which is how Add pairs them.
		/// </summary>
		private class PopupItemInfoPredicate
		{
			private IStatus fStatus;
			private IDirectMessage fMessage;
			
			public PopupItemInfoPredicate(IDirectMessage target)
			{
				this.fMessage = target;
			}
			
			public PopupItemInfoPredicate(IStatus target)
			{
				this.fStatus = target;
			}
			
			public bool MatchMessage(PopupItemInfo candidate)
			{
				return (candidate.Type == PopupNotificationManager.ItemType.DirectMessage) && (this.fMessage.Id == candidate.Id);
			}
			
			public bool MatchStatus(PopupItemInfo candidate)
			{
				return (candidate.Type == PopupNotificationManager.ItemType.Status) && (this.fStatus.Id == candidate.Id);
			}
		}

		// Class members
        private object                fLock = new Object();
        /// <summary>
        /// Items kept in arrival order. The popup shows the one at fIndex.
        /// </summary>
        private List<PopupItemInfo>   fNotification = new List<PopupItemInfo>();
        /// <summary>
        /// Index of the displayed item. MakeStatusActive only assigns it when the index is within
        /// range.
        /// </summary>
        private int                   fIndex;
        /// <summary>
        /// One popup is reused for every item. Only its caption and text change.
        /// </summary>
        private NotificationWithSoftKeys fPopUp = new NotificationWithSoftKeys();
        
        private IDependencyResolver   fResolver;

		//Methods
        public PopupNotificationManager(IDependencyResolver resolver)
        {
            this.fResolver = resolver;

            // The factory is disposed as soon as the icon has been created.
            using(IImageFactory factory = this.fResolver.Resolve<IImageFactory>())
            {
                this.fPopUp.Icon  = factory.Icon("Twaddle.ico", PathBase.ApplicationWorkingDirectory, 16, 16);
            }
            // Spinners give the popup previous and next arrows, which are routed to SpinnerClick.
            this.fPopUp.Spinners = true;
            this.fPopUp.Silent = true;
            this.fPopUp.SpinnerClick += new SpinnerClickEventHandler(this.SpinnerClick);
            this.fPopUp.ResponseSubmitted += new ResponseSubmittedEventHandler(this.ResponseSubmitted);
            // Both soft keys use StayOpen, so closing is left to this class, which sets Visible to
            // false.
            this.fPopUp.LeftSoftKey = new NotificationSoftKey(SoftKeyType.StayOpen, PopupNotificationManager.kCommandDismiss);
            this.fPopUp.LeftSoftKeyClick += new EventHandler(this.LeftSoftKeyClick);
            this.fPopUp.RightSoftKey = new NotificationSoftKey(SoftKeyType.StayOpen, PopupNotificationManager.kCommandReply);
            this.fPopUp.RightSoftKeyClick += new EventHandler(this.RightSoftKeyClick);
        }
        
        ~PopupNotificationManager()
        {
           this.Dispose(false);
        }
        
        public void Add(IStatus item)
        {
			this.Add(item, false);
        }
        
        /// <summary>
        /// Items whose id is already queued are ignored, so a duplicate neither adds an entry nor
        /// refreshes the popup.
        /// </summary>
        public void Add(IStatus item, bool show)
        {
			lock(this.fLock)
			{
				PopupItemInfoPredicate predicate = new PopupItemInfoPredicate(item);
				
				if(!this.fNotification.Exists(new Predicate<PopupItemInfo>(predicate.MatchStatus)))
				{
	                this.fNotification.Add(new PopupItemInfo(this.fResolver, item));
	                // Redisplays the current item so the "x of N" count includes the new entry.
	                // With show false, the text changes without making the popup visible.
	                this.MakeStatusActive(this.fIndex, show);
				}
			}
        }
        
        public void Add(IDirectMessage message)
        {
			this.Add(message, false);
        }

        public void Add(IDirectMessage message, bool show)
        {
			lock(this.fLock)
			{
				PopupItemInfoPredicate predicate = new PopupItemInfoPredicate(message);
				
				if(!this.fNotification.Exists(new Predicate<PopupItemInfo>(predicate.MatchMessage)))
				{
	                this.fNotification.Add(new PopupItemInfo(this.fResolver, message));
	                this.MakeStatusActive(this.fIndex, show);
				}
			}
        }

        public void Show()
        {
			lock(this.fLock)
			{
                // Clamps the index to the last item. With an empty list this gives 0, which
                // MakeStatusActive logs as out of range.
                this.MakeStatusActive(Math.Max(Math.Min(this.fNotification.Count - 1, this.fIndex), 0), true);
			}
		}

		// Event handlers
        private void SpinnerClick(object sender, SpinnerClickEventArgs e)
        {
			lock(this.fLock)
			{
	            if(e.Forward)
	            {
	                // Steps the index by one and clamps it to [0, Count-1]. For example, fIndex 4
	                // of 5 items stays at 4 when moving forward.
	                this.fIndex = Math.Min(this.fNotification.Count - 1, this.fIndex = this.fIndex + 1);
	            }
	            else
	            {
	                this.fIndex = Math.Max(0, this.fIndex = this.fIndex - 1);
	            }
	
	            this.MakeStatusActive(this.fIndex, true);
			}
        }

        private void ResponseSubmitted(object sender, ResponseSubmittedEventArgs e)
        {
			lock(this.fLock)
			{
	            switch(e.Response)
	            {
	                case PopupNotificationManager.kCommandDismissAll:
	                    this.fNotification.Clear();
	                    this.fIndex = 0;
	                    this.fPopUp.Visible = false;
	                    break;
	                case PopupNotificationManager.kCommandReply:
	                    // Does nothing if the index no longer points at an item.
	                    if(this.fNotification.Count > this.fIndex)
	                    {
							PopupItemInfo item = this.fNotification[this.fIndex];
							
							if(item.Type == ItemType.Status)
							{
								// A status opens the post form for it. A message opens the
								// send-message form addressed to its sender.
								this.fResolver.Resolve<IPostForm>().Show(item.Status);
							}
							else
							{
								this.fResolver.Resolve<ISendMessageForm>().Show(item.Message.Sender, item.Message);
							}
							
	                        if(this.fNotification.Count > this.fIndex)
	                        {
	                            this.fNotification.RemoveAt(this.fIndex);
	                        }
	                        
	                        if(this.fNotification.Count > 0)
	                        {
	                            // Shows the item that moved into the removed slot, or the new last
	                            // item, without popping the popup up. For example, Count 3 and
	                            // fIndex 2 become Count 2 and index 1.
	                            this.MakeStatusActive(Math.Min(this.fNotification.Count - 1, this.fIndex), false);
	                        }
	                        else
	                        {
	                            this.fPopUp.Visible = false;
	                        }
	                    }
	                    break;
	                default:
	                    // Anything that is not DismissAll or Reply lands here, including the
	                    // "Dismiss" soft key. Only responses that start with "URL" launch a link.
	                    if (e.Response.Substring(0, kCommandLaunchURL.Length) == kCommandLaunchURL)
	                    {
							Process.Start("xdg-open", e.Response.Remove(0, kCommandLaunchURL.Length+1));
	                    }
	                    else if(this.fNotification.Count > 0)
	                    {
	                        // Dismisses the displayed item, then shows its successor with show
	                        // true.
	                        this.fNotification.RemoveAt(this.fIndex);
	                        if(this.fNotification.Count > 0)
	                        {
	                            this.MakeStatusActive(Math.Min(this.fNotification.Count - 1, this.fIndex), true);
	                        }
	                    }
	                    break;
	            }
	            
	            // Hides the popup whenever the list ends up empty, whatever branch emptied it.
	            if(this.fNotification.Count == 0)
	            {
	                this.fPopUp.Visible = false;
	            }
			}
        }

        /// <summary>
        /// The soft keys reuse the response path by faking a submitted response. The lock in
        /// ResponseSubmitted is re-entrant for the same thread.
        /// </summary>
        private void RightSoftKeyClick(object sender, EventArgs e)
        {
            this.ResponseSubmitted(this.fPopUp, new ResponseSubmittedEventArgs(PopupNotificationManager.kCommandReply));
        }

        private void LeftSoftKeyClick(object sender, EventArgs e)
        {
            this.ResponseSubmitted(this.fPopUp, new ResponseSubmittedEventArgs(PopupNotificationManager.kCommandDismiss));
        }

		// Helper Methods
		private void MakeStatusActive(int index, bool show)
		{
			// Out-of-range requests are logged and change neither fIndex nor the popup.
			if (index >= 0 && index < this.fNotification.Count)
			{
				this.fIndex = index;
				
				PopupItemInfo info = this.fNotification[index];
				
				string message = info.Content;
				string caption = null;
				
				switch(info.Type)
				{
					case ItemType.Status:
						caption = "Twaddle - {0}\t{1} of {2}";
						break;
					case ItemType.DirectMessage:
						caption = "Twaddle - Message - {0}\t{1} of {2}";
						break;
				}
				
				// Fills in time, 1-based position and count, for example "Twaddle - 14:05\t2 of
				// 5".
				caption = string.Format(caption, info.CreatedAt.ToString("HH:mm"), index + 1, this.fNotification.Count);
				
				// The popup is updated only when both the caption and the HTML are non-empty.
				if(!string.IsNullOrEmpty(caption) && !string.IsNullOrEmpty(message))
				{
					this.fPopUp.Caption = caption;
					this.fPopUp.Text    = message;
					// With show false the content is refreshed but visibility and duration are
					// left unchanged.
					if(show)
					{
						this.fPopUp.Visible = true;
						this.fPopUp.InitialDuration = kPopupDuration;
					}
				}
			}
			else
			{
				this.fResolver.Resolve<ILogger>().WriteMessage("PopupNotificationManager::MakeStatusActive() requested an index ({0}) outside of the current range ({1})", new object[] { index, this.fNotification.Count });
			}
		}

		// Disposal
		private void Dispose(bool disposing)
		{
            // Clears the queue, then hides and releases the popup.
            this.fNotification.Clear();
			this.fPopUp.Visible = false;
			this.fPopUp.Dispose();
		}
		
		public void Dispose()
		{
			Dispose(true);
			// Explicit disposal already did the cleanup, so the finalizer does not run it again.
			GC.SuppressFinalize(this);
		}
	}
}
