// Stand-in for the phone's Silverlight controls, shapes and brushes: plain objects with ordinary
// properties; nothing is measured or drawn.
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public FontFamily FontFamily { get; set; }
        /// <summary>
        /// FontSize starts at 0 and Foreground at null in this stub and nothing is inherited from a
        /// parent, unlike Silverlight, where an unset font size and foreground come from a non-zero
        /// default or the enclosing element.
        /// </summary>
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public Thickness Padding { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    public class Panel : FrameworkElement
    {
        /// <summary>
        /// In this stub Children is a plain List, so the same element can be added twice or to two
        /// panels, unlike Silverlight's UIElementCollection, which throws for an element that
        /// already has a parent.
        /// </summary>
        public List<UIElement> Children { get; } = new List<UIElement>();
        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static int GetRow(FrameworkElement element) => element.Row;
        public static void SetRow(FrameworkElement element, int value) => element.Row = value;
        public static int GetColumn(FrameworkElement element) => element.Column;
        public static void SetColumn(FrameworkElement element, int value) => element.Column = value;
        public static void SetColumnSpan(FrameworkElement element, int value) => element.ColumnSpan = value;
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public enum Orientation { Vertical, Horizontal }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>A tap on a button raises Tap and then Click.</summary>
        public override bool RaiseTap()
        {
            if (!IsEnabled)
                return false;
            bool tapped = base.RaiseTap();
            Click?.Invoke(this, new RoutedEventArgs());
            return tapped || Click != null;
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ScrollViewer : ContentControl { }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Page : UserControl { }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
        public static bool operator ==(Color x, Color y) => x.A == y.A && x.R == y.R && x.G == y.G && x.B == y.B;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
        public override string ToString() => string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
        public static Color Green => Color.FromArgb(255, 0, 128, 0);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
    }

    public abstract class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class LinearGradientBrush : Brush
    {
        public List<GradientStop> GradientStops { get; } = new List<GradientStop>();
    }

    public class GradientStop
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public class FontFamily
    {
        /// <summary>
        /// The family name is dropped in this stub, unlike Silverlight, where FontFamily keeps it
        /// in Source.
        /// </summary>
        public FontFamily(string familyName) { }
    }

    public abstract class ImageSource { }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>Nothing is loaded or decoded.</summary>
    public class BitmapImage : ImageSource
    {
        /// <summary>
        /// The address is not kept in this stub, unlike Silverlight, where it stays readable
        /// through UriSource.
        /// </summary>
        public BitmapImage(Uri uriSource) { }
    }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Rectangle : Shape { }
    public class Ellipse : Shape { }

    public class Polygon : Shape
    {
        public List<Point> Points { get; } = new List<Point>();
    }
}
