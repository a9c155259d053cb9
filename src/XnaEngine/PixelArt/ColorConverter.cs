/*
 * Converts hue, saturation and lightness, each on a 0-to-1 scale, to XNA colors. HSL holds the
 * three components and clamps each into that range when it is set. HSL_to_RGB(h, s, l) wraps its
 * arguments in an HSL before converting them with the piecewise hue-to-channel method. HSL2RGB
 * reaches the same kind of result through sextants of the hue circle and does no clamping.
 */
using System;
using Microsoft.Xna.Framework;

namespace XNAEngine.PixelArt
{
    public class ColorConverter
    {
        public class HSL
        {
            double _h;
            double _s;
            double _l;

            public HSL()
            {
                _h = 0.0;
                _s = 0.0;
                _l = 0.0;
            }

            public HSL(double h, double s, double l)
            {
                H = h;
                S = s;
                L = l;
            }

            public double H { get { return _h; } set { _h = value; _h = (_h > 1) ? 1 : ((_h < 0) ? 0 : _h); } }
            public double S { get { return _s; } set { _s = value; _s = (_s > 1) ? 1 : ((_s < 0) ? 0 : _s); } }
            public double L { get { return _l; } set { _l = value; _l = (_l > 1) ? 1 : ((_l < 0) ? 0 : _l); } }
        }

        public static Color HSL_to_RGB(double h, double s, double l)
        {
            HSL hsl = new HSL(h, s, l);
            return HSL_to_RGB(hsl);
        }

        public static Color HSL_to_RGB(HSL hsl)
        {
            double r = 0;
            double g = 0;
            double b = 0;

            // Zero lightness gives black, and zero saturation gives a gray of value L whatever the
            // hue.
            if (hsl.L == 0)
            {
                r = g = b = 0;
            }
            else
            {
                if (hsl.S == 0)
                {
                    r = g = b = hsl.L;
                }
                else
                {
                    double temp2 = ((hsl.L <= 0.5) ? hsl.L * (1.0 + hsl.S) : hsl.L + hsl.S - (hsl.L * hsl.S));
                    double temp1 = 2.0 * hsl.L - temp2;

                    // Red, green and blue sample the hue a third of the circle apart. For h 0, s
                    // 1, l 0.5: temp2 is 1 and temp1 is 0. Red's 1/3 falls in the temp2 band,
                    // green's 0 gives temp1, and blue's -1/3 wraps to 2/3 and gives temp1, so the
                    // result is pure red.
                    double[] t3 = new Double[] { hsl.H + (1.0 / 3.0), hsl.H, hsl.H - (1.0 / 3.0) };
                    double[] clr = new Double[] { 0, 0, 0 };
                    for (int i = 0; i < 3; i++)
                    {
                        if (t3[i] < 0)
                            t3[i] += 1.0;
                        if (t3[i] > 1)
                            t3[i] -= 1.0;

                        if (6.0 * t3[i] < 1.0)
                            clr[i] = temp1 + (temp2 - temp1) * t3[i] * 6.0;
                        else if (2.0 * t3[i] < 1.0)
                            clr[i] = temp2;
                        else if (3.0 * t3[i] < 2.0)
                            clr[i] = (temp1 + (temp2 - temp1) * ((2.0 / 3.0) - t3[i]) * 6.0);
                        else
                            clr[i] = temp1;
                    }
                    r = clr[0];
                    g = clr[1];
                    b = clr[2];
                }
            }

            return new Color((float)r, (float)g, (float)b);
        }

        public static Color HSL2RGB(double h, double sl, double l) 
        {
            double r = l;
            double g = l;
            double b = l;
            // v is the brightest channel. When it is 0 (l is 0) the gray stays, and the division
            // by v below is skipped.
            double v = (l <= 0.5) ? (l * (1.0 + sl)) : (l + sl - l * sl);
            if (v > 0)
            {
                double m;
                double sv;
                int sextant;
                double fract, vsf, mid1, mid2;

                m = l + l - v;
                sv = (v - m) / v;
                // Hue times six picks one of six 60-degree sextants, and only h below 1 lands in
                // cases 0 to 5. For h 0.5, s 1, l 0.5: v is 1 and m is 0, and sextant 3 with fract
                // 0 gives r 0, g 1, b 1, which is cyan.
                h *= 6.0;
                sextant = ((int)h);
                fract = h - sextant;
                vsf = v * sv * fract;
                mid1 = m + vsf;
                mid2 = v - vsf;

                switch (sextant)
                {
                    case 0:
                        r = v;
                        g = mid1;
                        b = m;
                        break;
                    case 1:
                        r = mid2;
                        g = v;
                        b = m;
                        break;
                    case 2:
                        r = m;
                        g = v;
                        b = mid1;
                        break;
                    case 3:
                        r = m;
                        g = mid2;
                        b = v;
                        break;
                    case 4:
                        r = mid1;
                        g = m;
                        b = v;
                        break;
                    case 5:
                        r = v;
                        g = m;
                        b = mid2;
                        break;
                }
            }

            // Convert.ToByte rounds and throws for values outside 0 to 255, so each channel must
            // stay within 0 to 1.
            Color rgb = new Color(Convert.ToByte(r * 255), Convert.ToByte(g * 255), Convert.ToByte(b * 255));
            return rgb;
        }
    }
}
