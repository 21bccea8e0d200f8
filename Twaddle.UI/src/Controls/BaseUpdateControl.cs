/*
 * A Windows CE user control for writing a status update of up to 140 characters. It shows a count
 * of the characters left, and it can show a list of related status items above the text box. The
 * constructor queues a command that reads screen names from the database, and its callback
 * replaces the friend list that @-mention completion searches. Typing '@' starts mention mode:
 * letters narrow the matches, Up and Down cycle through them, and punctuation, whitespace or a
 * mouse press end it. The control also implements icon, scale and font repository interfaces, with
 * the scale taken from display DPI and the "ScaleImages" setting.
 */
using Microsoft.WindowsCE.Forms;
using OpenNETCF.Drawing;
using OpenNETCF.Drawing.Imaging;
using OpenNETCF.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.Controls
{
    /// <summary>
    /// Subclasses reach the text box through txtContent, and reach the resolver and list menu
    /// creator through protected members. Init decides whether the list is shown and should be
    /// called before the control is used.
    /// </summary>
    public class BaseUpdateControl : UserControl, IIconRepository, IGuiScaleInfo, IFontRepository
    {
        /// <summary>
        /// Reads every ScreenName from the User table in ascending order. Perform always returns
        /// true, and if ExecuteQuery returns null the result is an empty list.
        /// </summary>
        private class ContactLoaderCommand : ICommand<List<string>>
        {
            private IDependencyResolver fResolver;
            
            public ContactLoaderCommand(IDependencyResolver resolver)
            {
                fResolver = resolver;
            }
            
            public bool Perform(out List<string> result)
            {
                result = new List<string>();
                IDatabaseFactory database = fResolver.Resolve<IDatabaseFactory>();
                // The database lock is held across the query and every read. The reader is
                // disposed before the lock is released, because the inner using block ends first.
                using (database.Lock())
                using (IDataReader reader = database.ExecuteQuery("select ScreenName from User order by ScreenName"))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // The value is cast directly, so a ScreenName that is not a string
                            // makes this cast throw.
                            result.Add((string)reader["ScreenName"]);
                        }
                    }
                }
                return true;
            }
            
            public string Id
            {
                get { return "ContactLoaderCommand"; }
            }
            
            public bool RequiresNetwork
            {
                get { return false; }
            }
        }
        
        /// <summary>
        /// The counter shows this value minus the current length and can go negative. For example,
        /// 150 characters shows -10. Nothing here stops typing past the limit.
        /// </summary>
        private const int kMaxTextLength = 140;
        /// <summary>
        /// Baseline DPI for the scale factors. A 192 DPI display gives a scale of 2.0.
        /// </summary>
        private const float kDefaultDpiX = 96f;
        private const float kDefaultDpiY = 96f;
        
        private IDependencyResolver fResolver;
        
        private StatusListBox ucListBox;
        
        /// <summary>
        /// Index in the text just after the '@', where the typed name begins. It is -1 when mention
        /// mode is off.
        /// </summary>
        private int fMentionStartIndex = -1;
        private Font fUsernameFont;
        private Font fDateFont;
        protected TextBox txtContent;
        private Label lblRemaining;
        private Timer fRedraw;
        
        private float fScaleX;
        private float fScaleY;
        
        /// <summary>
        /// Starts empty and is replaced as a whole by ContactLoaderSuccess. Reads and the
        /// replacement happen under a lock on it.
        /// </summary>
        private List<string> fFriends;
        private bool fMentioning;
        /// <summary>
        /// Holds either the whole friend list, right after '@', or the subset that starts with the
        /// typed stem. fMentionIndex is the current position in it.
        /// </summary>
        private List<string> fMentionMatches;
        private int fMentionIndex;
        
        private IImageFactory fImageFactory;
        
        /// <summary>
        /// InitializeComponent must run before the derived fonts are built from Font. RecreateScale
        /// runs before anything reads ScaleX or ScaleY.
        /// </summary>
        public BaseUpdateControl(IDependencyResolver resolver)
        {
            fResolver = resolver;
            
            InitializeComponent();
            
            fUsernameFont = new Font(Font.Name, Font.Size, FontStyle.Bold);
            fDateFont = new Font(Font.Name, Font.Size, FontStyle.Italic);
            
            fImageFactory = Resolver.Resolve<IImageFactory>("DefaultAvatarWhenNotFound");
            
            fFriends = new List<string>();
            
            AppSettings.SettingsChanged += AppSettings_SettingsChanged;
            
            txtContent.TextChanged += txtContent_TextChanged;
            txtContent.KeyPress += txtContent_KeyPress;
            txtContent.KeyDown += txtContent_KeyDown;
            // Watching the text box routes presses on it to txtContent_MouseDown, which ends
            // mention mode.
            MouseUpDownFilter.WatchControl(txtContent);
            MouseUpDownFilter.Instance.MouseDown += txtContent_MouseDown;
            // An empty menu is attached here. txtContentContextMenu_Popup rebuilds its items each
            // time it opens.
            txtContent.ContextMenu = new ContextMenu();
            txtContent.ContextMenu.Popup += txtContentContextMenu_Popup;
            
            txtContent.Focus();
            
            RecreateScale();
            
            CalculateRemainingCharacters();
            
            // The int passed with the command is 0, and ContactLoaderSuccess ignores it.
            Resolver.Resolve<ICommandQueue>().Queue<List<string>, int>(new ContactLoaderCommand(Resolver), 0, ContactLoaderSuccess);
        }
        
        /// <summary>
        /// Sets the text with the caret at the end. With no items, the list is removed and the text
        /// box fills the control. Otherwise the list is filled, sorted, given a redraw timer, and
        /// limited to half the control's height.
        /// </summary>
        public virtual void Init(string initialContent, params IStatusListControlItem[] items)
        {
            txtContent.Text = initialContent;
            txtContent.SelectionStart = txtContent.TextLength;
            
            if ((items == null) || (items.Length == 0))
            {
                ucListBox.Visible = false;
                // Once the list is removed, its Visible stays false, so later PerformLayout(false)
                // calls do nothing.
                Controls.Remove(ucListBox);
                txtContent.Dock = DockStyle.Fill;
            }
            else
            {
                ucListBox.Visible = true;
                
                ucListBox.ClearItems();
                ucListBox.AddItems(items);
                ucListBox.SortItems(new Common.UI.ListControlItem.StatusListControlItemComparer(), true);
                
                ucListBox.ReflowItems();
                
                fRedraw = new Timer();
                fRedraw.Tick += fRedraw_Tick;
                
                if (items.Length > 0)
                {
                    DateTime firstItemDate = ((StatusListControlItem)ucListBox.ItemAt(0)).Date;
                    
                    int timeTextLength;
                    // The interval comes from the first item after sorting. The text length this
                    // call returns is not used.
                    fRedraw.Interval = Common.UI.Utilities.Time.RedrawInterval(firstItemDate, out timeTextLength);
                    fRedraw.Enabled = true;
                }
                
                // For example, with a client height of 230 and a list that needs 300, the list
                // gets 115.
                ucListBox.Height = (int)System.Math.Min(ucListBox.RequiredHeight(), this.ClientRectangle.Height / 2f);
                
                // Height is set before Top so that txtContent.Bottom is still the old bottom edge.
                // The text box then keeps its bottom edge and starts under the list.
                txtContent.Height = txtContent.Bottom - ucListBox.Bottom;
                txtContent.Top = ucListBox.Bottom;
            }
            
            PerformLayout(true);
        }
        
        public string Content
        {
            get { return txtContent.Text; }
            set
            {
                txtContent.Text = value;
                // TextChanged also updates the counter. This call updates it even when the new
                // value equals the old one.
                CalculateRemainingCharacters();
            }
        }
        
        protected IDependencyResolver Resolver
        {
            get { return fResolver; }
        }
        
        protected void OnScaleChanged()
        {
            if (ScaleChanged != null)
            {
                ScaleChanged(this);
            }
        }
        
        protected IStatusListControlMenuCreator MenuCreator
        {
            get { return ucListBox.MenuCreator; }
            set { ucListBox.MenuCreator = value; }
        }
        
        /// <summary>
        /// Rebuilds the bold and italic fonts from the new font. The null checks cover a Font set
        /// before the constructor has created them.
        /// </summary>
        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                if (fUsernameFont != null)
                {
                    fUsernameFont.Dispose();
                }
                if (fDateFont != null)
                {
                    fDateFont.Dispose();
                }
                fUsernameFont = new Font(Font.Name, Font.Size, FontStyle.Bold);
                fDateFont = new Font(Font.Name, Font.Size, FontStyle.Italic);
            }
        }
        
        #region Dispose
        
        /// <summary>
        /// Removes every subscription made in the constructor, including those on the static
        /// AppSettings and MouseUpDownFilter, so they stop calling into this control. The fonts and
        /// image factory are disposed whatever the disposing flag is.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            
            fDateFont.Dispose();
            fUsernameFont.Dispose();
            
            AppSettings.SettingsChanged -= AppSettings_SettingsChanged;
            txtContent.TextChanged -= txtContent_TextChanged;
            txtContent.ContextMenu.Popup -= txtContentContextMenu_Popup;
            txtContent.KeyPress -= txtContent_KeyPress;
            txtContent.KeyDown -= txtContent_KeyDown;
            MouseUpDownFilter.Instance.MouseDown -= txtContent_MouseDown;
            MouseUpDownFilter.UnwatchControl(txtContent);
            if (fRedraw != null)
            {
                fRedraw.Tick -= fRedraw_Tick;
                fRedraw.Dispose();
            }
            txtContent.ContextMenu.Dispose();
            txtContent.ContextMenu = null;
            txtContent.Dispose();
            
            ucListBox.Dispose();
            
            fImageFactory.Dispose();
            
            base.Dispose(disposing);
        }
        
        #endregion
        
        #region Fields
        
        private IContainer components;
        
        #endregion
        
        protected override void OnResize(EventArgs e)
        {
            // Relayout only takes effect while the list is visible.
            PerformLayout(false);
        }
        
        /// <summary>
        /// The layouts before the form is shown leave the list with no height, at which it measures
        /// nothing, so it is laid out again when the form shows it.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            PerformLayout(false);
        }
        
        #region Event Handlers
        
        private void txtContent_TextChanged(object sender, EventArgs e)
        {
            CalculateRemainingCharacters();
        }
        
        private void txtContent_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!fMentioning)
            {
                // The key is marked handled and the '@' is inserted by hand, so the first friend
                // can be filled in and selected straight away. For example, with "hi " and '@'
                // typed, the text becomes "hi @alice", with "alice" selected from index 4. With no
                // friends, only "@" is added.
                if (e.KeyChar == '@')
                {
                    e.Handled = true;
                    fMentioning = true;
                    // Adds one for the '@' about to be inserted at the caret.
                    fMentionStartIndex = txtContent.SelectionStart + 1;
                    lock (fFriends)
                    {
                        fMentionMatches = fFriends;
                    }
                    fMentionIndex = 0;
                    
                    txtContent.Text = txtContent.Text.Insert(txtContent.SelectionStart, "@");
                    
                    string matchingText = string.Empty;
                    if ((fMentionMatches != null) && (fMentionMatches.Count > 0))
                        matchingText = fMentionMatches[fMentionIndex];
                    
                    CompleteWithText(string.Empty, matchingText, txtContent);
                }
            }
            else
            {
                // If no friend starts with the new stem, Handled is false, so the text box inserts
                // the key itself and mention mode continues. The return skips the reset below.
                if (char.IsLetterOrDigit(e.KeyChar) || (e.KeyChar == '_'))
                {
                    e.Handled = CompleteText(e.KeyChar, txtContent);
                    return;
                }
                else if (char.IsPunctuation(e.KeyChar) || char.IsWhiteSpace(e.KeyChar))
                {
                    e.Handled = true;
                    string text = txtContent.Text;
                    if (!char.IsControl(e.KeyChar))
                    {
                        text = text.Insert(txtContent.SelectionStart + txtContent.SelectionLength, e.KeyChar.ToString());
                    }
                    int selectionStart = txtContent.SelectionStart + txtContent.SelectionLength;
                    txtContent.Text = text;
                    txtContent.SelectionStart = selectionStart + 1;
                    txtContent.SelectionLength = 0;
                }
                
                
                // Backspace keeps mention mode on whether or not a match is found. Every other key
                // that reaches this point ends it.
                if (e.KeyChar == 8 /* backspace */)
                {
                    e.Handled = CompleteText(e.KeyChar, txtContent);
                }
                else
                {
                    fMentioning = false;
                    fMentionStartIndex = -1;
                    fMentionMatches = null;
                    fMentionIndex = -1;
                }
            }
        }
        
        /// <summary>
        /// Up moves forward and Down moves back, each wrapping. With three matches, Up at index 2
        /// goes to 0. The stem is the text from fMentionStartIndex up to the caret, and only the
        /// selected tail after it is replaced.
        /// </summary>
        void txtContent_KeyDown(object sender, KeyEventArgs e)
        {
            if (fMentioning && (fMentionMatches != null) && (fMentionMatches.Count > 0))
            {
                if (e.KeyCode == Keys.Up)
                {
                    e.Handled = true;
                    fMentionIndex++;
                    if (fMentionIndex >= fMentionMatches.Count)
                    {
                        fMentionIndex = 0;
                    }
                    string stem = txtContent.Text.Substring(fMentionStartIndex, txtContent.SelectionStart - fMentionStartIndex);
                    CompleteWithText(stem, fMentionMatches[fMentionIndex], txtContent);
                }
                
                if (e.KeyCode == Keys.Down)
                {
                    e.Handled = true;
                    fMentionIndex--;
                    if (fMentionIndex < 0)
                    {
                        fMentionIndex = fMentionMatches.Count - 1;
                    }
                    string stem = txtContent.Text.Substring(fMentionStartIndex, txtContent.SelectionStart - fMentionStartIndex);
                    CompleteWithText(stem, fMentionMatches[fMentionIndex], txtContent);
                }
            }
        }
        
        /// <summary>
        /// Ends mention mode without changing the text, so any selected completion stays in place.
        /// </summary>
        void txtContent_MouseDown(object sender, MouseEventArgs e)
        {
            if (sender == txtContent)
            {
                fMentioning = false;
                fMentionStartIndex = -1;
                fMentionMatches = null;
                fMentionIndex = -1;
            }
        }
        
        private void fRedraw_Tick(object sender, EventArgs e)
        {
            // Runs at the interval chosen in Init, which is not recalculated afterwards.
            ucListBox.DrawItems();
        }
        
        /// <summary>
        /// Cut and Copy are added only when text is selected. Paste is added only when the
        /// clipboard holds non-empty text.
        /// </summary>
        private void txtContentContextMenu_Popup(object contextSender, EventArgs contextE)
        {
            txtContent.ContextMenu.MenuItems.Clear();
            
            if (txtContent.SelectionLength > 0)
            {
                MenuItem cutItem = new MenuItem();
                cutItem.Text = "Cut";
                cutItem.Click += delegate(object sender, EventArgs e)
                    {
                        Clipboard.SetDataObject(txtContent.SelectedText);
                        txtContent.Text = txtContent.Text.Remove(txtContent.SelectionStart, txtContent.SelectionLength);
                        CalculateRemainingCharacters();
                    };
                txtContent.ContextMenu.MenuItems.Add(cutItem);
                
                MenuItem copyItem = new MenuItem();
                copyItem.Text = "Copy";
                copyItem.Click += delegate(object sender, EventArgs e)
                    {
                        Clipboard.SetDataObject(txtContent.SelectedText);
                    };
                txtContent.ContextMenu.MenuItems.Add(copyItem);
            }
            
            object data = Clipboard.GetDataObject().GetData(DataFormats.Text);
            if (data != null)
            {
                // The clipboard text is captured when the menu opens, not when Paste is clicked.
                string clipboard = data.ToString();
                if (!string.IsNullOrEmpty(clipboard))
                {
                    MenuItem pasteItem = new MenuItem();
                    pasteItem.Text = "Paste";
                    pasteItem.Click += delegate(object sender, EventArgs e)
                        {
                            // Inserts at the caret without removing any selected text, then moves
                            // the caret to the end.
                            txtContent.Text = txtContent.Text.Insert(txtContent.SelectionStart, clipboard);
                            txtContent.SelectionStart = txtContent.TextLength;
                            CalculateRemainingCharacters();
                        };
                    txtContent.ContextMenu.MenuItems.Add(pasteItem);
                }
            }
        }

        private void AppSettings_SettingsChanged(string key, Type type, object oldValue)
        {
            switch (key)
            {
                // No other key is handled.
                case "ScaleImages":
                    // Listeners are notified after RecreateScale runs, so they read the new ScaleX
                    // and ScaleY during the event.
                    RecreateScale();
                    OnScaleChanged();
                    ucListBox.ReflowItems();
                    ucListBox.DrawItems();
                    break;
            }
        }

        #endregion
        
        #region Internal Functions
        
        private void CalculateRemainingCharacters()
        {
            // For example, 100 characters shows 40.
            lblRemaining.Text = (kMaxTextLength - txtContent.TextLength).ToString();
        }
        
        /// <summary>
        /// Reads the display DPI from a 1x1 bitmap's Graphics. The "ScaleImages" setting defaults
        /// to true; when it is false, both scales are 1.0.
        /// </summary>
        private void RecreateScale()
        {
            using (Bitmap bm = new Bitmap(1, 1, PixelFormat.Format32bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(bm))
                {
                    if (Resolver.Resolve<IAppSettings>().Get<bool>("ScaleImages", true))
                    {
                        fScaleX = graphics.DpiX / kDefaultDpiX;
                        fScaleY = graphics.DpiY / kDefaultDpiY;
                    }
                    else
                    {
                        fScaleX = 1.0f;
                        fScaleY = 1.0f;
                    }
                }
            }
        }
        
        /// <summary>
        /// Marshals to the text box's thread through Invoke when needed. It clamps the insertion
        /// point and replaces a selection of the current length starting at that point. For
        /// example, inserting "xy" at 10 into "abc" gives "abcxy" with the caret at 5.
        /// </summary>
        private void InsertText(string text, int insertionPoint, bool reEnableControls)
        {
            if (txtContent.InvokeRequired)
            {
                txtContent.Invoke((AnonymousDelegate)delegate()
                {
                    InsertText(text, insertionPoint, reEnableControls);
                });
            }
            else
            {
                insertionPoint = System.Math.Min(insertionPoint, txtContent.TextLength);
                int cursorLocation = insertionPoint + text.Length;
                
                if (txtContent.SelectionLength == 0)
                {
                    txtContent.Text = txtContent.Text.Insert(insertionPoint, text);
                }
                else
                {
                    txtContent.Text = txtContent.Text.Remove(insertionPoint, txtContent.SelectionLength);
                    txtContent.Text = txtContent.Text.Insert(insertionPoint, text);
                }
                
                txtContent.SelectionStart = cursorLocation;
                
                CalculateRemainingCharacters();
                
                if (reEnableControls)
                {
                    Cursor.Current = Cursors.Default;
                    Cursor.Hide();
                }
            }
        }
        
        
        private bool CompleteText(char character, TextBox textbox)
        {
            bool handled = false;
            
            int textLength = textbox.SelectionStart - fMentionStartIndex;
            if (character == 8 /* backspace */)
                textLength--;
            
            if (textLength >= 0)
            {
                string stem = textbox.Text.Substring(fMentionStartIndex, textLength);
                if (character != 8 /* backspace */)
                    stem += character;
                
                StringStartsWithFinder comparer = new StringStartsWithFinder(stem);
                lock (fFriends)
                {
                    // With no match, fMentionMatches becomes empty. Up and Down then do nothing
                    // until a later key finds matches.
                    fMentionMatches = fFriends.FindAll(comparer.Match);
                    if (fMentionMatches.Count > 0)
                    {
                        fMentionIndex = 0;
                        CompleteWithText(stem, fMentionMatches[0], textbox);
                        handled = true;
                    }
                }
            }
            
            return handled;
        }
        
        private void CompleteWithText(string stem, string text, TextBox textbox)
        {
            int selectionLength = text.Length - stem.Length;
            string textBoxText = textbox.Text;
            int selectionStart = fMentionStartIndex;
            selectionStart = System.Math.Min(fMentionStartIndex, textBoxText.Length);
            textBoxText = textBoxText.Remove(selectionStart, System.Math.Max((textbox.SelectionStart + textbox.SelectionLength) - selectionStart, 0));
            textBoxText = textBoxText.Insert(selectionStart, text);
            
            textbox.Text = textBoxText;
            textbox.SelectionStart = selectionStart + stem.Length;
            textbox.SelectionLength = selectionLength;
        }
        
        private void PerformLayout(bool initial)
        {
            // The list is laid out twice. The first pass forces a reflow at the new width, and the
            // second settles the height after the reflow has used the height set by the first
            // pass. As in Init, the list takes at most half the control's height.
            if (initial || ucListBox.Visible)
            {
                // Layout is suspended while the intermediate sizes are set. ResumeLayout(false)
                // does not run a pending layout.
                SuspendLayout();
                
                ucListBox.Width = this.ClientSize.Width;
                ucListBox.ForceReflowItems();
                ucListBox.Height = (int)System.Math.Min(ucListBox.RequiredHeight(), this.ClientRectangle.Height / 2f);
                ucListBox.ReflowItems();
                ucListBox.Height = (int)System.Math.Min(ucListBox.RequiredHeight(), this.ClientRectangle.Height / 2f);
                
                txtContent.Top = ucListBox.Bottom;
                txtContent.Height = this.ClientRectangle.Bottom - ucListBox.Bottom;
                txtContent.Width = this.ClientSize.Width;
                
                ResumeLayout(false);
            }
        }
        #endregion
        
        #region Callbacks
        
        /// <summary>
        /// Replaces the list reference rather than copying into it. An active mention keeps its
        /// earlier matches until CompleteText runs again.
        /// </summary>
        private void ContactLoaderSuccess(ICommand<List<string>> command, int data, List<string> result)
        {
            lock (fFriends)
            {
                fFriends = result;
            }
        }

        #endregion

        #region IIconRepository implementation

        public Image GetIcon(long key)
        {
            // For example, key 42 loads "AvatarCache/42" relative to the application working
            // directory.
            return fImageFactory.Image(string.Format("AvatarCache/{0}", key), PathBase.ApplicationWorkingDirectory);
        }
        
        public IImage GetAttributeIcon(string id)
        {
            return fImageFactory.TransparentImage(id, PathBase.ContentDirectory);
        }
        
        public bool CallerMustDisposeIcon
        {
            // Passes on the image factory's rule for who disposes the images.
            get { return fImageFactory.CallerMustDisposeImage; }
        }

        #endregion

        #region IGuiScaleInfo implementation

        public event GuiScaleInfoHandler.ScaleChangedHandler ScaleChanged;

        public float ScaleX
        {
            get { return fScaleX; }
        }

        public float ScaleY
        {
            get { return fScaleY; }
        }

        #endregion

        #region IFontRepository implementation

        public Font NormalFont
        {
            get { return this.Font; }
        }

        public Font UsernameFont
        {
            get { return fUsernameFont; }
        }

        public Font DateFont
        {
            get { return fDateFont; }
        }

        public bool CallerMustDisposeFonts
        {
            // This control owns the fonts. Dispose and the Font setter release them, so a
            // UsernameFont or DateFont held across a Font change refers to a disposed font.
            get { return false; }
        }

        #endregion

        #region Component Designer generated code
        
        /// <summary>
        /// Designer layout for a 240x230 control at a 96 DPI base. Init and PerformLayout later
        /// reposition the list and text box at run time.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucListBox = new StatusListBox();
            this.txtContent = new TextBox();
            this.lblRemaining = new Label();
            this.SuspendLayout();
            // 
            // ucListBox
            // 
            this.ucListBox.Dock = DockStyle.Top;
            this.ucListBox.HighlightSelection = false;
            this.ucListBox.Location = new Point(0, 0);
            this.ucListBox.Name = "ucListBox";
            this.ucListBox.Size = new Size(240, 144);
            this.ucListBox.TabIndex = 2;
            // 
            // txtContent
            // 
            this.txtContent.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.txtContent.Location = new Point(0, 144);
            this.txtContent.Multiline = true;
            this.txtContent.Name = "txtContent";
            this.txtContent.ScrollBars = ScrollBars.Vertical;
            this.txtContent.Size = new Size(240, 86);
            this.txtContent.TabIndex = 4;
            // 
            // lblRemaining
            // 
            this.lblRemaining.Dock = DockStyle.Top;
            this.lblRemaining.Name = "lblRemaining";
            this.lblRemaining.Size = new Size(240, 16);
            this.lblRemaining.TextAlign = ContentAlignment.TopRight;
            // 
            // BaseUpdateControl
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.txtContent);
            this.Controls.Add(this.ucListBox);
            this.Controls.Add(this.lblRemaining);
            this.Name = "BaseUpdateControl";
            this.Size = new Size(240, 230);
            this.ResumeLayout(false);
        }
        
        #endregion
    }
}
