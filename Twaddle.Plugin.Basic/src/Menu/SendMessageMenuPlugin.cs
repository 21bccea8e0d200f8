/*
 * Adds a "Send Message..." item to any status or direct message whose author's Id differs from the
 * IUserInfo user's Id. The item carries the status or message as a tag. Its click handler opens
 * the send message form addressed to that status's user or that message's sender, and passes the
 * original item along as well. All other inputs return null.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu
{
  [PluginNetDisplayName("Send Message")]
  [PluginCategory(PluginCategory.Menu)]
  [PluginDescription("SendMessageMenuPluginDescription")]
  public class SendMessageMenuPlugin : IMenuPlugin
  {
#region IMenuPlugin methods

    /// <summary>
    /// Tag keys for the two sources; each click handler reads only the key that its Items overload
    /// set.
    /// </summary>
    const string kDirectMessage = "DirectMessage";
    const string kStatus = "Status";
    IDependencyResolver fResolver;

    public void Init(IDependencyResolver resolver)
    {
      fResolver = resolver;
    }

    public MenuLocation DefaultLocation
    {
      get { return MenuLocation.Both; }
    }

    public ICollection<IMenuItemInfo> Items(string text)
    {
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IStatus status)
    {
      List<IMenuItemInfo> result = null;

      IUserInfo info = fResolver.Resolve<IUserInfo>();
      // Ids are compared, not screen names. For a status by the IUserInfo user the result stays
      // null, so no item is offered.
      if(status.User.Id != info.Id)
      {
        result = new List<IMenuItemInfo>();

        TaggedMenuItem item = new TaggedMenuItem("Send Message...");
        // The whole status is tagged so the click handler can get both the recipient and the
        // status itself.
        item.SetTag(kStatus, status);
        item.Click += SendMessageStatusClicked;
        result.Add(new MenuItemInfo(MenuCategory.Messaging, item));
      }

      return result;
    }

    public ICollection<IMenuItemInfo> Items(IUser user)
    {
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IDirectMessage message)
    {
      List<IMenuItemInfo> result = null;

      IUserInfo info = fResolver.Resolve<IUserInfo>();
      // Same check against the sender, so messages sent by the IUserInfo user get no item.
      if(message.Sender.Id != info.Id)
      {
        result = new List<IMenuItemInfo>();

        TaggedMenuItem item = new TaggedMenuItem("Send Message...");
        item.SetTag(kDirectMessage, message);
        item.Click += SendMessageMessageClicked;
        result.Add(new MenuItemInfo(MenuCategory.Messaging, item));
      }

      return result;
    }

    public ICollection<IMenuItemInfo> Items(IPendingTweet pending)
    {
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending)
    {
      return null;
    }

#endregion

#region IPlugin Members

    public string Id
    {
      get { return typeof(SendMessageMenuPlugin).FullName; }
    }

    public string Name
    {
      get { return "Send Message"; }
    }

    public string Description
    {
      get { return "Send Direct Messages in reponse to other Direct Messages and tweets"; }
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

    /// <summary>
    /// Reads the tagged message and opens the form with the message's sender as recipient, passing
    /// the message as well.
    /// </summary>
    private void SendMessageMessageClicked(object sender, System.EventArgs e)
    {
      TaggedMenuItem item = sender as TaggedMenuItem;

      IDirectMessage message = item.TypedTag<IDirectMessage>(kDirectMessage);

      ISendMessageForm form = fResolver.Resolve<ISendMessageForm>();
      form.Show(message.Sender, message);
    }

    /// <summary>
    /// Status version of the handler above; the recipient is the status's user.
    /// </summary>
    private void SendMessageStatusClicked(object sender, System.EventArgs e)
    {
      TaggedMenuItem item = sender as TaggedMenuItem;

      IStatus status = item.TypedTag<IStatus>(kStatus);

      ISendMessageForm form = fResolver.Resolve<ISendMessageForm>();
      form.Show(status.User, status);
    }
  }
}
