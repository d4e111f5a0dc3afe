using System.Drawing;
using System.Windows.Forms;

namespace Styx.Controls.Wizard
{
    public enum WizardPageStyle
    {
        /// <summary>A page under the wizard's header band.</summary>
        Standard,
        /// <summary>A first page: the welcome image on the left, the title and description beside it.</summary>
        Welcome,
        /// <summary>A last page, drawn as a welcome page.</summary>
        Finish
    }

    /// <summary>
    /// One page of a <see cref="WizardControl"/>, holding the controls of one step.
    /// </summary>
    public class WizardPage : Panel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public WizardPageStyle Style { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            WizardControl wizard = this.Parent as WizardControl;
            if (this.Style == WizardPageStyle.Standard || wizard == null)
            {
                return;
            }
            e.Graphics.Clear(SystemColors.Window);
            int left = 16;
            if (wizard.WelcomeImage != null)
            {
                e.Graphics.DrawImage(wizard.WelcomeImage, 0, 0, wizard.WelcomeImage.Width, this.Height);
                left += wizard.WelcomeImage.Width;
            }
            using (Font titleFont = new Font(this.Font.FontFamily, 12f, FontStyle.Bold))
            {
                DrawText(e.Graphics, titleFont, new Rectangle(left, 16, this.Width - left - 16, this.Height - 32), 0);
            }
        }

        /// <summary>
        /// Draws the title in the given font at the top of the bounds and the description under it,
        /// indented by descriptionIndent.
        /// </summary>
        internal void DrawText(Graphics graphics, Font titleFont, Rectangle bounds, int descriptionIndent)
        {
            TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix;
            Size titleSize = TextRenderer.MeasureText(graphics, this.Title, titleFont, bounds.Size, flags);
            TextRenderer.DrawText(graphics, this.Title, titleFont, bounds, SystemColors.WindowText, flags);
            Rectangle description = new Rectangle(bounds.Left + descriptionIndent, bounds.Top + titleSize.Height + 6,
                bounds.Width - descriptionIndent, bounds.Height - titleSize.Height - 6);
            TextRenderer.DrawText(graphics, this.Description, this.Font, description, SystemColors.WindowText, flags);
        }
    }
}
