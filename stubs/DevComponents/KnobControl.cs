// Stand-in for an outside knob control: a plain Control with a value range and a Value that the
// user turns by dragging. The angle of the mouse around the centre, clockwise from the top, maps
// the full circle onto MinValue..MaxValue in whole steps, so turning past the top jumps from
// MaxValue to MinValue (or back). Each change raises ValueChanged with the old and new value.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevComponents.Instrumentation
{
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(decimal oldValue, decimal newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public decimal OldValue { get; }
        public decimal NewValue { get; }
    }

    public class KnobControl : Control
    {
        private decimal minValue = 0m, maxValue = 100m, current = 0m;
        private bool dragging;

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public KnobControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Size = new Size(100, 100);
        }

        public decimal MinValue { get { return minValue; } set { minValue = value; Invalidate(); } }

        public decimal MaxValue { get { return maxValue; } set { maxValue = value; Invalidate(); } }

        public decimal Value
        {
            get
            {
                return current;
            }
            set
            {
                if (value == current)
                    return;
                decimal old = current;
                current = value;
                Invalidate();
                ValueChanged?.Invoke(this, new ValueChangedEventArgs(old, value));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragging = e.Button == MouseButtons.Left;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!dragging)
                return;
            double angle = Math.Atan2(e.X - Width / 2d, Height / 2d - e.Y) * 180d / Math.PI;
            if (angle < 0)
                angle += 360d;
            Value = Math.Min(maxValue, minValue + Math.Round((maxValue - minValue) * (decimal)(angle / 360d)));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragging = false;
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int size = Math.Max(4, Math.Min(Width, Height) - 4);
            RectangleF circle = new RectangleF((Width - size) / 2f, (Height - size) / 2f, size, size);
            PointF centre = new PointF(Width / 2f, Height / 2f);
            double angle = maxValue == minValue ? 0 : (double)((current - minValue) / (maxValue - minValue)) * 2 * Math.PI;
            using (SolidBrush face = new SolidBrush(Color.Gainsboro))
            using (Pen rim = new Pen(Color.DimGray, 2f))
            using (Pen pointer = new Pen(Color.Black, 3f))
            {
                g.FillEllipse(face, circle);
                g.DrawEllipse(rim, circle);
                g.DrawLine(pointer, centre, new PointF(centre.X + (float)Math.Sin(angle) * size * 0.4f, centre.Y - (float)Math.Cos(angle) * size * 0.4f));
            }
        }
    }
}
