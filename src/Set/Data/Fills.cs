/*
 * Brush factories for the three fillings a card can show, each given the card's color.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Set.Data
{
    public class Fills
    {
        const int NUM_GRAD = 20;

        private static Color GetColor(int i, Color a, Color b)
        {
            return i % 2 == 0 ? a : b;
        }

        /// <summary>
        /// Places 21 stops at offsets 0, 0.05 and so on up to 1, alternating between color and
        /// white, so the brush blends between the two across each of the 20 intervals.
        /// </summary>
        public static LinearGradientBrush GetShadedFill(Color color)
        {
            LinearGradientBrush result = new LinearGradientBrush();
            for (int i = 0; i <= NUM_GRAD; i++)
            {
                result.GradientStops.Add(new GradientStop 
                {
                    Color = GetColor(i, color, Colors.White),
                    Offset = (i*1.0)/NUM_GRAD
                });
            }
            return result;
        }

        public static SolidColorBrush GetSolidFill(Color color)
        {
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// Ignores color and paints plain white.
        /// </summary>
        public static SolidColorBrush GetEmptyFill(Color color)
        {
            // No fill for the empty.
            return new SolidColorBrush(Colors.White);
        }
    }
}
