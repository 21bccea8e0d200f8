/*
 * Hosts views supplied by plugins in a panel above an icon bar, switches the active view as icon
 * bar items are selected, and sends refresh and preload work to a command queue whose results come
 * back to the view. The constructor subscribes to settings and roaming changes, shows a splash
 * dialog and builds the fixed Post and Settings items; SetupPlugins is then called to add each
 * enabled plugin view, each one inserted at position 0 of the bar. fCurrentTwaddleControl and
 * fIconItemCurrent hold the active view and its item, and the menu, refresh, activation and key
 * handlers share them. The form also acts as icon repository, scale source, post and
 * direct-message handler and UI-thread executor for other code. It ties the phone's roaming state
 * and the NoDataWhenRoaming setting to whether the command queue may use the network.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;
using OpenNETCF.Windows.Forms;

using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.Controls;
using Twaddle.UI.Utilities;

using IDependencyResolver = Twaddle.Interface.IDependencyResolver;

namespace Twaddle.UI
{
   public class TwaddleForm : BaseForm, ITwaddleFormControlHost, Twaddle.Common.UI.IIconRepository, IGuiScaleInfo, IPostFormHandler , ISendDirectMessageFormHandler, IUIThread, IDependency
   {
      #region Constants

      /// <summary>
      /// Baseline DPI that RecreateScale divides the screen DPI by.
      /// </summary>
      private const float kDefaultDpiX = 96f;
      private const float kDefaultDpiY = 96f;
      private const int kMinimumItemQueueInterval = 100;
      private const int kRedrawInterval = 100;
      private const int kMaxRedrawPulse = 5;
      /// <summary>
      /// Milliseconds the floating label stays visible after a hover or a view switch before
      /// fHideLabelTimer hides it.
      /// </summary>
      private const int kHideLabelInterval = 3000;

      #endregion

      #region Private member variables

      /// <summary>
      /// Active view, or null while no plugin item is selected; activation, key, menu and refresh
      /// handlers all read it.
      /// </summary>
      private IFormControl fCurrentTwaddleControl;

      /// <summary>
      /// Ratio of screen DPI to 96 on each axis, or 1 when ScaleImages is off; RecreateScale sets
      /// both and ScaleX/ScaleY expose them.
      /// </summary>
      private float fScaleX;
      private float fScaleY;

      /// <summary>
      /// Item of the active view; SwitchUserControl compares against it so that choosing the
      /// current item again does nothing.
      /// </summary>
      private RelatedIconBarItem<IFormControl> fIconItemCurrent = null;
      private IconBarItem fIconItemPost = null;
      private IconBarItem fIconItemSettings = null;
      private Timer fHideLabelTimer = new Timer();

      /// <summary>
      /// Watches the phone roaming property; its Changed event drives RoamingChanged and it is
      /// disposed in TwaddleForm_Disposed.
      /// </summary>
      private SystemState fRoaming = null;

      #endregion


      /// <summary>
      /// Shows the form before the splash so the splash dialog has an owner. If the splash does not
      /// end with OK, DialogResult is set to Abort and the constructor returns before the icon bar
      /// is built, so a caller can tell from DialogResult that setup was skipped.
      /// </summary>
      public TwaddleForm()
      {
         // Setup some settings/events
         this.fHideLabelTimer.Interval = kHideLabelInterval;
         Disposed += new EventHandler(TwaddleForm_Disposed);
         this.fRoaming = new SystemState(SystemProperty.PhoneRoaming);
         this.fRoaming.Changed += new ChangeEventHandler(this.RoamingChanged);
         AppSettings.SettingsChanged += new AppSettings.SettingsChangedHandler(AppSettings_SettingsChanged);
         fHideLabelTimer.Tick += fHideLabelTimer_Tick;
         fHideLabelTimer.Enabled = false;

         // Initialise controls
         InitializeComponent();

         // We need our form shown to put up any fancy dialogs
         this.Show();

         // Show splash first, allowing to cancel
         bool cancelled = false;
         using (SplashForm splash = new SplashForm(this))
         {
            // Any result other than OK, closing the splash included, counts as cancelled.
            cancelled = splash.ShowDialog() != DialogResult.OK;
         }

         if (cancelled)
         {
            this.DialogResult = DialogResult.Abort;
            return;
         }

         // Setup IconBar
         Twaddle.Interface.IDependencyResolver resolver = Twaddle.UI.MiniDI.Container.Resolver;
         // The factory is disposed once the four images are loaded; background and expander are
         // copied into new Bitmaps that the icon bar keeps.
         using (var factory = resolver.Resolve<Twaddle.Interface.IImageFactory>())
         {
           this.fIconItemPost = new IconBarItem(resolver, factory.TransparentImage("IconBar\\post.png", Twaddle.Interface.PathBase.ApplicationWorkingDirectory));
           this.fIconItemSettings = new IconBarItem(resolver, factory.TransparentImage("IconBar\\settings.png", Twaddle.Interface.PathBase.ApplicationWorkingDirectory));
           this.ucIconBar.Background = new Bitmap(factory.Image("IconBar\\background.png", Twaddle.Interface.PathBase.ApplicationWorkingDirectory));
           this.ucIconBar.ExpanderImage = new Bitmap(factory.Image("IconBar\\expander.png", Twaddle.Interface.PathBase.ApplicationWorkingDirectory));
         }
         // Post goes in before Settings, so until plugins are added Post sits at index 0.
         this.ucIconBar.AddItem(fIconItemPost);
         this.ucIconBar.AddItem(fIconItemSettings);
         // Works out the scale and tells ScaleChanged listeners before any view is selected.
         OnScaleChanged();

         // Hook up events
         this.miRefresh.Click += new System.EventHandler(this.miRefresh_Click);
         this.ucIconBar.SelectedItemChanged += ucIconBar_SelectedItemChanged;
         this.ucIconBar.ItemHovered += ucIconBar_ItemHovered;

         // At this point index 0 holds the plain Post item, not a RelatedIconBarItem, so the cast
         // gives null, SwitchUserControl returns at once and fCurrentTwaddleControl stays null.
         SwitchUserControl(this.ucIconBar.ItemAt(0) as RelatedIconBarItem<IFormControl>);
         // Select first item
         this.miOptions.Click += new EventHandler(this.miOptions_Click);
      }

      /// <summary>
      /// Creates each plugin that implements IFormControlPlugin and whose enable setting is true or
      /// absent, gives it its own resolver, and adds its view to pnlContainer, hidden and filling
      /// the panel, with an icon bar item inserted at position 0. Later plugins therefore come
      /// ahead of earlier ones, and all plugin items come ahead of Post and Settings. Calls from
      /// another thread re-enter through Invoke.
      /// </summary>
      public void SetupPlugins()
      {
        if (this.InvokeRequired)
        {
          this.Invoke(new AnonymousDelegate(SetupPlugins));
          return;
        }

         // Layout is suspended while the views are added and is resumed once, at the end.
         this.SuspendLayout();
         this.pnlContainer.SuspendLayout();

         Twaddle.UI.Events.IEventRaiser raiser = Twaddle.UI.MiniDI.Container.Resolver.Resolve<Twaddle.UI.Events.IEventRaiser>();

         ICommandQueue commandQueue = Twaddle.UI.MiniDI.Container.Resolver.Resolve<ICommandQueue>();

         // find all plugins and process them
         foreach (Utilities.Plugin plugin in Utilities.PluginFinder.Plugins<IFormControlPlugin>())
         {
           if (AppSettings.Get<bool>(Constants.Settings.Plugins.EnableKey(plugin), true))
            {
              IFormControlPlugin instance = plugin.CreateInstance<IFormControlPlugin>();

              MiniDI.IDependencyInjector injector = null;
              // ResolverFor also fills injector through ref, and the next statement uses it to
              // register the view.
              IDependencyResolver resolver = MiniDI.Container.ResolverFor(plugin, instance, ref injector);
              IFormControl control = instance.InstantiateFormControl(resolver);
              // Registers this view as an IDependencyWrapper<IFormControl> with the plugin's
              // injector, so lookups through that resolver get this control.
              injector.Inject<MiniDI.IDependencyWrapper<IFormControl>>(
                new MiniDI.DelegateBuilder<MiniDI.IDependencyWrapper<IFormControl>>(
                  (localResolver, name) => { 
                    return new MiniDI.DependencyWrapper<IFormControl>(control) ; 
                  })
                );

               // A plugin with no control or no UserControl still gets the registration above, but
               // no panel entry, no icon and no preload.
               if (control != null && control.UserControl != null)
               {
                  // Add usercontrol to panel
                  UserControl usercontrol = control.UserControl;
                  usercontrol.Dock = DockStyle.Fill;
                  usercontrol.Visible = false;

                  pnlContainer.Controls.Add(usercontrol);

                  // Create an iconbar item for it
                  IIconBarItem item = resolver.Resolve<IIconBarItemFactory>().CreateItem(control.Icon);

                  // Wraps the item with its view so that selection and hover can get back to the
                  // IFormControl through Tag.
                  this.ucIconBar.AddItem(new RelatedIconBarItem<IFormControl>(item, control), 0);

                  // Do we need to recieve notification of data collection/preloading
                  IPreloadTask datacollectionTask = control.PreloadTask();

                  if (datacollectionTask != null)
                  {
                     control.PreloadStarted();

                     // The queue reports back through ControlPreloadSuccess, ControlPreloadFail or
                     // ControlPreloadException, and each hands the outcome to the view.
                     commandQueue.Queue<object, IFormControl>(new Utilities.BackgroundPreloadTaskCommand(datacollectionTask), control, ControlPreloadSuccess, ControlPreloadFail, ControlPreloadException);
                  }
                  else
                  {
                    control.PreloadCompleted(null);
                  }
               }
            }
         }

         this.pnlContainer.ResumeLayout(true);
         this.ResumeLayout(true);
         // Runs after the views are added so their status lists pick up the scroll speed setting.
         ApplyScrollSpeed(this.pnlContainer);
      }

      #region Form overrides

      /// <summary>
      /// Activate and Deactivate get true here for form-level activation, and false from
      /// SwitchUserControl when the views are switched.
      /// </summary>
      protected override void OnActivated(EventArgs e)
      {
         if (fCurrentTwaddleControl != null)
         {
            this.fCurrentTwaddleControl.Activate(true);
         }

         base.OnActivated (e);
      }

      protected override void OnDeactivate(EventArgs e)
      {
         if (fCurrentTwaddleControl != null)
         {
            this.fCurrentTwaddleControl.Deactivate(true);
         }

         base.OnDeactivate (e);
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         switch (e.KeyCode)
         {
            case Keys.Up:
            case Keys.Down:
               // With no view selected yet (none enabled) there is no view to hand the key to.
               if (this.fCurrentTwaddleControl == null)
                  break;
               // Hack to have the form send the keypress to the browser
               // When selecting a browser control in the iconbar
               this.fCurrentTwaddleControl.UserControl.Focus();
               // After focusing the view, sends a synthetic press and release of the same key so
               // the view's own handling receives it.
               Utilities.Keyboard.KeyDown(e.KeyValue);
               Utilities.Keyboard.KeyUp(e.KeyValue);
               break;
            default:
               break;
         }
         base.OnKeyDown (e);
      }

      /// <summary>
      /// The command queue and periodic updater managers are shut down before base.OnClosing raises
      /// the Closing event.
      /// </summary>
      protected override void OnClosing(CancelEventArgs e)
      {
         CommandQueue.Manager.Finalise();
         PeriodicUpdater.Manager.Finish();
         base.OnClosing (e);
      }

      #endregion

      #region Controls Events

      /// <summary>
      /// Disposes each plugin view's UserControl and every icon bar item, then the bar itself and
      /// the roaming watcher.
      /// </summary>
      private void TwaddleForm_Disposed(object sender, EventArgs e)
      {
         // This will prevent CF exceptions being thrown
         // while disposing
         for (int i = 0; i < this.ucIconBar.CountItems(); i++)
         {
            IIconBarItem item = this.ucIconBar.ItemAt(i);

            RelatedIconBarItem<IFormControl> relatedItem = item as RelatedIconBarItem<IFormControl>;
            if (relatedItem != null)
            {
               if (relatedItem.Tag != null && relatedItem.Tag.UserControl != null)
               {
                  relatedItem.Tag.UserControl.Dispose();
               }
            }

            item.Dispose();
         }

         this.ucIconBar.Dispose();

         this.fRoaming.Dispose();
      }

      /// <summary>
      /// Starts a refresh of the active view. Refresh stays disabled until one of the three Task
      /// callbacks runs, the view is told RefreshStarted, and the wait cursor is registered for it.
      /// A null task only writes a trace line.
      /// </summary>
      private void miRefresh_Click(object sender, System.EventArgs e)
      {
         if (fCurrentTwaddleControl != null)
         {
            ITask task = fCurrentTwaddleControl.RefreshTask();

            if (task != null)
            {
               miRefresh.Enabled = false;
               fCurrentTwaddleControl.RefreshStarted();

               CursorManager.Show(fCurrentTwaddleControl, fCurrentTwaddleControl);

               // The int result is only carried through to TaskRefreshSuccess, which does not use
               // it.
               Twaddle.UI.MiniDI.Container.Resolver.Resolve<ICommandQueue>().Queue<int, IFormControl>(new Utilities.BackgroundTaskCommand<int>(task), fCurrentTwaddleControl,
                  TaskRefreshSuccess,
                  TaskRefreshFail,
                  TaskRefreshException);
            }
            else
               OpenNETCF.Diagnostics.Trace2.WriteLine(string.Format("{0} returned a null RefreshTask", fCurrentTwaddleControl.DisplayName));
         }
      }

      /// <summary>
      /// Queue callbacks may arrive on a worker thread, so each refresh callback re-enters itself
      /// through Invoke before touching controls.
      /// </summary>
      private void TaskRefreshSuccess(ICommand<int> command, IFormControl control, int result)
      {
        if (this.InvokeRequired)
        {
          this.Invoke(new AnonymousDelegate(() => 
            {
              this.TaskRefreshSuccess(command, control, result);
            }));
          return;
        }
         
         // Refresh is enabled according to the view that is active now, which differs from the
         // refreshed one if the user switched meanwhile; RefreshCompleted goes to the refreshed
         // view.
         miRefresh.Enabled = fCurrentTwaddleControl.CanRefresh;
         control.RefreshCompleted();

         CursorManager.Hide(control, fCurrentTwaddleControl);
      }

      /// <summary>
      /// Ends the refresh exactly as success does, with nothing logged.
      /// </summary>
      private void TaskRefreshFail(ICommand<int> command, IFormControl control)
      {
        if (this.InvokeRequired)
        {
          this.Invoke(new AnonymousDelegate(() => 
            {
              TaskRefreshFail(command, control);
            }));
          return;
        }
        
        miRefresh.Enabled = fCurrentTwaddleControl.CanRefresh;
         control.RefreshCompleted();

         CursorManager.Hide(control, fCurrentTwaddleControl);
      }

      /// <summary>
      /// Logs the view name and the exception message, then ends the refresh as the other two
      /// callbacks do.
      /// </summary>
      private void TaskRefreshException(ICommand<int> command, IFormControl control, Exception ex)
      {
        if (this.InvokeRequired)
        {
          this.Invoke(new AnonymousDelegate(() => 
            {
              this.TaskRefreshException(command, control, ex);
            }));
          return;
        }

         Twaddle.UI.MiniDI.Container.Resolver.Resolve<ILogger>().WriteMessage("Exception refreshing {0} - {1}", control.DisplayName, ex.Message);

         miRefresh.Enabled = fCurrentTwaddleControl.CanRefresh;
         control.RefreshCompleted();

         CursorManager.Hide(control, fCurrentTwaddleControl);
      }

      /// <summary>
      /// Unlike the refresh callbacks these do not marshal through Invoke, so PreloadCompleted and
      /// PreloadFailed run on whatever thread the queue calls back on.
      /// </summary>
      private void ControlPreloadSuccess(ICommand<object> command, IFormControl control, object result)
      {
         control.PreloadCompleted(result);
      }

      private void ControlPreloadFail(ICommand<object> command, IFormControl control)
      {
         // A plain failure reaches the view as null and an exception as itself, so the view can
         // tell the two apart.
         control.PreloadFailed(null);
      }

      private void ControlPreloadException(ICommand<object> command, IFormControl control, Exception ex)
      {
         control.PreloadFailed(ex);
      }

      /// <summary>
      /// Acts on four setting keys by name and ignores the rest.
      /// </summary>
      private void AppSettings_SettingsChanged(string key, Type type, object oldValue)
      {
         switch (key)
         {
            case "ScaleImages":
               // settings changed
               this.OnScaleChanged();
               break;
            case "ShowExitMenuItem":
               // With no previous value the menu is not rebuilt.
               if (oldValue == null)
               {
                  return;
               }

               this.CreateMenuForControl(this.fCurrentTwaddleControl);
               break;
            case "ScrollSpeed":
               ApplyScrollSpeed(this.pnlContainer);
               break;
            case "NoDataWhenRoaming":
               {
                  // A roaming value of 1 means roaming. Network use is blocked only when roaming
                  // and NoDataWhenRoaming are both true; when not roaming it is allowed whatever
                  // the setting says.
                  bool isRoaming = Convert.ToInt32(this.fRoaming.CurrentValue) == 1;
                  bool noDataWhenRoaming = AppSettings.Get<bool>("NoDataWhenRoaming", false);
                  Twaddle.UI.CommandQueue.Manager.PreventNetworkComms = isRoaming ? noDataWhenRoaming : false;
               }
               break;
         }
      }

      /// <summary>
      /// Post and Settings work as buttons rather than views: each opens its form and then puts the
      /// selection back on the view item that was current.
      /// </summary>
      private void ucIconBar_SelectedItemChanged(IIconBar sender, IIconBarItem selection)
      {
         if (selection == this.fIconItemPost)
          {
            RelatedIconBarItem<IFormControl> previouslySelectedItem = fIconItemCurrent;

            Twaddle.UI.MiniDI.Container.Resolver.Resolve<Twaddle.Interface.IPostForm>().Show();

            // Reselect the original item
            fIconItemCurrent = null;
            this.ucIconBar.SelectedItem = previouslySelectedItem;
            SwitchUserControl(previouslySelectedItem);
         }
         else if (selection == this.fIconItemSettings)
         {
            IIconBarItem item = this.fIconItemCurrent;
            using (Twaddle.UI.Settings settings = new Twaddle.UI.Settings(false))
            {
               settings.ShowDialog();
            }

            // Only the selection is restored on the Settings path; SwitchUserControl is not
            // called, so the active view stays as it was.
            this.ucIconBar.SelectedItem = item;
         }
         else
         {
            SwitchUserControl(selection as RelatedIconBarItem<IFormControl>);
         }
      }

      /// <summary>
      /// Items without a name leave the label alone. Otherwise, turning the timer off and on again
      /// restarts its interval, so the label stays up for the full interval after the latest hover.
      /// </summary>
      private void ucIconBar_ItemHovered(IIconBar sender, IIconBarItem hover)
      {
         string label = GetNameForIconBarItem(hover);

         if (! string.IsNullOrEmpty(label))
         {
            this.fHideLabelTimer.Enabled = false;
            this.ucFloatingLabel.Text = label;
            this.ucFloatingLabel.Visible = true;
            this.ucFloatingLabel.BringToFront();
            this.fHideLabelTimer.Enabled = true;
         }
      }

      private void fHideLabelTimer_Tick(object sender, EventArgs e)
      {
         this.ucFloatingLabel.Visible = false;
         // Behind the views while hidden, since under Mono a press that ends a menu bar's
         // tracking goes to the first child whose bounds hold it, shown or hidden.
         this.ucFloatingLabel.SendToBack();
         // Turning the timer off after a single tick means each showing of the label is hidden
         // only once.
         this.fHideLabelTimer.Enabled = false;
      }

      private void ExitApplication_Click(object sender, EventArgs e)
      {
         this.Close();
      }

      /// <summary>
      /// Applies the same rule as the NoDataWhenRoaming setting case, using the new roaming value
      /// from the event and reading the setting through IAppSettings.
      /// </summary>
      private void RoamingChanged(object sender, ChangeEventArgs args)
      {
         bool isRoaming = ((int)args.NewValue) == 1;
         bool noDataWhenRoaming = Twaddle.UI.MiniDI.Container.Resolver.Resolve<Twaddle.Interface.IAppSettings>().Get<bool>("NoDataWhenRoaming", false);
         Twaddle.UI.CommandQueue.Manager.PreventNetworkComms = isRoaming ? noDataWhenRoaming : false;
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);
      }

      private void miOptions_Click(object sender, EventArgs e)
      {
         // Create and show a context menu containing:
         // 
         // Current Control Menu Items
         // Exit Option

         // Determine max extents
         float width = float.MinValue;
         int totalHeight = 0;
         int seps = 0;
         int options = 1;
        SizeF measure;
        IAppSettings settings = MiniDI.Container.Resolver.Resolve<IAppSettings>();
         using (ContextMenu menu = new ContextMenu())
         {
            // The 1x1 bitmap only supplies a Graphics object for MeasureString.
            using (Bitmap bitmap = new Bitmap(1, 1, PixelFormat.Format32bppRgb))
            {
               using (Graphics g = Graphics.FromImage(bitmap))
               {
                  if (this.fCurrentTwaddleControl != null)
                  {
                     ICollection<MenuItem> controlMenuItems = this.fCurrentTwaddleControl.RightSoftKeyMenuItems();

                     if (controlMenuItems != null)
                     {
                        foreach (MenuItem item in controlMenuItems)
                        {
                           // An item whose text is a single dash is a separator: it is counted in
                           // seps and not measured.
                           if (item.Text == "-")
                           {
                              seps++;
                           }
                           else
                           {
                              measure = g.MeasureString(item.Text, this.Font);
                              // Each item adds its text height plus 4, rounded up; for example a
                              // height of 15.2 adds 20.
                              totalHeight += (int)Math.Ceiling(measure.Height + 4);
                              // The widest text sets how far left of the form's right edge the
                              // menu starts.
                              width = Math.Max(width, measure.Width);
                              options++;
                           }
                           menu.MenuItems.Add(item);
                        }
                     }
                  }

                  // Exit is added unless ShowExitMenuItem is false, and a separator comes before
                  // it only when the view supplied items.
                  if (settings.Get<bool>("ShowExitMenuItem", true))
                  {
                    // Add exit separator
                    if (menu.MenuItems.Count > 0)
                    {
                      MenuItem sep = new MenuItem();
                      sep.Text = "-";
                      menu.MenuItems.Add(sep);
                      seps++;
                    }

                    MenuItem exitItem = new MenuItem();
                    exitItem.Text = "Exit";
                    exitItem.Click += new EventHandler(ExitApplication_Click);
                    measure = g.MeasureString("Exit", this.Font);
                    width = Math.Max(width, measure.Width);
                    totalHeight += (int)Math.Ceiling(measure.Height + 4);
                    options++;

                    menu.MenuItems.Add(exitItem);
                  }
               }
            }

            // The menu is placed so its right edge meets the form's right edge and its bottom sits
            // above the soft key bar, in the form's client coordinates. Each separator is given 10
            // pixels. For example, with a client area 320 high, a 26 pixel menu bar, 60 pixels of
            // items and one separator, the top is 320 - (26 + 1 + 60 + 10) = 223.
            Point menuLoc = new Point(this.ClientSize.Width - (int)Math.Ceiling(width), this.ClientSize.Height - (SystemInformation.MenuHeight + 1 + totalHeight + (seps * 10)));

            menu.Show(this, menuLoc);
            // Mono keeps the pointer grabbed by the form after a context menu opened from the
            // menu bar, so the next tap would not reach the view; taking and releasing it ends that.
            // Exit has closed the form by the time Show returns, and then nothing is left to release.
            if (!this.IsDisposed)
            {
               this.Capture = true;
               this.Capture = false;
            }
         }
      }

      #endregion


      #region Internal Methods
      
      /// <summary>
      /// The scale is worked out again first, so ScaleChanged listeners read the new ScaleX and
      /// ScaleY.
      /// </summary>
      protected void OnScaleChanged()
      {
         this.RecreateScale();

         // notify listeners
         if (this.ScaleChanged != null)
         {
            this.ScaleChanged(this);
         }
      }

      /// <summary>
      /// Hands the chosen scroll speed to every status list in the control, its own children
      /// included.
      /// </summary>
      internal static void ApplyScrollSpeed(Control control)
      {
         Twaddle.Common.UI.IStatusListControl list = control as Twaddle.Common.UI.IStatusListControl;
         if (list != null)
         {
            // Maps the stored ScrollSpeed setting, or its default, to the modifier the list uses;
            // the setting is read again for each list found.
            list.ScrollSpeedModifier = Constants.Settings.Client.ScrollSpeedModifier(AppSettings.Get<Twaddle.Constants.Settings.Client.ScrollSpeedSettings>(Constants.Settings.Client.ScrollSpeed, Constants.Settings.Client.ScrollSpeedDefault));
         }
         foreach (Control child in control.Controls)
         {
            ApplyScrollSpeed(child);
         }
      }

      /// <summary>
      /// Plugin items give their view's DisplayName and Post and Settings give fixed names. Any
      /// other item, or a plugin item with no view, gives an empty string, which
      /// ucIconBar_ItemHovered ignores.
      /// </summary>
      private string GetNameForIconBarItem(IIconBarItem item)
      {
         string name = string.Empty;

         RelatedIconBarItem<IFormControl> twaddleItem = item as RelatedIconBarItem<IFormControl>;

         if (twaddleItem != null)
         {
            IFormControl control = twaddleItem.Tag;
            if (control != null)
            {
               name = control.DisplayName;
            }
         }
         else
         {
            if (item == this.fIconItemPost)
            {
               name = "Post";
            }
            if (item == this.fIconItemSettings)
            {
               name = "Settings";
            }
         }

         return name;
      }

      /// <summary>
      /// Does nothing for null or for the item already current. Otherwise it deactivates the old
      /// view, activates the new one, records both, matches the cursor to whether work is pending
      /// for the new view, enables Refresh by its CanRefresh and shows its name in the floating
      /// label.
      /// </summary>
      private void SwitchUserControl(RelatedIconBarItem<IFormControl> item)
      {
         if (item != null && item != this.fIconItemCurrent)
         {
            string formName = string.Empty;
            
            IFormControl control = item.Tag;

            // Stays false for an item with no view, which leaves Refresh disabled.
            bool controlCanRefresh = false;

            if (fCurrentTwaddleControl != null)
            {
               this.fCurrentTwaddleControl.Deactivate(false);
            }

            if (control != null)
            {
               formName = control.DisplayName;
               control.Activate(false);
               controlCanRefresh = control.CanRefresh;
            }

            this.fIconItemCurrent = item;
            this.fCurrentTwaddleControl = control;

            // The cursor follows the view being shown, so switching away from a refreshing view
            // hides the wait cursor and switching back shows it again.
            if (CursorManager.IsVisible(this.fCurrentTwaddleControl) == true)
            {
               System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
               System.Windows.Forms.Cursor.Show();
            }
            else
            {
               System.Windows.Forms.Cursor.Current = Cursors.Default;
               System.Windows.Forms.Cursor.Hide();
            }

            this.CreateMenuForControl(control);

            miRefresh.Enabled = controlCanRefresh;

            this.fHideLabelTimer.Enabled = false;
            this.ucFloatingLabel.Text = formName;
            this.ucFloatingLabel.Visible = true;
            this.ucFloatingLabel.BringToFront();
            this.fHideLabelTimer.Enabled = true;

            this.ucIconBar.Refresh();
         }
      }

      private void CreateMenuForControl(IFormControl newControl)
      {
      }

      /// <summary>
      /// For example a 192 DPI screen gives 2.0 on both axes when ScaleImages is on; with it off
      /// both stay 1 whatever the DPI.
      /// </summary>
      private void RecreateScale()
      {
         using (Bitmap bitmap = new Bitmap(1, 1, PixelFormat.Format32bppRgb))
         {
           using (Graphics g = Graphics.FromImage(bitmap))
           {
             if (MiniDI.Container.Resolver.Resolve<IAppSettings>().Get<bool>("ScaleImages", true))
             {
               this.fScaleX = g.DpiX / TwaddleForm.kDefaultDpiX;
               this.fScaleY = g.DpiY / TwaddleForm.kDefaultDpiY;
             }
             else
             {
               this.fScaleX = 1f;
               this.fScaleY = 1f;
             }
           }
         }
      }
     
      /// <summary>
      /// Hides the on-screen input panel when a post or message form is cancelled or submitted; the
      /// form argument is not used.
      /// </summary>
      private void ChildFormClosed(BaseForm form)
      {
         this.fSIP.Enabled = false;
      }

      #endregion

      #region Twaddle.Common.UI.IIconRepository Members

     /// <summary>
     /// Falls back to the default avatar when the cache has none for this key.
     /// </summary>
     public System.Drawing.Image GetIcon(long key)
     {
       System.Drawing.Image bitmap = UI.Cache.AvatarCache.Avatar(key);

       if (bitmap == null)
       {
         bitmap = UI.Cache.AvatarCache.Default();
       }

       return bitmap;
     }

     public OpenNETCF.Drawing.Imaging.IImage GetAttributeIcon(string id)
     {
       return UI.Cache.AvatarCache.AttributeImage(id);
     }

      /// <summary>
      /// Tells callers not to dispose icons from GetIcon or GetAttributeIcon, which come from
      /// AvatarCache.
      /// </summary>
      public bool CallerMustDisposeIcon
      {
         get
         {
            return false;
         }
      }

      #endregion


      #region IGuiScale Members

      public event GuiScaleInfoHandler.ScaleChangedHandler ScaleChanged;

      public float ScaleX
     {
       get { return this.fScaleX; }
     }

      public float ScaleY
     {
       get { return this.fScaleY; }
     }

      #endregion


     #region ITwaddleFormControlHost Members

     /// <summary>
     /// Does nothing unless control is the active view. Invoke runs the change on the UI thread and
     /// blocks the caller until it has run.
     /// </summary>
     public void EnableRefresh(IFormControl control, bool enable)
     {
       if (this.fCurrentTwaddleControl == control)
       {
          this.Invoke(new AnonymousDelegate(() => {
            miRefresh.Enabled = enable;
         }));
       }
     }

     #endregion

     #region IPostFormHandler Members

      /// <summary>
      /// Both handlers are this form, which implements both interfaces.
      /// </summary>
      public IPostFormHandler PostFormHandler
      {
         get { return this; }
      }

      public ISendDirectMessageFormHandler SendDirectMessageHandler
      {
         get { return this; }
      }

      public void Cancelled(BaseForm form)
     {
       ChildFormClosed(form);
     }

      /// <summary>
      /// Moves SendAt to at least PostDelay seconds from now. For example, with a delay of 5, a
      /// SendAt in the past becomes now plus 5, while a SendAt 60 seconds ahead is kept; the item
      /// then goes to the pending item manager.
      /// </summary>
      public void Submitted(BaseForm form, IPendingTweet pending)
      {
         this.ChildFormClosed(form);
         var delay = MiniDI.Container.Resolver.Resolve<IAppSettings>().Get<int>("PostDelay", Constants.Settings.Client.PostDelayDefault);
         // Interval is too small to be acceptable, ignore old time;
         if (pending.SendAt < DateTime.Now.AddSeconds(delay))
         {
            pending.SendAt = DateTime.Now.AddSeconds(delay);
         }

         Utilities.PendingItemManager.Instance.AddItem(pending);
      }

     #endregion

      #region ISendDirectMessageFormHandler Members

      /// <summary>
      /// Explicit implementations, since IPostFormHandler has members with the same names and the
      /// post versions are the public ones.
      /// </summary>
      void ISendDirectMessageFormHandler.Cancelled(BaseForm form)
      {
         this.ChildFormClosed(form);
      }

      /// <summary>
      /// Applies the same PostDelay rule as a post, here to a direct message.
      /// </summary>
      void ISendDirectMessageFormHandler.Submitted(BaseForm form, IPendingDirectMessage pending)
      {
         this.ChildFormClosed(form);
         var delay = MiniDI.Container.Resolver.Resolve<IAppSettings>().Get<int>("PostDelay", Constants.Settings.Client.PostDelayDefault);
         // Interval is too small to be acceptable, ignore old time;
         if (pending.SendAt < DateTime.Now.AddSeconds(delay))
         {
           pending.SendAt = DateTime.Now.AddSeconds(delay);
         }

         Utilities.PendingItemManager.Instance.AddItem(pending);
      }

      #endregion

      #region Commands

      private void FailMessage(int data, ICommand<IDirectMessage> command)
      {
         Twaddle.UI.MiniDI.Container.Resolver.Resolve<ILogger>().WriteMessage("TwaddleForm: Executing command ({0}) failed", command.GetType().Name);
      }

      private void ExceptionMessage(int data, ICommand<IDirectMessage> command, Exception ex)
      {
         Twaddle.UI.MiniDI.Container.Resolver.Resolve<ILogger>().WriteException(ex, "TwaddleForm: Exception throw when executing command ({0})", command.GetType().Name);
      }

      private void FailUpdate(int data, ICommand<IStatus> command)
      {
         System.Console.WriteLine("Failed");
      }

      private void ExceptionUpdate(int data, ICommand<IStatus> command, Exception ex)
      {
         System.Console.WriteLine("Excepted");
      }

       #endregion
      
      #region IUIThread Members

     /// <summary>
     /// Runs method on the UI thread with args and blocks until it has finished.
     /// </summary>
     public void Execute(Delegate method, params object[] args)
     {
       this.Invoke(method, args);
     }

      #endregion

      #region Windows Form Designer generated code

      private System.ComponentModel.IContainer components = null;
      private MenuItem miOptions;
      private MenuItem miRefresh;
      private IconBar ucIconBar;
      private FloatingLabel ucFloatingLabel;
      private InputPanel fSIP;
      private Panel pnlContainer;

      /// <summary>
      /// Only the designer container is disposed here; TwaddleForm_Disposed disposes the icon bar,
      /// its items and the plugin views.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Lays out a 240 by 268 client area: a 38 pixel icon bar docked at the bottom, with the
      /// panel filling the 230 pixels above it and the floating label inside the panel covering the
      /// same area. AutoScaleMode.Dpi scales these sizes from 96 DPI.
      /// </summary>
      private void InitializeComponent()
      {
         this.miRefresh = new MenuItem();
         this.miOptions = new MenuItem();
         this.ucIconBar = new IconBar();
         this.ucFloatingLabel = new FloatingLabel();
         this.fSIP = new InputPanel();
         this.pnlContainer = new Panel();
         MainMenu mainMenu = new MainMenu();
         this.pnlContainer.SuspendLayout();
         this.SuspendLayout();
         // 
         // mainMenu
         // 
         mainMenu.MenuItems.Add(this.miRefresh);
         mainMenu.MenuItems.Add(this.miOptions);
         // 
         // miRefresh
         // 
         this.miRefresh.Text = "Refresh";
         // 
         // miOptions
         // 
         this.miOptions.Text = "Options";
         // 
         // ucIconBar
         // 
         this.ucIconBar.BackColor = SystemColors.ControlLight;
         this.ucIconBar.Dock = DockStyle.Bottom;
         this.ucIconBar.Location = new Point(0, 230);
         this.ucIconBar.Name = "ucIconBar";
         this.ucIconBar.Size = new Size(240, 38);
         this.ucIconBar.TabIndex = 3;
         // 
         // ucFloatingLabel
         // 
         this.ucFloatingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         this.ucFloatingLabel.BackColor = SystemColors.ControlDark;
         this.ucFloatingLabel.Font = new Font("Tahoma", 16f, FontStyle.Bold);
         this.ucFloatingLabel.ForeColor = SystemColors.HighlightText;
         this.ucFloatingLabel.Location = new Point(0, 0);
         this.ucFloatingLabel.Name = "ucFloatingLabel";
         this.ucFloatingLabel.Size = new Size(240, 230);
         this.ucFloatingLabel.TabIndex = 5;
         this.ucFloatingLabel.Visible = false;
         // 
         // pnlContainer
         // 
         this.pnlContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         this.pnlContainer.Controls.Add(this.ucFloatingLabel);
         this.pnlContainer.Location = new Point(0, 0);
         this.pnlContainer.Name = "pnlContainer";
         this.pnlContainer.Size = new Size(240, 230);
         // 
         // TwaddleForm
         // 
         this.AutoScaleDimensions = new SizeF(96f, 96f);
         this.AutoScaleMode = AutoScaleMode.Dpi;
         this.ClientSize = new Size(240, 268);
         this.Controls.Add(this.ucIconBar);
         this.Controls.Add(this.pnlContainer);
         this.Menu = mainMenu;
         this.Name = "TwaddleForm";
         this.Text = "Twaddle";
         this.pnlContainer.ResumeLayout(false);
         this.ResumeLayout(false);
      }

      #endregion

  }
}
