// Stand-in for vvvv's colour type (VVVV.Utils.VColor.RGBAColor): red, green, blue and alpha
// from 0 to 1, and the System.Drawing.Color it stands for.
using System;
using System.Drawing;

namespace VVVV.Utils.VColor
{
    public struct RGBAColor
    {
        public double R;
        public double G;
        public double B;
        public double A;

        public RGBAColor(double r, double g, double b, double a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color Color
        {
            get { return Color.FromArgb(ToByte(A), ToByte(R), ToByte(G), ToByte(B)); }
        }

        private static int ToByte(double channel)
        {
            return (int)Math.Round(Math.Max(0, Math.Min(1, channel)) * 255);
        }
    }
}
