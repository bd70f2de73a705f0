// Stand-in for the third-party progress bar control Landeria.ThirdPart.WinForm.Control.TSmartProgressBar
// (not available). Only the members MainForm uses: a flat bar that fills Value/Maximum of its
// width with ProgressBarFillColor, with an optional border and percentage text.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Landeria.ThirdPart.WinForm.Control
{
    public enum TProgressBarBorderStyle
    {
        None,
        Flat,
    }

    public class TSmartProgressBar : System.Windows.Forms.Control
    {
        private int _maximum = 100;
        private int _value = 0;

        public TSmartProgressBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            ProgressBarFillColor = SystemColors.Highlight;
        }

        public TProgressBarBorderStyle ProgressBarBoderStyle { get; set; }

        public Color ProgressBarFillColor { get; set; }

        /// <summary>
        /// Draws "NN%" over the bar when set.
        /// </summary>
        public bool ProgressBarPercent { get; set; }

        public int Maximum
        {
            get { return _maximum; }
            set { _maximum = Math.Max(0, value); _value = Math.Min(_value, _maximum); Invalidate(); }
        }

        public int Value
        {
            get { return _value; }
            set { _value = Math.Max(0, Math.Min(value, _maximum)); Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            int width = _maximum == 0 ? 0 : (int)((long)Width * _value / _maximum);
            using (Brush brush = new SolidBrush(ProgressBarFillColor))
            {
                e.Graphics.FillRectangle(brush, 0, 0, width, Height);
            }
            if (ProgressBarBoderStyle != TProgressBarBorderStyle.None)
            {
                e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            }
            if (ProgressBarPercent && _maximum > 0)
            {
                TextRenderer.DrawText(e.Graphics, (100L * _value / _maximum) + "%", Font, ClientRectangle, ForeColor);
            }
        }
    }
}
