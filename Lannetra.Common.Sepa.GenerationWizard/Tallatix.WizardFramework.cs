namespace Tallatix.WizardFramework
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public enum Buttons
    {
        Back,
        Next,
        Finish,
        Cancel
    }

    public enum Mode
    {
        /// <summary>A panel on the left lists the titles of the visible pages.</summary>
        Navigation
    }

    /// <summary>
    /// A wizard page; the wizard shows its Title as the header above it.
    /// </summary>
    public class HeaderWizardPage : UserControl
    {
        public string Title { get; set; }
    }

    public class WizardEventArgs : EventArgs
    {
        public WizardEventArgs(HeaderWizardPage page)
        {
            Page = page;
        }

        public HeaderWizardPage Page { get; private set; }
    }

    public class WizardCancelEventArgs : CancelEventArgs
    {
        public WizardCancelEventArgs(HeaderWizardPage page)
        {
            Page = page;
        }

        public HeaderWizardPage Page { get; private set; }
    }

    /// <summary>One page of the wizard, keyed by the page's type name.</summary>
    public class WizardItem
    {
        public string Key { get; internal set; }
        public string Title { get; internal set; }
        public HeaderWizardPage Page { get; internal set; }
        public bool Visible { get; internal set; }
    }

    /// <summary>
    /// A wizard window: navigation panel, header with the page title, the page, and the buttons
    /// Back, Next (Finish on the last visible page) and Cancel. Pages are selected once the window
    /// is shown; closing it other than by Finish asks QueryCancel.
    /// </summary>
    public class WizardFormDPI : Form
    {
        private readonly Dictionary<Buttons, Button> _buttons = new Dictionary<Buttons, Button>();
        private readonly Panel _navigationPanel = new Panel { Dock = DockStyle.Left, BackColor = Color.FromArgb(0, 70, 130), Padding = new Padding(12) };
        private readonly Panel _pagePanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12) };
        private readonly Label _header = new Label { Dock = DockStyle.Top, Height = 40, Font = new Font(FontFamily.GenericSansSerif, 13F, FontStyle.Bold) };
        /// <summary>
        /// -1 means no page is selected or pending. A pending -1 left until OnShown selects
        /// nothing.
        /// </summary>
        private int _selectedIndex = -1;
        private int _pendingIndex = -1;
        private bool _shown;
        private Mode _mode;

        public WizardFormDPI()
        {
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 44, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(8) };
            // With RightToLeft flow the first button added sits rightmost, so the buttons read
            // Back, Next, Finish, Cancel from left to right.
            foreach (Buttons kind in new[] { Buttons.Cancel, Buttons.Finish, Buttons.Next, Buttons.Back })
            {
                Button button = new Button { Width = 130, Height = 26, Tag = kind };
                button.Click += OnButtonClick;
                _buttons.Add(kind, button);
                buttonPanel.Controls.Add(button);
            }
            _buttons[Buttons.Back].Text = "< Zurück";
            _buttons[Buttons.Next].Text = "Weiter >";
            _buttons[Buttons.Finish].Text = "Fertig stellen";
            _buttons[Buttons.Cancel].Text = "Abbrechen";
            // Hidden until UpdateNavigation finds that the selected page is the last visible one.
            _buttons[Buttons.Finish].Visible = false;
            Items = new List<WizardItem>();
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            // Escape clicks Cancel, which closes the form and so goes through QueryCancel.
            CancelButton = _buttons[Buttons.Cancel];
            _pagePanel.Controls.Add(_header);
            // The Fill panel is added before the Left and Bottom panels, so it is docked last and
            // takes the remaining space.
            Controls.Add(_pagePanel);
            Controls.Add(_navigationPanel);
            Controls.Add(buttonPanel);
        }

        public event CancelEventHandler QueryCancel;

        public List<WizardItem> Items { get; private set; }

        public WizardItem this[int index]
        {
            get { return Items[index]; }
        }

        public Mode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                // Navigation is the only mode, so the panel is visible unless some other value is
                // assigned.
                _navigationPanel.Visible = value == Mode.Navigation;
            }
        }

        public int NavigationPanelWidth
        {
            get { return _navigationPanel.Width; }
            set { _navigationPanel.Width = value; }
        }

        public Control SelectedPage
        {
            get { return _selectedIndex < 0 ? null : Items[_selectedIndex].Page; }
        }

        /// <summary>
        /// Selecting raises OnSelecting (which may cancel) and then OnSelected. Before the window is
        /// shown the index is only noted and selected when it appears.
        /// </summary>
        public int SelectedItemIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Before the window is shown no events are raised and only the last value set is
                // kept. OnShown applies it.
                if (!_shown)
                {
                    _pendingIndex = value;
                    return;
                }
                // Reselecting the current page or an index out of range does nothing and raises no
                // events.
                if (value == _selectedIndex || value < 0 || value >= Items.Count)
                {
                    return;
                }
                HeaderWizardPage page = Items[value].Page;
                WizardCancelEventArgs args = new WizardCancelEventArgs(page);
                OnSelecting(args);
                // A cancelled selection leaves the previous page, header and navigation unchanged.
                if (args.Cancel)
                {
                    return;
                }
                if (SelectedPage != null)
                {
                    SelectedPage.Visible = false;
                }
                // The index is updated before UpdateNavigation, so the bold title and Next/Finish
                // reflect the new page. OnSelected only comes after that.
                _selectedIndex = value;
                page.Visible = true;
                _header.Text = Items[value].Title;
                UpdateNavigation();
                OnSelected(new WizardEventArgs(page));
            }
        }

        /// <summary>Lets the control scale with the screen's DPI (designed at 96 DPI).</summary>
        public void RegisterControl(Control control, string key)
        {
            // Only ContainerControls (UserControl pages among them) get DPI scaling; other
            // controls are left alone.
            ContainerControl container = control as ContainerControl;
            if (container != null)
            {
                container.AutoScaleMode = AutoScaleMode.Dpi;
            }
        }

        public void Add(string title, HeaderWizardPage page)
        {
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            _pagePanel.Controls.Add(page);
            // BringToFront puts the page ahead of the header in z-order, so it is docked last and
            // fills the space below the header.
            page.BringToFront();
            // The key is the type name, so two pages of one type share a key and GetIndexByKey
            // finds only the first.
            Items.Add(new WizardItem { Key = page.GetType().Name, Title = title, Page = page, Visible = true });
            UpdateNavigation();
        }

        public int GetIndexByKey(string key)
        {
            // Returns -1 for an unknown key; SetVisible then throws on Items[-1].
            return Items.FindIndex(item => item.Key == key);
        }

        public void SetVisible(string key, bool visible)
        {
            // Hiding the selected page does not change the selection.
            Items[GetIndexByKey(key)].Visible = visible;
            UpdateNavigation();
        }

        public bool IsVisible(int index)
        {
            return Items[index].Visible;
        }

        public Button GetButton(Buttons button)
        {
            return _buttons[button];
        }

        public void SetButtonText(Buttons button, string text)
        {
            _buttons[button].Text = text;
        }

        public void SetButtonVisibility(Buttons button, bool visible)
        {
            _buttons[button].Visible = visible;
        }

        public void SetButtonState(Buttons button, bool enabled)
        {
            _buttons[button].Enabled = enabled;
        }

        /// <summary>Moves to the next visible page, whatever state the Next button is in.</summary>
        protected virtual void OnButtonNext()
        {
            // The search starts after the selected page. With nothing selected it starts at 0, and
            // on the last page the start equals Count, which yields -1.
            int next = Items.FindIndex(_selectedIndex + 1, item => item.Visible);
            if (next >= 0)
            {
                SelectedItemIndex = next;
            }
        }

        protected virtual void OnButtonBack()
        {
            // The backward search starts one before the selected page. Math.Max keeps the start at
            // 0 when page 0 or nothing is selected; the search then can return the selected page
            // itself, which the check below rejects. For example, with page 0 selected the start
            // is 0, the result is 0, and there is no move.
            int previous = Items.FindLastIndex(Math.Max(_selectedIndex - 1, 0), item => item.Visible);
            if (previous >= 0 && previous < _selectedIndex)
            {
                SelectedItemIndex = previous;
            }
        }

        protected virtual void OnSelecting(WizardCancelEventArgs args)
        {
        }

        protected virtual void OnSelected(WizardEventArgs args)
        {
        }

        /// <summary>Finish: closes the wizard with OK.</summary>
        protected virtual void OnWizardSave()
        {
            // Setting DialogResult closes a modal form; a modeless one has to be closed
            // explicitly. Either way OnFormClosing raises QueryCancel, and a handler can tell
            // Finish apart by DialogResult OK.
            DialogResult = DialogResult.OK;
            if (!Modal)
            {
                Close();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // _shown is set first so that the setter selects the page instead of deferring again.
            _shown = true;
            SelectedItemIndex = _pendingIndex;
        }

        /// <summary>F1 asks for help (HelpRequested), as Windows does with WM_HELP.</summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F1)
            {
                // Handles F1 itself and returns true so that it is not passed on. MousePosition is
                // in screen coordinates.
                OnHelpRequested(new HelpEventArgs(MousePosition));
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();
            CancelEventHandler handler = QueryCancel;
            if (handler != null)
            {
                handler(this, args);
            }
            // The handler's answer replaces e.Cancel. Without a handler the form always closes.
            e.Cancel = args.Cancel;
            base.OnFormClosing(e);
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            switch ((Buttons)((Button)sender).Tag)
            {
                case Buttons.Back:
                    OnButtonBack();
                    break;
                case Buttons.Next:
                    OnButtonNext();
                    break;
                case Buttons.Finish:
                    OnWizardSave();
                    break;
                case Buttons.Cancel:
                    Close();
                    break;
            }
        }

        /// <summary>Lists the visible pages' titles (the selected one bold) and shows Finish instead of Next on the last one.</summary>
        private void UpdateNavigation()
        {
            // The labels are copied before Clear because Clear does not dispose them, and
            // disposing while enumerating the collection would change it.
            Control[] replaced = new Control[_navigationPanel.Controls.Count];
            _navigationPanel.Controls.CopyTo(replaced, 0);
            _navigationPanel.Controls.Clear();
            foreach (Control label in replaced)
            {
                // Each label owns the Font created for it below, so it is disposed with the label.
                label.Font.Dispose();
                label.Dispose();
            }
            // Added in reverse because the last Top-docked control ends up topmost, which puts the
            // first visible page at the top.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                if (Items[i].Visible)
                {
                    _navigationPanel.Controls.Add(new Label
                    {
                        Text = Items[i].Title,
                        Dock = DockStyle.Top,
                        Height = 28,
                        ForeColor = Color.White,
                        Font = new Font(Font, i == _selectedIndex ? FontStyle.Bold : FontStyle.Regular)
                    });
                }
            }
            // The selected page is last when no visible page follows it. With nothing selected,
            // Next stays shown.
            bool last = _selectedIndex >= 0 && Items.FindIndex(_selectedIndex + 1, item => item.Visible) < 0;
            _buttons[Buttons.Next].Visible = !last;
            _buttons[Buttons.Finish].Visible = last;
        }
    }
}
