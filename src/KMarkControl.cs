using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TalbeRix
{
    /// <summary>
    /// The brand mark in the sidebar: the K of CreateAppIcon's fallback icon, drawn on the 64x64
    /// grid of that icon and scaled to the control's size. The background is the parent's, the
    /// navy sidebar.
    /// </summary>
    internal sealed class KMarkControl : Control
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var cyan = new SolidBrush(Color.FromArgb(36, 199, 244)))
            using (var blue = new SolidBrush(Color.FromArgb(36, 107, 254)))
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.ScaleTransform(Width / 64f, Height / 64f);
                e.Graphics.FillRectangle(cyan, 15, 13, 11, 39);
                e.Graphics.FillPolygon(blue, new[] { new Point(30, 13), new Point(48, 13), new Point(29, 33), new Point(49, 53), new Point(34, 53), new Point(22, 36) });
                e.Graphics.FillPolygon(cyan, new[] { new Point(48, 23), new Point(58, 23), new Point(45, 36), new Point(37, 30) });
            }
        }
    }
}
