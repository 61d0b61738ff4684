// Stand-in for the phone's Silverlight runtime (System.Windows): plain objects with ordinary
// properties; no layout, rendering, dependency properties, bindings, styles or templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        /// <summary>The phone's theme resources, which every app finds in its resources.</summary>
        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>
        {
            { "PhoneAccentColor", Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2) },
            { "PhoneBackgroundColor", Colors.Black },
            { "PhoneForegroundBrush", new SolidColorBrush(Colors.White) },
            { "PhoneFontFamilyNormal", new FontFamily("Segoe WP") },
            { "PhoneFontSizeNormal", 20.0 },
            { "PhoneFontSizeLarge", 32.0 },
            { "PhoneTextNormalStyle", new Style() },
            { "PhoneTextLargeStyle", new Style() },
            { "PhoneTextTitle1Style", new Style() },
            { "PhoneTextTitle2Style", new Style() },
        };

        public SilverlightHost Host { get; } = new SilverlightHost();
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Current = this;
        }

        /// <summary>
        /// Hands an exception that a handler let out to UnhandledException, as the phone does;
        /// returns whether a handler marked it handled.
        /// </summary>
        public static bool ReportUnhandled(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(e);
            Current.UnhandledException?.Invoke(Current, args);
            return args.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlReader.Load(component, resourceLocator);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception e) { ExceptionObject = e; }
        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public class UIElement
    {
        /// <summary>The one UI thread's dispatcher, shared by every element.</summary>
        private static readonly Threading.Dispatcher dispatcher = new Threading.Dispatcher();

        public Threading.Dispatcher Dispatcher => dispatcher;
        public double Opacity { get; set; } = 1;
        public event EventHandler<GestureEventArgs> Tap;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;

        /// <summary>A finger's tap: raises Tap; false when nothing listens or the element is off.</summary>
        public virtual bool RaiseTap()
        {
            if (Tap == null || this is Controls.Control control && !control.IsEnabled)
                return false;
            Tap(this, new GestureEventArgs());
            return true;
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> Names;
        internal int Row, Column, ColumnSpan = 1;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public Style Style { get; set; }

        public object FindName(string name)
        {
            object found = null;
            Names?.TryGetValue(name, out found);
            return found;
        }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }

    public class Style { }

    /// <summary>
    /// Only OKCancel is defined here, whereas Silverlight also has OK. The numeric values also
    /// differ from the real enums: here OKCancel and OK are 0, while Silverlight gives OKCancel 1
    /// and MessageBoxResult.OK 1.
    /// </summary>
    public enum MessageBoxButton { OKCancel }
    public enum MessageBoxResult { OK, Cancel }

    public static class MessageBox
    {
        /// <summary>Prints the box and reads the answer, "ok" or "cancel", from standard input.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[MessageBox] {0}\n{1}\n(ok / cancel)", caption, messageBoxText);
            return "ok".Equals(Console.ReadLine()?.Trim(), StringComparison.OrdinalIgnoreCase)
                ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }

    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
        public Settings Settings { get; } = new Settings();
    }

    /// <summary>The phone's screen, 480 by 800 in portrait.</summary>
    public class Content
    {
        public double ActualWidth => 480;
        public double ActualHeight => 800;
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// Runs each action at once, holding this dispatcher's lock, so the timers' UI work and the
    /// input (which takes the same lock) never run together.
    /// </summary>
    public class Dispatcher
    {
        public void BeginInvoke(Action a)
        {
            // Unlike Silverlight, where BeginInvoke queues the action for the UI thread and
            // returns before it runs, this stub runs the action on the caller's thread before
            // returning. Monitor locks are re-entrant, so an action posted by code that already
            // holds this lock runs at once inside it.
            lock (this)
                a();
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }
    public class MouseEventArgs : RoutedEventArgs { }
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
}

// Namespaces that the app imports but uses nothing from: one empty type each.
namespace System.Windows.Ink { public class Stroke { } }
namespace System.Windows.Media.Animation { public class Storyboard { } }
namespace System.Windows.Documents { public class Run { } }
namespace System.Windows.Resources { public class StreamResourceInfo { } }
namespace Microsoft.Phone.Net.NetworkInformation { public class DeviceNetworkInformation { } }
