// Stand-in for the StepWizard library, which no package registry serves: a small working wizard
// (header with title, subtitle and icon, a page panel, Back/Next/Finish/Cancel) with only the
// members that ConfRadio calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace StepWizard
{
    /// <summary>
    /// Buttons that a page enables; Cancel is always enabled. Names that mean the same share a
    /// value. RESET gives the buttons that the active page's place in the wizard implies.
    /// </summary>
    [Flags]
    public enum WizardState
    {
        ONLY_CANCEL_ENABLED = 0,
        WIZARD_CANCEL = 0,
        Only = 0,
        BackEnabled = 1,
        WIZARD_ENABLE_BACK = 1,
        FromInner = 1,
        NextEnabled = 2,
        ToInner = 2,
        IsFinishPage = 4,
        WIZARD_ENABLE_FINISH = 4,
        RESET = 8
    }

    public class StepWizardPage : UserControl
    {
        [Browsable(false)]
        public StepWizardForm Sheet { get; internal set; }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public virtual bool OnSetActive()
        {
            return true;
        }

        public virtual bool OnKillActive()
        {
            return true;
        }

        /// <summary>
        /// Index of the page to show next, the following one by default; -1 stays on this page.
        /// </summary>
        public virtual int OnWizardNext()
        {
            return Sheet.CurrentPageIndex + 1;
        }

        public virtual int OnWizardBack()
        {
            return Sheet.CurrentPageIndex - 1;
        }

        /// <summary>
        /// False keeps the wizard open.
        /// </summary>
        public virtual bool OnQueryCancel()
        {
            return true;
        }

        public virtual void OnClose()
        {
        }
    }

    public class StepWizardForm : Form
    {
        protected Panel headerPanel;
        protected Panel pagePanel;
        protected Panel footerPanel;
        protected GroupBox m_gbAction;
        protected GroupBox m_gbBanner;
        protected PictureBox iconPictureBox;
        protected Button backButton;
        protected Button nextButton;
        protected Button finishButton;
        protected Button cancelButton;
        private Label titleLabel;
        private Label subTitleLabel;

        private readonly List<StepWizardPage> pages = new List<StepWizardPage>();
        private int currentPageIndex = -1;

        public StepWizardForm()
        {
            // As a designer-made form: pages and form scale alike to the font (MainSheet sets only
            // AutoScaleDimensions), so under another font the pages still fit the window.
            AutoScaleMode = AutoScaleMode.Font;
            headerPanel = new Panel { Dock = DockStyle.Top, Height = 57, BackColor = SystemColors.Window };
            titleLabel = new Label { Location = new Point(12, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            subTitleLabel = new Label { Location = new Point(24, 30), AutoSize = true };
            iconPictureBox = new PictureBox { Anchor = AnchorStyles.Top | AnchorStyles.Right, SizeMode = PictureBoxSizeMode.CenterImage };
            m_gbBanner = new GroupBox { Dock = DockStyle.Bottom, Height = 3 };
            headerPanel.Controls.AddRange(new Control[] { titleLabel, subTitleLabel, iconPictureBox, m_gbBanner });

            footerPanel = new Panel { Dock = DockStyle.Bottom, Height = 50 };
            m_gbAction = new GroupBox { Dock = DockStyle.Top, Height = 3 };
            backButton = NewButton("< &Back", 4, BackButton_Click);
            nextButton = NewButton("&Next >", 3, NextButton_Click);
            finishButton = NewButton("&Finish", 2, FinishButton_Click);
            cancelButton = NewButton("Cancel", 1, (s, e) => Close());
            footerPanel.Controls.AddRange(new Control[] { m_gbAction, backButton, nextButton, finishButton, cancelButton });
            footerPanel.Layout += delegate { PlaceButtons(); };

            pagePanel = new Panel { Dock = DockStyle.Fill };
            Controls.Add(pagePanel);
            Controls.Add(footerPanel);
            Controls.Add(headerPanel);

            Load += OnLoad;
            FormClosing += StepWizardForm_FormClosing;
        }

        private Button NewButton(string text, int place, EventHandler click)
        {
            Button button = new Button { Text = text, Size = new Size(75, 23), Tag = place };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Buttons are laid from the right edge of the footer; place 1 is the rightmost.
        /// </summary>
        private void PlaceButtons()
        {
            foreach (Button button in new Button[] { backButton, nextButton, finishButton, cancelButton })
                button.Location = new Point(footerPanel.ClientSize.Width - (int)button.Tag * (button.Width + 6), 15);
        }

        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
        }

        public void AddPage(StepWizardPage page)
        {
            page.Sheet = this;
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            pages.Add(page);
            pagePanel.Controls.Add(page);
        }

        /// <summary>
        /// Shows the page at index; a page whose OnSetActive refuses is left for the previous one.
        /// </summary>
        public void SetActivePage(int index)
        {
            if (index < 0 || index >= pages.Count) return;
            int previous = currentPageIndex;
            if (previous >= 0) pages[previous].Visible = false;
            currentPageIndex = index;
            StepWizardPage page = pages[index];
            titleLabel.Text = page.Title;
            subTitleLabel.Text = page.SubTitle;
            page.Visible = true;
            SetWizardState(WizardState.RESET);
            if (!page.OnSetActive() && previous >= 0 && previous != index)
            {
                page.Visible = false;
                currentPageIndex = previous;
                pages[previous].Visible = true;
                SetWizardState(WizardState.RESET);
            }
        }

        public void SetWizardState(WizardState state)
        {
            if (state == WizardState.RESET)
            {
                bool last = currentPageIndex == pages.Count - 1;
                state = (currentPageIndex > 0 ? WizardState.BackEnabled : 0)
                    | (last ? WizardState.IsFinishPage : WizardState.NextEnabled);
            }
            backButton.Enabled = (state & WizardState.BackEnabled) != 0;
            nextButton.Enabled = (state & WizardState.NextEnabled) != 0;
            finishButton.Enabled = (state & WizardState.IsFinishPage) != 0;
            cancelButton.Enabled = true;
        }

        protected virtual void OnLoad(object sender, EventArgs e)
        {
            if (pages.Count > 0) SetActivePage(0);
        }

        private StepWizardPage ActivePage
        {
            get { return currentPageIndex >= 0 ? pages[currentPageIndex] : null; }
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            StepWizardPage page = ActivePage;
            if (page == null || !page.OnKillActive()) return;
            int next = page.OnWizardNext();
            if (next == 0) next = currentPageIndex + 1;
            // The page may have moved the wizard itself while deciding.
            if (next >= 0 && ActivePage == page) SetActivePage(next);
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            StepWizardPage page = ActivePage;
            if (page == null) return;
            int back = page.OnWizardBack();
            if (back >= 0 && ActivePage == page) SetActivePage(back);
        }

        /// <summary>
        /// Finish leads to the last page, and closes the wizard there.
        /// </summary>
        private void FinishButton_Click(object sender, EventArgs e)
        {
            StepWizardPage page = ActivePage;
            if (page == null || currentPageIndex == pages.Count - 1) Close();
            else if (page.OnKillActive()) SetActivePage(pages.Count - 1);
        }

        private void StepWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            StepWizardPage page = ActivePage;
            if (page != null && !page.OnQueryCancel())
            {
                e.Cancel = true;
                return;
            }
            foreach (StepWizardPage item in pages) item.OnClose();
        }
    }
}
