/*
 * Offers a "Follow / Unfollow" menu item for each user tied to a status, user or direct message,
 * leaving out the IUserInfo user's own screen name. Clicking an item queues a FriendshipExists
 * command. Its success callback asks for confirmation in a message box, then queues
 * FriendshipDestroy or FriendshipCreate, whose success callbacks raise OnFriendUnfollowed or
 * OnFriendFollowed on the event sink. The username travels as a tag on the menu item and then as
 * the data argument of each queued command. Init must run before any Items call or click, because
 * every step resolves services through fResolver.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Twaddle.Common.UI.MessageBox;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Plugin.Basic.Menu.Commands;
using Twaddle.Common.Utilities;
using Twaddle.Common;

namespace Twaddle.Plugin.Basic.Menu
{
  [PluginNetDisplayName("Follow Users")]
  [PluginCategory(PluginCategory.Menu)]
  [PluginDescription("FollowUserMenuPluginDescription")]
  public class FollowUserMenuPlugin : IMenuPlugin
  {
#region IMenuPlugin methods

    /// <summary>
    /// Tag key under which each menu item stores the screen name it acts on.
    /// </summary>
    const string kTagUsername = "Username";
    IDependencyResolver fResolver;

    public void Init(IDependencyResolver resolver)
    {
      fResolver = resolver;
    }

    public MenuLocation DefaultLocation
    {
      get { return MenuLocation.Context; }
    }

    public ICollection<IMenuItemInfo> Items(string text)
    {
      // Plain text has no poster, so only the users it mentions can come back.
      return ExtractUserItems(null, text);
    }

    public ICollection<IMenuItemInfo> Items(IStatus status)
    {
      return ExtractUserItems(status.User, ExtensionMethods.Text(status));
    }

    public ICollection<IMenuItemInfo> Items(IUser user)
    {
      // No text is passed, so the only candidate is the user itself.
      return ExtractUserItems(user, null);
    }

    public ICollection<IMenuItemInfo> Items(IDirectMessage message)
    {
      return ExtractUserItems(message.Sender, message.Text);
    }

    /// <summary>
    /// Pending tweets and messages yield null, meaning no items.
    /// </summary>
    public ICollection<IMenuItemInfo> Items(IPendingTweet pending)
    {
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending)
    {
      return null;
    }

#endregion
#region IPlugin methods

    public string Id
    {
      get { return typeof(FollowUserMenuPlugin).FullName; }
    }

    public string Name
    {
      get { return "Follow Users"; }
    }

    public string Description
    {
      get { return "Follow and unfollow users posting tweets as well as those mentioned in tweets"; }
    }

    public IPluginConfiguration Configuration(IAppSettings settings)
    {
      return null;
    }

    public UsageAmount Data
    {
      get { return UsageAmount.Medium; }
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
      get { return UsageAmount.Minimal; }
    }

#endregion
#region Capabilities

    /// <summary>
    /// Gathers the users mentioned in the text, adds the poster, removes the own screen name, and
    /// builds one menu item per remaining name. It returns null rather than an empty collection
    /// when no names remain, for example when the IUserInfo user posted a status that mentions
    /// nobody else.
    /// </summary>
    ICollection<IMenuItemInfo> ExtractUserItems(IUser postedUser, string text)
    {
      List<IMenuItemInfo> items = null;

      // extract list of users
      List<string> users = new List<string>();

      // Null or empty text leaves the list empty and skips Text.MentionedUsers.
      if(!string.IsNullOrEmpty(text))
      {
        IUserInfo userInfo = fResolver.Resolve<IUserInfo>();
        users = Text.MentionedUsers(userInfo, text);
      }

      // add original poster
      if(postedUser != null)
      {
        // The poster is added only if the comparer built from its screen name matches no entry
        // already collected, which keeps a poster named in the text from appearing twice.
        CaseInsensitiveComparer poster = new CaseInsensitiveComparer(postedUser.ScreenName);
        if(!users.Exists(poster.Match))
        {
          users.Add(postedUser.ScreenName);
        }
      }

      // remove self
      CaseInsensitiveComparer self = new CaseInsensitiveComparer(fResolver.Resolve<IUserInfo>().ScreenName);
      // RemoveAll drops every entry matched by the comparer for the own screen name. This runs
      // after the poster is added, so a poster who is the IUserInfo user is removed as well.
      users.RemoveAll(self.Match);

      if(users.Count > 0)
      {
        items = new List<IMenuItemInfo>();

        foreach(string username in users)
        {
          TaggedMenuItem follow = new TaggedMenuItem(string.Format("Follow / Unfollow {0}...", username));
          // The username is stored as a tag so UserMenuClicked can read it back from the sender.
          follow.SetTag(kTagUsername, username);
          follow.Click += new EventHandler(UserMenuClicked);

          // create the menu item
          items.Add(new MenuItemInfo(MenuCategory.User, follow));
        }
      }

      return items;
    }

#endregion
#region Callbacks
    void UserMenuClicked(object sender, EventArgs e)
    {
      TaggedMenuItem item = sender as TaggedMenuItem;
      string username = item.TypedTag<string>(kTagUsername);

      // Queues an existence check first. The username passed as data comes back in each callback,
      // and only the success callback goes on to ask the user.
      fResolver.Resolve<ICommandQueue>().Queue(
        new FriendshipExists(fResolver, username), username,
        new SuccessDelegate<bool, string>(FriendshipExistsSuccess),
        new FailDelegate<bool, string>(FriendshipExistsFail),
        new ExceptionDelegate<bool, string>(FriendshipExistsException));
    }

    /// <summary>
    /// following is the result of the FriendshipExists command; it picks both the dialog wording
    /// and the follow-up command.
    /// </summary>
    void FriendshipExistsSuccess(ICommand<bool> command, string username, bool following)
    {
      using(IMessageBox mbox = fResolver.Resolve<IMessageBox>())
      {
        IMessageBoxButton yes = new StringButton("Yes", new Font(FontFamily.GenericSerif, 10, FontStyle.Bold), "Yes");
        IMessageBoxButton no = new StringButton("No", new Font(FontFamily.GenericSerif, 10, FontStyle.Regular), "No");

        // With following true and username "bob", the title is "Unfollow User?" and the text is
        // "Are you sure you wish to unfollow bob?". With following false they read "Follow User?"
        // and "follow bob".
        string result = mbox.Show(string.Format("{0}ollow User?", following ? "Unf" : "F"), string.Format("Are you sure you wish to {0}follow {1}?", following ? "un" : string.Empty, username), yes, no);

        // Any result other than the Yes button's id, including No, queues nothing.
        if(result == yes.Id)
        {
          IUserInfo info = fResolver.Resolve<IUserInfo>();
          if(following)
          {
            // Both friendship commands take the OAuth token and secret from IUserInfo along with
            // the username.
            fResolver.Resolve<ICommandQueue>().Queue(
              new FriendshipDestroy(fResolver, info.OAuthToken, info.OAuthSecret, username), username,
              new SuccessDelegate<IUserWithStatus, string>(FriendUnfollowedSuccess));
          }
          else
          {
            fResolver.Resolve<ICommandQueue>().Queue(
              new FriendshipCreate(fResolver, info.OAuthToken, info.OAuthSecret, username), username,
              new SuccessDelegate<Interface.Twitter.IUserWithStatus, string>(FriendFollowedSuccess));
          }
        }
      }
    }

    void FriendshipExistsFail(ICommand<bool> command, string data)
    {
    }

    void FriendshipExistsException(ICommand<bool> command, string data, Exception ex)
    {
    }

    /// <summary>
    /// Both success callbacks pass the user returned by the command to the matching IEventSink
    /// notification.
    /// </summary>
    void FriendUnfollowedSuccess(ICommand<IUserWithStatus> command, string data, IUserWithStatus user)
    {
      fResolver.Resolve<IEventSink>().OnFriendUnfollowed(user);
    }

    void FriendFollowedSuccess(ICommand<IUserWithStatus> command, string data, IUserWithStatus user)
    {
      fResolver.Resolve<IEventSink>().OnFriendFollowed(user);
    }

#endregion
  }
}
