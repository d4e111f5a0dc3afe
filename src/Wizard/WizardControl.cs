using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Styx.Controls.Wizard
{
    /// <summary>
    /// The frame of a wizard: shows one of its pages at a time, draws the header band over standard
    /// pages, and walks the pages with Back and Next; Next reads Finish on the last page. Cancel and
    /// Finish close the form that holds the control.
    /// </summary>
    public class WizardControl : UserControl
    {
        private const int HeaderHeight = 64;
        private const int ButtonBarHeight = 48;

        public delegate void BeforeSwitchPagesEventHandler(object sender, BeforeSwitchPagesEventArgs e);

        public delegate void AfterSwitchPagesEventHandler(object sender, AfterSwitchPagesEventArgs e);

        public class BeforeSwitchPagesEventArgs : EventArgs
        {
            public BeforeSwitchPagesEventArgs(int oldIndex)
            {
                this.OldIndex = oldIndex;
            }

            public int OldIndex { get; private set; }
        }

        public class AfterSwitchPagesEventArgs : EventArgs
        {
            public AfterSwitchPagesEventArgs(int newIndex)
            {
                this.NewIndex = newIndex;
            }

            public int NewIndex { get; private set; }
        }

        /// <summary>Raised before the wizard leaves the current page.</summary>
        public event BeforeSwitchPagesEventHandler BeforeSwitchPages;

        /// <summary>Raised after the new page shows, with Next turned on.</summary>
        public event AfterSwitchPagesEventHandler AfterSwitchPages;

        /// <summary>Raised by the Cancel button; the form closes unless a handler sets Cancel.</summary>
        public event CancelEventHandler Cancel;

        /// <summary>Raised by the Finish button, before the form closes.</summary>
        public event EventHandler Finish;

        private readonly Button btBack = new Button();
        private readonly Button btNext = new Button();
        private readonly Button btCancel = new Button();
        private int selectedIndex;

        public WizardControl()
        {
            this.Pages = new List<WizardPage>();
            this.btBack.Name = "btBack";
            this.btBack.Text = "< Назад";
            this.btBack.Click += delegate { SwitchTo(this.selectedIndex - 1); };
            this.btNext.Name = "btNext";
            this.btNext.Click += new EventHandler(this.btNext_Click);
            this.btCancel.Name = "btCancel";
            this.btCancel.Text = "Отмена";
            this.btCancel.Click += new EventHandler(this.btCancel_Click);
            this.Controls.AddRange(new Control[] { this.btBack, this.btNext, this.btCancel });
        }

        /// <summary>The pages in the order the wizard walks them.</summary>
        public List<WizardPage> Pages { get; private set; }

        /// <summary>Drawn at the right of the header band of standard pages.</summary>
        public Image HeaderImage { get; set; }

        /// <summary>Drawn at the left of welcome and finish pages.</summary>
        public Image WelcomeImage { get; set; }

        public bool NextEnabled
        {
            get { return this.btNext.Enabled; }
            set { this.btNext.Enabled = value; }
        }

        private WizardPage CurrentPage
        {
            get { return this.Pages[this.selectedIndex]; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ShowPage();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int top = this.Height - ButtonBarHeight + (ButtonBarHeight - 23) / 2;
            this.btCancel.SetBounds(this.Width - 86, top, 75, 23);
            this.btNext.SetBounds(this.btCancel.Left - 86, top, 75, 23);
            this.btBack.SetBounds(this.btNext.Left - 75, top, 75, 23);
            foreach (WizardPage page in this.Pages)
            {
                int pageTop = (page.Style == WizardPageStyle.Standard) ? HeaderHeight : 0;
                page.SetBounds(0, pageTop, this.Width, this.Height - ButtonBarHeight - pageTop);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int barTop = this.Height - ButtonBarHeight;
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, barTop, this.Width, barTop);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, barTop + 1, this.Width, barTop + 1);
            if (this.Pages.Count == 0 || this.CurrentPage.Style != WizardPageStyle.Standard)
            {
                return;
            }
            e.Graphics.FillRectangle(SystemBrushes.Window, 0, 0, this.Width, HeaderHeight);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - 1, this.Width, HeaderHeight - 1);
            int textRight = this.Width - 8;
            if (this.HeaderImage != null)
            {
                textRight -= this.HeaderImage.Width + 8;
                e.Graphics.DrawImage(this.HeaderImage, textRight + 8, (HeaderHeight - this.HeaderImage.Height) / 2,
                    this.HeaderImage.Width, this.HeaderImage.Height);
            }
            using (Font titleFont = new Font(this.Font, FontStyle.Bold))
            {
                this.CurrentPage.DrawText(e.Graphics, titleFont, new Rectangle(16, 10, textRight - 16, HeaderHeight - 14), 16);
            }
        }

        private void btNext_Click(object sender, EventArgs e)
        {
            if (this.selectedIndex < this.Pages.Count - 1)
            {
                SwitchTo(this.selectedIndex + 1);
                return;
            }
            if (Finish != null)
            {
                Finish(this, EventArgs.Empty);
            }
            FindForm().Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();
            if (Cancel != null)
            {
                Cancel(this, args);
            }
            if (!args.Cancel)
            {
                FindForm().Close();
            }
        }

        private void SwitchTo(int newIndex)
        {
            if (BeforeSwitchPages != null)
            {
                BeforeSwitchPages(this, new BeforeSwitchPagesEventArgs(this.selectedIndex));
            }
            this.selectedIndex = newIndex;
            ShowPage();
            this.NextEnabled = true;
            if (AfterSwitchPages != null)
            {
                AfterSwitchPages(this, new AfterSwitchPagesEventArgs(newIndex));
            }
        }

        /// <summary>
        /// Shows the selected page alone, sets the Back button and the Next or Finish caption for
        /// its place, and redraws the header.
        /// </summary>
        private void ShowPage()
        {
            for (int i = 0; i < this.Pages.Count; i++)
            {
                this.Pages[i].Visible = (i == this.selectedIndex);
            }
            this.btBack.Enabled = (this.selectedIndex > 0);
            this.btNext.Text = (this.selectedIndex == this.Pages.Count - 1) ? "Готово" : "Далее >";
            PerformLayout();
            Invalidate();
        }
    }
}
