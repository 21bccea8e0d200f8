using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.UI.Controls;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.Utilities;
using Twaddle.Common;

namespace Twaddle.UI.Controls
{
    /// <summary>
    /// Compose form for a private message. A built-in text control comes first, followed by plugin
    /// tabs that are shown one at a time.
    /// </summary>
    public class SendDirectMessageForm : BaseUpdateForm<ISendMessageFormControlPlugin, ISendMessageFormControl>
    {
        private System.ComponentModel.IContainer components;
        ISendMessageFormControl fTextUpdate;
        IPendingDirectMessage fPending;
        IUser fUser;
        IStatus fReplyStatus;
        IDirectMessage fReplyMessage;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion

        public SendDirectMessageForm(IDependencyResolver resolver, IUser user, IStatus replyStatus)
            : this(resolver, user, replyStatus, null, null)
        { }

        /// <summary>
        /// A resend of a queued message leaves user, status and reply null, so the controls take
        /// their data from the pending message.
        /// </summary>
        public SendDirectMessageForm(IDependencyResolver resolver, IPendingDirectMessage pending)
            : this(resolver, null, null, null, pending)
        { }

        public SendDirectMessageForm(IDependencyResolver resolver, IUser user, IDirectMessage replyMessage)
            : this(resolver, user, null, replyMessage, null)
        { }
        ISendDirectMessageFormHandler fHandler = new NopSendDirectMessageFormHandler();
        private List<ISendMessageFormControl> fForms = new List<ISendMessageFormControl>();

        /// <summary>
        /// These fields are set before Initialise because it reads them. Field initialisers have
        /// already run by this point, so the handler and plugin list are ready too.
        /// </summary>
        public SendDirectMessageForm(IDependencyResolver resolver, IUser user, IStatus replyStatus, IDirectMessage replyMessage, IPendingDirectMessage pending)
            : base(resolver)
        {

            fPending = pending;
            fUser = user;
            fReplyStatus = replyStatus;
            fReplyMessage = replyMessage;
            Initialise();
        }

        protected override void Initialise()
        {
            DirectMessageControlWrapper c = new DirectMessageControlWrapper(Resolver);
            if (fPending == null)
                c.Init(fUser, fReplyStatus, fReplyMessage);
            else
                c.Init(fPending);

            // The built-in control starts as the visible, active tab. Plugin controls are added
            // hidden.
            c.Dock = DockStyle.Fill;
            c.Visible = true;
            PluginContainer.Controls.Add(c);
            IconBar.AddItem(new RelatedIconBarItem<ISendMessageFormControl>(Resolver.Resolve<IIconBarItemFactory>().CreateItem(c.Icon), c));
            c.Focus();
            c.Activated();
            fTextUpdate = c;
            CurrentForm = c;

            // Layout is suspended across base.Initialise so that controls added there are laid out
            // only once, on ResumeLayout.
            PluginContainer.SuspendLayout();
            base.Initialise();

            PluginContainer.ResumeLayout(true);
        }

        protected override bool PluginLoaded(Plugin info, ISendMessageFormControlPlugin plugin)
        {
            var resolver = MiniDI.Container.ResolverFor(info, plugin);
            var c = plugin.InstantiateControl(resolver);
            if (c == null)
                return false;
            Control ctrl = c.DirectMessageFormControl;
            if (ctrl == null)
                return false;
            // A plugin is only recorded after both null checks pass, so rejected plugins never
            // receive Submitted.
            fForms.Add(c);
            if (fPending == null)
                c.Init(fUser, fReplyStatus, fReplyMessage);
            else
                c.Init(fPending);
            ctrl.Dock = DockStyle.Fill;
            ctrl.Visible = false;
            IIconBarItem tab = resolver.Resolve<IIconBarItemFactory>().CreateItem(c.Icon);
            IconBar.AddItem(new RelatedIconBarItem<ISendMessageFormControl>(tab, c));
            PluginContainer.Controls.Add(ctrl);
            return true;
        }

        protected override void OnSubmit()
        {
            // The built-in control fills the message first, then each plugin in load order. The
            // handler receives the fully populated message.
            var p = new PendingDirectMessage();
            p.ToUserId = (fPending != null) ? fPending.ToUserId : fUser.Id;
            if(fReplyMessage != null)
                p.InReplyToMessageId = fReplyMessage.Id;
            if(fReplyStatus != null)
                p.InReplyToStatusId = fReplyStatus.Id;
            fTextUpdate.Submitted(p);
            foreach (var c in fForms)
            {
                c.Submitted(p);
            }
            fHandler.Submitted(this, p);
            base.OnSubmit();
        }

        protected override void OnCancel()
        {
            fHandler.Cancelled(this);
            base.OnCancel();
        }

        protected override void IconBarChanged(IIconBarItem selected)
        {
            var rItem = (selected as RelatedIconBarItem<ISendMessageFormControl>);
            //rItem.Tag is the control that is loaded into the container
            CurrentForm.Deactivated();
            CurrentForm.DirectMessageFormControl.Visible = false;
            CurrentForm = rItem.Tag;
            CurrentForm.DirectMessageFormControl.Visible = true;
            CurrentForm.DirectMessageFormControl.Focus();
            CurrentForm.Activated();
            //And the appropriate menus move with it.
            RightSoftKeyMenu.MenuItems.Clear();
            foreach (var m in CurrentForm.RightSoftKeyMenuItems())
            {
                RightSoftKeyMenu.MenuItems.Add(m);
            }
            FloatingLabel.Text = CurrentForm.DisplayName;
            base.IconBarChanged(selected);
        }

        public ISendDirectMessageFormHandler Handler
        {
            get { return fHandler; }
            set
            {
                // A null handler is replaced with a no-op handler, so fHandler is never null and
                // submit and cancel can call it without checks.
                if (value == null)
                    value = new NopSendDirectMessageFormHandler();
                fHandler = value;
            }
        }

    }
}
