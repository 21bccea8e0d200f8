/*
 * Builds context menu items for tweets and direct messages that are still waiting to be posted,
 * and acts on them through IPendingItemManager. Failed or offline items get Resend and Edit,
 * pending items get Cancel and Edit, and any other status gets an empty list; every other kind of
 * input returns null. Each menu item carries the pending object as a tag. The click handlers read
 * that tag back before calling Cancel or Resend, or before opening the post or send message form
 * for editing. The tweet and message paths run in parallel, differing only in tag key, menu
 * category and form.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu
{
  [PluginNetDisplayName("Pending Item Menu Plugin")]
  [PluginCategory(PluginCategory.Menu)]
  [PluginDescription("PendingItemsMenuPluginDescription")]
  public class PendingItemMenuPlugin : IMenuPlugin
  {
#region IMenuPlugin methods

    /// <summary>
    /// Separate tag keys for tweets and messages; each handler reads back the key that its Items
    /// overload wrote.
    /// </summary>
    const string kPendingTweet = "PendingTweet";
    const string kPendingMessage = "PendingMessage";
    IDependencyResolver fResolver;

    public MenuLocation DefaultLocation
    {
      get { return MenuLocation.Context; }
    }

    public void Init(IDependencyResolver resolver)
    {
      fResolver = resolver;
    }

    /// <summary>
    /// Only pending items get entries here, so the four other overloads return null.
    /// </summary>
    public ICollection<IMenuItemInfo> Items(string text)
    {
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IStatus status)
    {
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IUser user)
    {
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IDirectMessage message)
    {
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IPendingTweet pending)
    {
      // Unlike the other overloads, this one returns a list even when nothing is added to it.
      List<IMenuItemInfo> result = new List<IMenuItemInfo>();

      TaggedMenuItem resend, cancel;

      // The edit item is built before the switch but is added only in the Failed, Offline and
      // Pending cases.
      TaggedMenuItem edit = new TaggedMenuItem("Edit...");
      edit.SetTag(kPendingTweet, pending);
      edit.Click += new System.EventHandler(EditTweet);
      MenuItemInfo editMenu = new MenuItemInfo(MenuCategory.Tweet, edit);

      // can't cancel anything that's actually posting
      switch(pending.Status)
      {
        // Failed and Offline share one branch, which adds Resend first and then Edit.
        case Interface.PendingStatus.Failed:
        case Interface.PendingStatus.Offline:
          resend = new TaggedMenuItem("Resend");
          resend.SetTag(kPendingTweet, pending);
          MenuItemInfo resendInfo = new MenuItemInfo(MenuCategory.Tweet, resend);
          resendInfo.MenuItem.Click += new System.EventHandler(ResendTweet);
          result.Add(resendInfo);
          result.Add(editMenu);
          break;
        // Pending gets Cancel instead of Resend, again followed by Edit. A status not named in
        // this switch leaves the list empty.
        case Interface.PendingStatus.Pending:
          cancel = new TaggedMenuItem("Cancel");
          cancel.SetTag(kPendingTweet, pending);
          MenuItemInfo cancelInfo = new MenuItemInfo(MenuCategory.Tweet, cancel);
          cancelInfo.MenuItem.Click += new System.EventHandler(CancelTweet);
          result.Add(cancelInfo);
          result.Add(editMenu);
          break;
      }

      return result;
    }

    public ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending)
    {
      // Same layout as the tweet overload, but filed under MenuCategory.Messaging and tagged with
      // kPendingMessage so the message handlers pick it up.
      List<IMenuItemInfo> result = new List<IMenuItemInfo>();

      TaggedMenuItem resend, cancel;

      TaggedMenuItem edit = new TaggedMenuItem("Edit...");
      edit.SetTag(kPendingMessage, pending);
      edit.Click += new System.EventHandler(EditMessage);
      MenuItemInfo editMenu = new MenuItemInfo(MenuCategory.Messaging, edit);

      // can't cancel anything that's actually posting
      switch(pending.Status)
      {
        case Interface.PendingStatus.Failed:
        case Interface.PendingStatus.Offline:
          resend = new TaggedMenuItem("Resend");
          resend.SetTag(kPendingMessage, pending);
          MenuItemInfo resendInfo = new MenuItemInfo(MenuCategory.Messaging, resend);
          resendInfo.MenuItem.Click += new System.EventHandler(ResendMessage);
          result.Add(resendInfo);
          result.Add(editMenu);
          break;
        case Interface.PendingStatus.Pending:
          cancel = new TaggedMenuItem("Cancel");
          cancel.SetTag(kPendingMessage, pending);
          MenuItemInfo cancelInfo = new MenuItemInfo(MenuCategory.Messaging, cancel);
          cancelInfo.MenuItem.Click += new System.EventHandler(CancelMessage);
          result.Add(cancelInfo);
          result.Add(editMenu);
          break;
      }

      return result;
    }

#endregion
#region IPlugin Members

    /// <summary>
    /// Id is the full type name, so it changes if the class or namespace is renamed.
    /// </summary>
    public string Id
    {
      get { return typeof(PendingItemMenuPlugin).FullName; }
    }

    public string Name
    {
      get { return "Pending Item Menu Plugin"; }
    }

    public string Description
    {
      get { return "Allows manipulation (edit, resend, cancel) of pending tweets and messages"; }
    }

    public IPluginConfiguration Configuration(IAppSettings settings)
    {
      return null;
    }

    public UsageAmount Data
    {
      get { return UsageAmount.Minimal; }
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
#region Utility methods

    /// <summary>
    /// Each handler resolves IPendingItemManager at click time and passes it the tagged pending
    /// object.
    /// </summary>
    void CancelTweet(object sender, System.EventArgs e)
    {
      TaggedMenuItem item = sender as TaggedMenuItem;
      IPendingItemManager manager = fResolver.Resolve<IPendingItemManager>();
      manager.Cancel(item.TypedTag<IPendingTweet>(kPendingTweet));
    }

    void ResendTweet(object sender, System.EventArgs e)
    {
      TaggedMenuItem item = sender as TaggedMenuItem;
      IPendingItemManager manager = fResolver.Resolve<IPendingItemManager>();
      manager.Resend(item.TypedTag<IPendingTweet>(kPendingTweet));
    }

    /// <summary>
    /// Editing first cancels the pending tweet through the manager, and only then shows the post
    /// form with that same object.
    /// </summary>
    void EditTweet(object sender, System.EventArgs e)
    {
      TaggedMenuItem item = sender as TaggedMenuItem;
      IPendingTweet pending = item.TypedTag<IPendingTweet>(kPendingTweet);
      IPendingItemManager manager = fResolver.Resolve<IPendingItemManager>();
      manager.Cancel(pending);

      IPostForm form = fResolver.Resolve<IPostForm>();
      form.Show(pending);
    }


    /// <summary>
    /// The message handlers mirror the tweet handlers but use the kPendingMessage tag.
    /// </summary>
    void CancelMessage(object sender, System.EventArgs e)
    {
      TaggedMenuItem item = sender as TaggedMenuItem;
      IPendingItemManager manager = fResolver.Resolve<IPendingItemManager>();
      manager.Cancel(item.TypedTag<IPendingDirectMessage>(kPendingMessage));
    }

    void ResendMessage(object sender, System.EventArgs e)
    {
      TaggedMenuItem item = sender as TaggedMenuItem;
      IPendingItemManager manager = fResolver.Resolve<IPendingItemManager>();
      manager.Resend(item.TypedTag<IPendingDirectMessage>(kPendingMessage));
    }

    /// <summary>
    /// As with tweets, the pending message is cancelled before the send message form opens with it.
    /// </summary>
    void EditMessage(object sender, System.EventArgs e)
    {
      TaggedMenuItem item = sender as TaggedMenuItem;
      IPendingDirectMessage pending = item.TypedTag<IPendingDirectMessage>(kPendingMessage);
      IPendingItemManager manager = fResolver.Resolve<IPendingItemManager>();
      manager.Cancel(pending);

      ISendMessageForm form = fResolver.Resolve<ISendMessageForm>();
      form.Show(pending);
    }
#endregion
  }
}
