/*
 * Post-form control that the host shows under the name "Geo". It presents itself as the hosted
 * control, adds no right soft-key items and supplies no icon. Its Init, Activated, Deactivated and
 * Submitted methods have empty bodies, so it does not change the post.
 */
namespace Twaddle.Plugin.Basic.MobileGeoPostFormControl
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Twaddle.Interface;
    using Twaddle.Interface.Twitter;

    public class Control : UserControl, IPostFormControl
    {
        private IContainer components = null;

        private IDependencyResolver fResolver;

        /// <summary>
        /// Disposes the component container when disposing explicitly, then hands off to
        /// UserControl's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// SuspendLayout and ResumeLayout(false) group these property changes without forcing an
        /// immediate layout pass. DPI scaling against a 96 dpi base grows the 145x157 size on
        /// denser screens; at 192 dpi it becomes 290x314.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "Control";
            this.Size = new System.Drawing.Size(145, 157);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The resolver is stored before InitializeComponent runs.
        /// </summary>
        public Control(IDependencyResolver resolver)
        {
            this.fResolver = resolver;
            this.InitializeComponent();
        }

        public System.Windows.Forms.Control PostFormControl 
        {
            get
            {
                // The control itself is what the post form hosts.
                return this;
            }
        }

        public string DisplayName
        {
            get { return "Geo"; }
        }

        /// <summary>
        /// Returns a new empty list on each call, so a caller can add to it without affecting later
        /// calls.
        /// </summary>
        public ICollection<MenuItem> RightSoftKeyMenuItems()
        {
            return new List<MenuItem>();
        }

        public IDisposableImage Icon
        {
            get
            {
                return null;
            }
        }

        // Initialise the form control for making a new post - replyStatus may be null.
        public void Init(IStatus replyStatus, string initialContent)
        {
        }

        // Initialise the form control from a pending post.
        public void Init(IPendingTweet pending)
        {   
        }

        public void Activated()
        {
        }

        public void Deactivated()
        {
        }

        public void Submitted(IPendingTweet pending)
        {   
        }
    }
}
