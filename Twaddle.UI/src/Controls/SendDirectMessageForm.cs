/*
 * Hosts a direct-message compose form: a built-in DirectMessageControlWrapper plus one control per
 * loaded plugin, each paired with an icon bar item, with one shown at a time. Every constructor
 * funnels into the five-argument one, which stores the recipient, reply target or pending message
 * before Initialise builds the controls from them. Selecting another icon hides and deactivates
 * the current control, then moves the soft-key menu and label to the newly shown one. On submit a
 * new PendingDirectMessage goes to the built-in control, then to each plugin control, then to the
 * handler.
 */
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
    public class SendDirectMessageForm : BaseUpdateForm<ISendMessageFormControlPlugin, ISendMessageFormControl>
    {
        private System.ComponentModel.IContainer components;
        ISendMessageFormControl fTextUpdate;
        /// <summary>
        /// When set, fPending takes precedence over fUser, fReplyStatus and fReplyMessage, both in
        /// the Init calls and in choosing the recipient on submit.
        /// </summary>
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
        /// Reopens a pending message; user and reply targets stay null, so the recipient comes from
        /// the pending message.
        /// </summary>
        public SendDirectMessageForm(IDependencyResolver resolver, IPendingDirectMessage pending)
            : this(resolver, null, null, null, pending)
        { }

        public SendDirectMessageForm(IDependencyResolver resolver, IUser user, IDirectMessage replyMessage)
            : this(resolver, user, null, replyMessage, null)
        { }
        /// <summary>
        /// Never null: this initializer and the Handler setter both fall back to a no-op handler,
        /// so OnSubmit and OnCancel call it without checks.
        /// </summary>
        ISendDirectMessageFormHandler fHandler = new NopSendDirectMessageFormHandler();
        /// <summary>
        /// Field initializers run before the base constructor, so this list already exists when
        /// Initialise, called from the constructor, reaches base.Initialise.
        /// </summary>
        private List<ISendMessageFormControl> fForms = new List<ISendMessageFormControl>();

        public SendDirectMessageForm(IDependencyResolver resolver, IUser user, IStatus replyStatus, IDirectMessage replyMessage, IPendingDirectMessage pending)
            : base(resolver)
        {

            fPending = pending;
            fUser = user;
            fReplyStatus = replyStatus;
            fReplyMessage = replyMessage;
            // Called last, because both Init calls inside Initialise read the fields assigned
            // above.
            Initialise();
        }

        protected override void Initialise()
        {
            DirectMessageControlWrapper textControl = new DirectMessageControlWrapper(Resolver);
            if (fPending == null)
                textControl.Init(fUser, fReplyStatus, fReplyMessage);
            else
                textControl.Init(fPending);

            // The built-in control is made visible and becomes CurrentForm, while plugin controls
            // are added hidden, so it is the one shown first.
            textControl.Dock = DockStyle.Fill;
            textControl.Visible = true;
            PluginContainer.Controls.Add(textControl);
            IconBar.AddItem(new RelatedIconBarItem<ISendMessageFormControl>(Resolver.Resolve<IIconBarItemFactory>().CreateItem(textControl.Icon), textControl));
            textControl.Focus();
            textControl.Activated();
            fTextUpdate = textControl;
            CurrentForm = textControl;

            // Layout is suspended around base.Initialise so controls added there are laid out
            // once, when ResumeLayout(true) runs.
            PluginContainer.SuspendLayout();
            base.Initialise();

            PluginContainer.ResumeLayout(true);
        }

        protected override bool PluginLoaded(Plugin info, ISendMessageFormControlPlugin plugin)
        {
            // Each plugin gets its own resolver, which is also used below to create its icon bar
            // item.
            var resolver = MiniDI.Container.ResolverFor(info, plugin);
            var formControl = plugin.InstantiateControl(resolver);
            // Returns false before touching fForms, the icon bar or the container when the plugin
            // yields no control or no DirectMessageFormControl, so nothing is registered for it.
            if (formControl == null)
                return false;
            Control ctrl = formControl.DirectMessageFormControl;
            if (ctrl == null)
                return false;
            fForms.Add(formControl);
            if (fPending == null)
                formControl.Init(fUser, fReplyStatus, fReplyMessage);
            else
                formControl.Init(fPending);
            ctrl.Dock = DockStyle.Fill;
            // Stays hidden until its icon is selected in IconBarChanged.
            ctrl.Visible = false;
            IIconBarItem tab = resolver.Resolve<IIconBarItemFactory>().CreateItem(formControl.Icon);
            IconBar.AddItem(new RelatedIconBarItem<ISendMessageFormControl>(tab, formControl));
            PluginContainer.Controls.Add(ctrl);
            return true;
        }

        protected override void OnSubmit()
        {
            var pending = new PendingDirectMessage();
            // The recipient is the pending message's ToUserId when reopening one, otherwise
            // fUser.Id.
            pending.ToUserId = (fPending != null) ? fPending.ToUserId : fUser.Id;
            if(fReplyMessage != null)
                pending.InReplyToMessageId = fReplyMessage.Id;
            if(fReplyStatus != null)
                pending.InReplyToStatusId = fReplyStatus.Id;
            // The built-in text control is called first, then plugin controls in load order, then
            // the handler, so the handler runs after every control's Submitted call on the same
            // object.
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
            // rItem.Tag is the control paired with this item when it was added in Initialise or
            // PluginLoaded.
            var rItem = (selected as RelatedIconBarItem<ISendMessageFormControl>);
            //rItem.Tag is the control that is loaded into the container
            CurrentForm.Deactivated();
            // The outgoing control is hidden before the new one is shown; for example, moving from
            // the text control to a plugin's icon deactivates and hides the text control, then
            // shows, focuses and activates the plugin control.
            CurrentForm.DirectMessageFormControl.Visible = false;
            CurrentForm = rItem.Tag;
            CurrentForm.DirectMessageFormControl.Visible = true;
            CurrentForm.DirectMessageFormControl.Focus();
            CurrentForm.Activated();
            //And the appropriate menus move with it.
            RightSoftKeyMenu.MenuItems.Clear();
            // The menu was cleared just above, so it ends up holding only the new control's items.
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
                // Assigning null restores the no-op handler instead of storing null.
                if (value == null)
                    value = new NopSendDirectMessageFormHandler();
                fHandler = value;
            }
        }

    }
}
