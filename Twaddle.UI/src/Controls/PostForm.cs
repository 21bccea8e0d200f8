using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.Controls
{
    /// <summary>
    /// Compose form for a tweet. The built-in text control comes first, followed by the post
    /// plugin tabs, shown one at a time. It opens empty, as a reply to a status (optionally with
    /// initial text), or on a pending tweet being edited.
    /// </summary>
    public class PostForm : BaseUpdateForm<IPostFormControlPlugin, IPostFormControl>
    {
        IPostFormControl fTextUpdate;
        IPendingTweet fPending;
        IStatus fReplyStatus;
        string fInitialContent;
        IPostFormHandler fHandler = new NopPostFormHandler();
        private List<IPostFormControl> fForms = new List<IPostFormControl>();

        public PostForm(IDependencyResolver resolver)
            : this(resolver, null, null, null)
        { }

        public PostForm(IDependencyResolver resolver, IStatus replyStatus, string initialContent)
            : this(resolver, replyStatus, initialContent, null)
        { }

        public PostForm(IDependencyResolver resolver, IPendingTweet pending)
            : this(resolver, null, null, pending)
        { }

        /// <summary>
        /// The fields are set before Initialise because it reads them.
        /// </summary>
        public PostForm(IDependencyResolver resolver, IStatus replyStatus, string initialContent, IPendingTweet pending)
            : base(resolver)
        {
            fPending = pending;
            fReplyStatus = replyStatus;
            fInitialContent = initialContent;
            Initialise();
        }

        protected override void Initialise()
        {
            PostFormControlWrapper textControl = new PostFormControlWrapper(Resolver);
            if (fPending == null)
                textControl.Init(fReplyStatus, fInitialContent);
            else
                textControl.Init(fPending);

            // The wrapper titles the post (update, reply or retweet); the form takes its title.
            Text = textControl.Text;
            textControl.Dock = DockStyle.Fill;
            textControl.Visible = true;
            PluginContainer.Controls.Add(textControl);
            IconBar.AddItem(new RelatedIconBarItem<IPostFormControl>(Resolver.Resolve<IIconBarItemFactory>().CreateItem(textControl.Icon), textControl));
            textControl.Focus();
            textControl.Activated();
            fTextUpdate = textControl;
            CurrentForm = textControl;

            PluginContainer.SuspendLayout();
            base.Initialise();

            PluginContainer.ResumeLayout(true);
        }

        protected override bool PluginLoaded(Plugin info, IPostFormControlPlugin plugin)
        {
            var resolver = MiniDI.Container.ResolverFor(info, plugin);
            var formControl = plugin.InstantiateControl(resolver);
            if (formControl == null)
                return false;
            Control ctrl = formControl.PostFormControl;
            if (ctrl == null)
                return false;
            fForms.Add(formControl);
            if (fPending == null)
                formControl.Init(fReplyStatus, fInitialContent);
            else
                formControl.Init(fPending);
            ctrl.Dock = DockStyle.Fill;
            ctrl.Visible = false;
            IIconBarItem tab = resolver.Resolve<IIconBarItemFactory>().CreateItem(formControl.Icon);
            IconBar.AddItem(new RelatedIconBarItem<IPostFormControl>(tab, formControl));
            PluginContainer.Controls.Add(ctrl);
            return true;
        }

        /// <summary>
        /// An edited tweet goes out as a new pending tweet with the old one's reply target; the
        /// old one was cancelled before the form opened.
        /// </summary>
        protected override void OnSubmit()
        {
            var pending = new PendingTweet();
            if (fPending != null)
                pending.InReplyToId = fPending.InReplyToId;
            if (fReplyStatus != null)
                pending.InReplyToId = fReplyStatus.Id;
            fTextUpdate.Submitted(pending);
            foreach (var formControl in fForms)
            {
                formControl.Submitted(pending);
            }
            fHandler.Submitted(this, pending);
            base.OnSubmit();
        }

        protected override void OnCancel()
        {
            fHandler.Cancelled(this);
            base.OnCancel();
        }

        protected override void IconBarChanged(IIconBarItem selected)
        {
            var rItem = (selected as RelatedIconBarItem<IPostFormControl>);
            CurrentForm.Deactivated();
            CurrentForm.PostFormControl.Visible = false;
            CurrentForm = rItem.Tag;
            CurrentForm.PostFormControl.Visible = true;
            CurrentForm.PostFormControl.Focus();
            CurrentForm.Activated();
            RightSoftKeyMenu.MenuItems.Clear();
            foreach (var m in CurrentForm.RightSoftKeyMenuItems())
            {
                RightSoftKeyMenu.MenuItems.Add(m);
            }
            FloatingLabel.Text = CurrentForm.DisplayName;
            base.IconBarChanged(selected);
        }

        /// <summary>
        /// A null handler is replaced with a no-op one, so submit and cancel need no checks.
        /// </summary>
        public IPostFormHandler Handler
        {
            get { return fHandler; }
            set { fHandler = value ?? new NopPostFormHandler(); }
        }
    }
}
