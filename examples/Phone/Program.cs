// The phone's part for the game of Set, on the stand-in in stubs/WindowsPhone: creates App,
// opens the start page that the app's manifest names, then reads commands from standard input
// and prints the page's elements after each:
//   tap NAME_OR_TEXT [ROW COL]   tap the element with that name or text, or the tappable
//                                element at that row and column inside it
//   back                         the Back key: the page behind, or the app closes
//   lock                         the screen locks
//   quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Set;

namespace Phone
{
    public static class Program
    {
        public static App Start()
        {
            var app = new App();
            string manifest = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Properties", "WMAppManifest.xml");
            string start = (string)XDocument.Load(manifest).Descendants("DefaultTask").First().Attribute("NavigationPage");
            Run(app, () => app.RootFrame.Navigate(new Uri("/" + start, UriKind.Relative)));
            return app;
        }

        /// <summary>
        /// Runs the input while the timers' UI work waits; an exception that a handler lets out
        /// goes to Application.UnhandledException. False when none handled it: the app closes.
        /// </summary>
        public static bool Run(App app, Action input)
        {
            lock (app.RootFrame.Dispatcher)
            {
                try
                {
                    input();
                    return true;
                }
                catch (Exception e)
                {
                    return Application.ReportUnhandled(e);
                }
            }
        }

        public static UIElement Page(App app) => (UIElement)app.RootFrame.Content;

        public static FrameworkElement Find(App app, string nameOrText) =>
            Elements(Page(app)).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == nameOrText || TextOf(e) == nameOrText);

        /// <summary>Taps the element, or the tappable one at row and col inside it.</summary>
        public static bool Tap(App app, string nameOrText, int row = -1, int col = -1) => Run(app, () =>
        {
            FrameworkElement element = Find(app, nameOrText);
            IEnumerable<UIElement> targets = element == null ? new UIElement[0] : row < 0 ? new UIElement[] { element }
                : Children(element).OfType<FrameworkElement>().Where(e => Grid.GetRow(e) == row && Grid.GetColumn(e) == col).Reverse();
            if (!targets.Any(t => t.RaiseTap()))
                Console.WriteLine("Nothing to tap: " + nameOrText);
        });

        private static IEnumerable<UIElement> Children(UIElement e)
        {
            if (e is Panel panel)
                return panel.Children;
            object content = (e as ContentControl)?.Content ?? (e as UserControl)?.Content;
            return content is UIElement child ? new[] { child } : new UIElement[0];
        }

        private static IEnumerable<UIElement> Elements(UIElement e) => new[] { e }.Concat(Children(e).SelectMany(Elements));

        private static string TextOf(UIElement e) => (e as TextBlock)?.Text ?? (e as ContentControl)?.Content as string;

        private static string Paint(Brush b) => b is SolidColorBrush s ? s.Color.ToString()
            : b is LinearGradientBrush g ? "striped " + g.GradientStops[0].Color : "none";

        public static void Print(App app)
        {
            lock (app.RootFrame.Dispatcher)
                Print(Page(app), 0);
        }

        private static void Print(UIElement e, int depth)
        {
            var f = (FrameworkElement)e;
            var words = new List<string> { e is Polygon p ? "Polygon(" + p.Points.Count + ")" : e.GetType().Name, f.Name, "[" + Grid.GetRow(f) + "," + Grid.GetColumn(f) + "]" };
            if (TextOf(e) != null)
                words.Add("\"" + TextOf(e) + "\"");
            if (e is Shape shape)
                words.Add("fill=" + Paint(shape.Fill) + " stroke=" + Paint(shape.Stroke));
            if (e is Control c && !c.IsEnabled)
                words.Add("(off)");
            Console.WriteLine(new string(' ', 2 * depth) + string.Join(" ", words.Where(w => !string.IsNullOrEmpty(w))));
            foreach (UIElement child in Children(e))
                Print(child, depth + 1);
        }

        static void Main()
        {
            App app = Start();
            Print(app);
            for (string line; (line = Console.ReadLine()) != null; )
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                bool alive;
                if (words.Length == 0)
                    continue;
                else if (words[0] == "quit" || words[0] == "back" && !app.RootFrame.CanGoBack)
                    return;
                else if (words[0] == "back")
                    alive = Run(app, app.RootFrame.GoBack);
                else if (words[0] == "lock")
                    alive = Run(app, app.RootFrame.RaiseObscured);
                else if (words[0] == "tap" && words.Length > 1)
                {
                    int row = -1, col = -1;
                    bool cell = words.Length > 3 && int.TryParse(words[words.Length - 2], out row) & int.TryParse(words[words.Length - 1], out col);
                    string target = string.Join(" ", words.Skip(1).Take(words.Length - (cell ? 3 : 1)));
                    alive = cell ? Tap(app, target, row, col) : Tap(app, target);
                }
                else
                {
                    Console.WriteLine("Commands: tap NAME_OR_TEXT [ROW COL], back, lock, quit");
                    continue;
                }
                if (!alive)
                {
                    Console.WriteLine("The app closed: an exception that nothing handled.");
                    return;
                }
                Print(app);
            }
        }
    }
}
