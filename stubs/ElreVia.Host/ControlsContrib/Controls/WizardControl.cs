// Stand-in for the IDE's wizard control (PELTELOR.ElreVia.ControlsContrib.Controls): a header (title,
// picture), the selected page, and the button row (Back, Next, Finish, Cancel). A button click is
// offered to the owner first (Next/Back can be cancelled); otherwise Next and Back move one page.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.ControlsContrib.Controls
{
    public class WizardControl : UserControl
    {
        /// <summary>Button states; the parts name them both ways (Enabled/Enable, Disabled/Disable).</summary>
        public enum Status
        {
            Default,
            Enabled,
            Disabled,
            Hidden,
            Enable = Enabled,
            Disable = Disabled
        }

        private readonly Label _title = new Label { Dock = DockStyle.Fill, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
        private readonly PictureBox _picture = new PictureBox { Dock = DockStyle.Right, Width = 48, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Panel _header = new Panel { Dock = DockStyle.Top, Height = 48 };
        private readonly Panel _pageArea = new Panel { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
        private readonly Button _back = new Button { Text = "< Back" };
        private readonly Button _next = new Button { Text = "Next >" };
        private readonly Button _finish = new Button { Text = "Finish" };
        private readonly Button _cancel = new Button { Text = "Cancel" };
        private int _selectedIndex = -1;

        public WizardControl()
        {
            WizardPages = new WizardPageCollection(this);
            _header.Controls.Add(_title);
            _header.Controls.Add(_picture);
            _buttons.Controls.AddRange(new Control[] { _cancel, _finish, _next, _back });
            Controls.Add(_pageArea);
            Controls.Add(_header);
            Controls.Add(_buttons);
            Dock = DockStyle.Fill;
            _next.Click += (s, e) => PerformNext();
            _back.Click += (s, e) => PerformBack();
            _finish.Click += (s, e) => PerformFinish();
            _cancel.Click += (s, e) => PerformCancel();
        }

        public event CancelEventHandler NextClick;
        public event CancelEventHandler BackClick;
        public event EventHandler FinishClick;
        public event EventHandler CancelClick;
        /// <summary>Raised when a page becomes the selected one.</summary>
        public event EventHandler WizardPageEnter;

        public WizardPageCollection WizardPages { get; }

        public string Title
        {
            get => _title.Text;
            set => _title.Text = value;
        }

        public Image Picture
        {
            get => _picture.Image;
            set => _picture.Image = value;
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value < 0 || value >= WizardPages.Count)
                    return;
                _selectedIndex = value;
                for (int i = 0; i < WizardPages.Count; i++)
                {
                    WizardPages[i].Visible = i == value;
                    WizardPages[i].Selected = i == value;
                }
                _header.Visible = !WizardPages[value].FullPage;
                if (!string.IsNullOrEmpty(WizardPages[value].CaptionTitle))
                    Title = WizardPages[value].CaptionTitle;
                WizardPageEnter?.Invoke(WizardPages[value], EventArgs.Empty);
            }
        }

        public WizardPage SelectedPage => _selectedIndex >= 0 && _selectedIndex < WizardPages.Count ? WizardPages[_selectedIndex] : null;

        public Status EnableBackButton { get => Get(_back); set => Set(_back, value); }
        public Status EnableNextButton { get => Get(_next); set => Set(_next, value); }
        public Status EnableFinishButton { get => Get(_finish); set => Set(_finish, value); }
        public Status EnableCancelButton { get => Get(_cancel); set => Set(_cancel, value); }
        public Status ShowFinishButton { get => _finish.Visible ? Status.Enabled : Status.Disabled; set => _finish.Visible = value != Status.Disabled && value != Status.Hidden; }
        public Status EnableCloseButton { get; set; }
        public Status EnableHelpButton { get; set; }
        public Status EnableUpdateButton { get; set; }

        private static Status Get(Button button) => button.Enabled ? Status.Enabled : Status.Disabled;

        private static void Set(Button button, Status status)
        {
            button.Enabled = status != Status.Disabled && status != Status.Hidden;
            button.Visible = status != Status.Hidden;
        }

        /// <summary>Does what a click on Next does (the buttons' state aside).</summary>
        public void PerformNext()
        {
            var args = new CancelEventArgs();
            NextClick?.Invoke(this, args);
            if (!args.Cancel)
                SelectedIndex = _selectedIndex + 1;
        }

        public void PerformBack()
        {
            var args = new CancelEventArgs();
            BackClick?.Invoke(this, args);
            if (!args.Cancel)
                SelectedIndex = _selectedIndex - 1;
        }

        public void PerformFinish() => FinishClick?.Invoke(this, EventArgs.Empty);

        public void PerformCancel() => CancelClick?.Invoke(this, EventArgs.Empty);

        internal void AddPage(WizardPage page)
        {
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            _pageArea.Controls.Add(page);
        }

        public class WizardPageCollection : Collection<WizardPage>
        {
            private readonly WizardControl _owner;

            internal WizardPageCollection(WizardControl owner) { _owner = owner; }

            public void AddRange(WizardPage[] pages)
            {
                foreach (WizardPage page in pages)
                    Add(page);
            }

            protected override void InsertItem(int index, WizardPage item)
            {
                base.InsertItem(index, item);
                _owner.AddPage(item);
                if (_owner._selectedIndex < 0)
                    _owner.SelectedIndex = 0;
            }
        }
    }
}
