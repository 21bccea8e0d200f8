/*
 * Shows friends, each with their latest status, in a StatusListBox, and maps list items back to
 * cached users. The constructor resolves a user cache and wires events: the friends list and
 * avatar updates from the event source, host scale changes, periodic redraw ticks, and flick start
 * and finish. Handlers that may be raised off the UI thread check InvokeRequired and re-invoke
 * themselves on the list's thread, so their list work always runs there. Items built in CreateItem
 * carry a Tag whose Key is what FirstItemInList and DataForItem pass to the cache to recover the
 * user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Common.Utilities;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.FriendsFormControl
{
  public partial class Friends : BaseTwaddleFormControl<IUserWithStatus>
  {
    private ICache<long, IUserWithStatus> fUserCache;

    public Friends(IDependencyResolver resolver)
       : base(resolver)
    {
      // Resolved before anything else because FirstItemInList and DataForItem read it.
      fUserCache = this.Resolver.Resolve<ICache<long, IUserWithStatus>>();

      InitializeComponent();
      AppSettings.SettingsChanged += new AppSettingsHandlers.SettingsChangedHandler(AppSettings_SettingsChanged);

      // A flick turns periodic redraw off when it starts and back on when it finishes, so timed
      // redraws do not run during a flick.
      ucFriends.FlickStarted += new IStatusListControlHandler.FlickStartedHandler(ucFriends_FlickStarted);
      ucFriends.FlickFinished += new IStatusListControlHandler.FlickFinishedHandler(ucFriends_FlickFinished);
      ucFriends.BackgroundResizeHandler = new NopBackgroundResizeHandler().BackgroundResizeHandler;
      PeriodicRedraw += new PeriodicRedrawHandler(Friends_PeriodicRedraw);
      EventSource.FriendsListRetrieved += new EventHandlers.FriendsListRetrievedHandler(FriendsListRetrieved);
      Host.ScaleChanged += new GuiScaleInfoHandler.ScaleChangedHandler(Host_ScaleChanged);
      ucFriends.MenuCreator = new StatusListControlMenuCreator<IUserWithStatus>(MenuLocation.Context, Resolver, this);
      EventSource.AvatarsUpdated += new EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);
    }

    private void FriendsListRetrieved(IPlugin source, IList<IUserWithStatus> friends)
    {
      // When called from another thread, Invoke runs this same method with the same arguments on
      // the list's thread, where InvokeRequired is false, so the else branch runs exactly once.
      if (ucFriends.InvokeRequired == true)
      {
        ucFriends.Invoke(new AnonymousDelegate(() => { FriendsListRetrieved(source, friends); }));
      }
      else
      {
        // Clearing first makes the retrieved list replace what is shown rather than being added to
        // it.
        ucFriends.ClearItems();
        TimeLineUpdate(ucFriends, friends);
      }
    }

    private void Friends_FriendsRefreshed(bool hadItems)
    {
      // Both the refreshed and failure outcomes re-enable refreshing and pass that state to the
      // host.
      CanRefresh = true;
      Host.AllowRefresh = CanRefresh;
    }

    private void Friends_FriendsFailure()
    {
      CanRefresh = true;
      Host.AllowRefresh = CanRefresh;
    }

    private void AvatarDownloader_AvatarsRetrieved()
    {
      // Unlike the other handlers this marshals unconditionally, without checking InvokeRequired.
      ucFriends.Invoke(new AnonymousDelegate(() =>
      {
        ucFriends.ReflowItems();
        ucFriends.DrawItems();
      }));
    }

    private void ucFriends_FlickFinished(IStatusListControl sender)
    {
      AllowPeriodicRedraw = true;
    }

    private void ucFriends_FlickStarted(IStatusListControl sender)
    {
      AllowPeriodicRedraw = false;
    }

    private void Host_ScaleChanged(IGuiScaleInfo sender)
    {
      if (ucFriends.InvokeRequired == true)
      {
        ucFriends.Invoke(new AnonymousDelegate(() => { Host_ScaleChanged(sender); }));
      }
      else
      {
        ucFriends.ReflowItems();
        ucFriends.DrawItems();
      }
    }

    private void Friends_PeriodicRedraw(IFormControl control)
    {
      // A timed tick only redraws; it does not reflow items.
      ucFriends.DrawItems();
    }

    private void AppSettings_SettingsChanged(string key, Type type, object oldValue)
    {
    }

    private void AvatarsUpdated(IPlugin source)
    {
      if (ucFriends.InvokeRequired == true)
      {
        ucFriends.Invoke(new AnonymousDelegate(() => { AvatarsUpdated(source); }));
      }
      else
      {
        // Avatar updates use ForceReflowItems, while scale changes use ReflowItems.
        ucFriends.ForceReflowItems();
        ucFriends.DrawItems();
      }
    }

    protected override void OnGotFocus(EventArgs e)
    {
      // Focus is passed to the list before the base handler runs.
      ucFriends.Focus();
      base.OnGotFocus(e);
    }

    /// <summary>
    /// Empty override, so any trimming the base class would do here is replaced by nothing.
    /// </summary>
    protected override void RemoveExcessItems(IStatusListControl target)
    {
    }

    public override ITask RefreshTask()
    {
      return new Twaddle.Plugin.Basic.FriendsTask.Task(Resolver);
    }

    public override IPreloadTask PreloadTask()
    {
      return new PreloadTask(Resolver);
    }

    public override void PreloadCompleted(object result)
    {
      // The preload result is cast directly, so a result of any other type throws
      // InvalidCastException.
      TimeLineUpdate(ucFriends, (List<IUserWithStatus>)result);
      base.PreloadCompleted(result);
    }

    public override IDisposableImage Icon
    {
      get
      {
        // Each read resolves a factory, loads the icon from the plugin directory and disposes the
        // factory; the returned image is not disposed here, so the caller owns it.
        using (IImageFactory factory = Resolver.Resolve<IImageFactory>())
        {
          return factory.TransparentImage(@"iconbar\friends.png", PathBase.PluginDirectory);
        }
      }
    }

    public override void Activate(bool applicationWide)
    {
      base.Activate(applicationWide);
      ucFriends.Focus();
    }

    public override string DisplayName
    {
      get { return "Friends"; }
    }

    protected override long IdForItem(IUserWithStatus item)
    {
      return item.Id;
    }

    protected override DateTime TimeStampForItem(IUserWithStatus item)
    {
      // Reads Status directly, so every item must have a non-null status.
      return item.Status.CreatedAt;
    }

    protected override StatusListControlItem CreateItem(IStatusListControl target, IUserWithStatus friend)
    {
      // The screen name has HTML entities replaced before display, and the Tag records the status
      // id and creation time.
      return new StatusListControlItem(ucFriends,
                                       this,
                                       Host,
                                       friend.Id,
                                       Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(friend.ScreenName),
                                       Twaddle.Common.Utilities.Status.Text(friend.Status),
                                       friend.Status.CreatedAt,
                                       Twaddle.Common.Utilities.Status.DetermineAttributes(friend.Status))
      {
        Tag = new StatusListControlItemInfo(friend.Status.Id, friend.Status.CreatedAt)
      };
    }

    protected override IUserWithStatus FirstItemInList()
    {
      IUserWithStatus result = null;
      // Guards the empty list; if item 0 is not a StatusListControlItem, the `as` cast yields null
      // and reading Tag throws.
      if (ucFriends.CountItems() > 0)
      {
        result = fUserCache.Fetch((ucFriends.ItemAt(0) as StatusListControlItem).Tag.Key);
      }
      return result;
    }

    protected override IStatusListControl StatusListControl
    {
      get { return ucFriends; }
    }

    public override IUserWithStatus DataForItem(IStatusListControl control, IStatusListControlItem item)
    {
      IUserWithStatus result = null;
      // Items of any other type give a null result instead of an exception.
      StatusListControlItem statusItem = item as StatusListControlItem;
      if (statusItem != null)
      {
        result = fUserCache.Fetch(statusItem.Tag.Key);
      }
      return result;
    }
  }
}
