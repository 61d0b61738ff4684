/*
 * Builds the three card shapes at a requested size: the oval directly, the other two by scaling
 * fixed point outlines.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Set.Data
{
    public class Shapes
    {
        /// <summary>
        /// Outline given as matching x and y arrays in a 26 by 49 reference box.
        /// </summary>
        private static double[] SQUIGGLE_XS = { 3, 13, 22, 22, 16, 22, 22, 18, 11, 3, 3, 10, 3 };
        private static double[] SQUIGGLE_YS = { 4, 3, 10, 22, 30, 38, 42, 45, 45, 38, 29, 18, 11 };
        private static double SQUIGGLE_MAX_X = 26;
        private static double SQUIGGLE_MAX_Y = 49;

        /// <summary>
        /// Four-point outline in a 70 by 100 reference box.
        /// </summary>
        private static double[] TRI_XS = { 5, 35, 65, 35 };
        private static double[] TRI_YS = { 50, 7, 50, 90 };
        private static double TRI_MAX_X = 70;
        private static double TRI_MAX_Y = 100;

        /// <summary>
        /// Scales every point by newW/oldW horizontally and newH/oldH vertically; the point (35, 7)
        /// in the 70 by 100 box becomes (9, 3.08) for an 18 by 44 shape.
        /// </summary>
        private static Polygon ScalePoly(double[] xs, double[] ys, 
            double oldW, double oldH, double newW, double newH)
        {
            Polygon result = new Polygon();
            for (int i = 0; i < xs.Length; i++)
            {
                double newX = (xs[i] * newW / oldW);
                double newY = (ys[i] * newH / oldH);
                result.Points.Add(new Point(newX, newY));
            }
            return result;
        }

        public static Polygon GetSquiggle(int width, int height)
        {
            return ScalePoly(SQUIGGLE_XS, SQUIGGLE_YS, 
                SQUIGGLE_MAX_X, SQUIGGLE_MAX_Y, width, height);
        }

        /// <summary>
        /// Takes 95% of each dimension; no points are scaled.
        /// </summary>
        public static Ellipse GetOval(int width, int height)
        {
            // Shorter ovals, for consistency of size.
            return new Ellipse { Width = width*0.95, Height = height*0.95 };
        }

        public static Polygon GetTriangle(int width, int height)
        {
            return ScalePoly(TRI_XS, TRI_YS,
                TRI_MAX_X, TRI_MAX_Y, width, height);
        }
    }
}
