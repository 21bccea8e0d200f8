/*
 * Offers a "View Conversation..." menu entry for statuses that reply to another status, and opens
 * a conversation form for that status when the entry is clicked. Items(IStatus) stores the status
 * on the menu item under the kStatus key. The click handler reads it back with the same key and
 * shows a form resolved from the stored resolver, so Init must run before any click. The other
 * Items overloads return null rather than an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu
{
  public class ViewConversationMenuPlugin : IMenuPlugin
  {
    /// <summary>
    /// SetTag and TypedTag must use this same key, or the click handler cannot find the status.
    /// </summary>
    private const string kStatus = "Status";

    private IDependencyResolver fResolver;

    public MenuLocation DefaultLocation
    {
      get { return MenuLocation.Both; }
    }

    public void Init(IDependencyResolver resolver)
    {
      fResolver = resolver;
    }

    public ICollection<IMenuItemInfo> Items(string text)
    {
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IStatus status)
    {
      // A status that is not a reply yields an empty list, not null.
      List<IMenuItemInfo> result = new List<IMenuItemInfo>();

      // Only a status with an InReplyToStatusId gets the entry.
      if (status.InReplyToStatusId.HasValue == true)
      {
        TaggedMenuItem conversation = new TaggedMenuItem("View Conversation...");
        conversation.SetTag(kStatus, status);
        conversation.Click += new EventHandler(ViewConversationClicked);
        result.Add(new MenuItemInfo(MenuCategory.Tweet, conversation));
      }

      return result;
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
      return null;
    }

    public ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending)
    {
      return null;
    }

    public string Id
    {
      get { return "Twaddle.Plugin.Basic.Menu.ViewConversationMenuPlugin"; }
    }

    public string Name
    {
      get { return "View Conversation"; }
    }

    public string Description
    {
      get { return "Launches a screen showing a threaded conversation view"; }
    }

    public IPluginConfiguration Configuration(IAppSettings settings)
    {
      return null;
    }

    public UsageAmount Data
    {
      get { return UsageAmount.Low; }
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
      get { return UsageAmount.Low; }
    }

    private void ViewConversationClicked(object sender, EventArgs e)
    {
      // The sender is expected to be the TaggedMenuItem created in Items(IStatus), and a form is
      // resolved on each click.
      TaggedMenuItem item = sender as TaggedMenuItem;
      IConversationForm form = fResolver.Resolve<IConversationForm>();
      form.Show(item.TypedTag<IStatus>(kStatus));
    }
  }
}
