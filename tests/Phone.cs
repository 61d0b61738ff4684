using Example = global::Phone.Program;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Set;
using Set.Data;
using Xunit;

namespace Tests
{
    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection { }

    /// <summary>Sets up the game's saved settings and reads what its pages show.</summary>
    public static class Phone
    {
        public static readonly string[] AllCards =
            Enumerable.Range(0, 81).Select(i => $"{i / 27}{i / 9 % 3}{i / 3 % 3}{i % 3}").ToArray();

        /// <summary>Stops the last game's clock, lets pending saves land, and empties the settings.</summary>
        public static void Reset(bool playedBefore = true)
        {
            if (Application.Current != null)
                Game.KillMeHarder();
            Flush();
            var settings = IsolatedStorageSettings.ApplicationSettings;
            foreach (FieldInfo key in typeof(SetConstants).GetFields().Where(f => f.Name.EndsWith("Key")))
                settings.Remove((string)key.GetValue(null));
            if (playedBefore)
                settings[SetConstants.PlayedKey] = "true";
            settings.Save();
        }

        /// <summary>Waits until the game's pending changes are in the settings.</summary>
        public static void Flush()
        {
            var changes = (IDictionary)typeof(GameSaver).GetField("changes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (int i = 0; i < 100; i++)
            {
                lock (changes)
                    if (changes.Count == 0)
                        return;
                Thread.Sleep(50);
            }
        }

        public static string Setting(string key)
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            return settings.Contains(key) ? settings[key] as string : null;
        }

        /// <summary>The deck: the given cards first, then every card not on the board.</summary>
        public static string Deck(string board, string first) =>
            first + string.Concat(AllCards.Where(c => !board.Contains4(c) && !first.Contains4(c)));

        private static bool Contains4(this string cards, string card) =>
            Enumerable.Range(0, cards.Length / 4).Any(i => cards.Substring(4 * i, 4) == card);

        /// <summary>Writes a game in progress under the keys that the game saves.</summary>
        public static void SaveGame(string board, string deck, int hints = 0, int time = 0)
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            settings[SetConstants.BoardKey] = board;
            settings[SetConstants.DeckKey] = deck;
            settings[SetConstants.SetCountKey] = "0,0,0,0,0";
            settings[SetConstants.SetTimesKey] = "0,0,0,0,0";
            settings[SetConstants.FastestSetTimeKey] = "-1";
            settings[SetConstants.SlowestSetTimeKey] = "-1";
            settings[SetConstants.HintKey] = hints.ToString();
            settings[SetConstants.TimeKey] = time.ToString();
            settings.Save();
        }

        public static T Named<T>(App app, string name) where T : FrameworkElement => (T)Example.Find(app, name);

        public static string Text(App app, string name) => Named<TextBlock>(app, name).Text;

        /// <summary>The game's clock, or -1 before its first tick.</summary>
        public static int Clock(App app) => int.TryParse(Text(app, "Time"), out int seconds) ? seconds : -1;

        public static T Page<T>(App app) => Assert.IsType<T>(app.RootFrame.Content);

        /// <summary>The card codes in a grid of cards, by row and column, read off their shapes.</summary>
        public static Dictionary<(int, int), string> Cards(Grid grid)
        {
            var cards = new Dictionary<(int, int), string>();
            foreach (Grid card in grid.Children.OfType<Grid>().Where(g => g.Children.All(c => c is Shape)))
            {
                var shape = (Shape)card.Children[0];
                Color color = ((SolidColorBrush)shape.Stroke).Color;
                int kind = shape is Ellipse ? 0 : ((Polygon)shape).Points.Count == 13 ? 1 : 2;
                int fill = shape.Fill is LinearGradientBrush ? 1 : ((SolidColorBrush)shape.Fill).Color == Colors.White ? 0 : 2;
                cards[(Grid.GetRow(card), Grid.GetColumn(card))] = $"{Array.IndexOf(Card.PColors, color)}{card.Children.Count - 1}{kind}{fill}";
            }
            return cards;
        }

        public static Dictionary<(int, int), string> Cards(App app, string grid) => Cards(Named<Grid>(app, grid));

        /// <summary>The stroke of each card's background, which shows it selected.</summary>
        public static Color Stroke(App app, int row, int col) =>
            ((SolidColorBrush)Named<Grid>(app, "ListGrid").Children.OfType<Rectangle>()
                .First(r => Grid.GetRow(r) == row && Grid.GetColumn(r) == col).Stroke).Color;

        public static Color Accent => (Color)Application.Current.Resources["PhoneAccentColor"];

        /// <summary>Waits, up to the given time, until the condition holds while the UI is still.</summary>
        public static bool WaitFor(App app, Func<bool> condition, int milliseconds = 3000)
        {
            for (var watch = System.Diagnostics.Stopwatch.StartNew(); watch.ElapsedMilliseconds < milliseconds; Thread.Sleep(20))
                lock (app.RootFrame.Dispatcher)
                    if (condition())
                        return true;
            return false;
        }

        /// <summary>The text in a grid's cell.</summary>
        public static string Cell(App app, string grid, int row, int col) =>
            Named<Grid>(app, grid).Children.OfType<TextBlock>().First(t => Grid.GetRow(t) == row && Grid.GetColumn(t) == col).Text;

        /// <summary>What the action prints, answering its questions with the given lines.</summary>
        public static string Output(Action action, string answers = "")
        {
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(answers));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            return output.ToString();
        }
    }
}
