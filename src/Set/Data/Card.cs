/*
 * Stores a card as four attribute indices (color, number, shape, filling) that index the static
 * PColors, PNumbers, PShapes and PFills tables. The same four digits are the card's text form: the
 * string constructor reads it and GetString writes it, and deck and board saving depend on both.
 * AddToGrid draws a card as three stacked elements in one cell of an outer grid. When told to
 * remember them, it keeps references so ChangeColor, ChangeInterior and RemoveFromGrid can act on
 * that drawing later. The static half checks and builds sets: IsSet tests three cards, and
 * GenerateSet makes three distinct cards that either form a set or break it on chosen attributes,
 * with a matching message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Collections.Generic;

namespace Set.Data
{
    public class Card
    {
        /// <summary>
        /// Each table has three entries, and a card component is an index into it; GetRandomCard
        /// uses PNumbers.Length for every attribute, so all four tables are read as if they had
        /// that length.
        /// </summary>
        public static Color[] PColors = { 
            Colors.Blue,
            Colors.Red,
            Colors.Green
        };

        public static int[] PNumbers = { 1, 2, 3 };
        /// <summary>
        /// Shape factories take the box size from GetShapeDim and return a bare shape; AddToGrid
        /// sets its stroke and fill afterwards.
        /// </summary>
        public delegate Shape GetShape(int width, int height);
        public static GetShape[] PShapes = { Shapes.GetOval, 
            Shapes.GetSquiggle, Shapes.GetTriangle };
        /// <summary>
        /// Fill factories turn the card's color into the interior brush: index 0 gives the empty
        /// fill, 1 the shaded fill and 2 the solid fill.
        /// </summary>
        public delegate Brush GetBrush(Color color);
        public static GetBrush[] PFills = { Fills.GetEmptyFill,
            Fills.GetShadedFill, Fills.GetSolidFill };

        /// <summary>
        /// Number of components per card and length of its text form; the four private constants
        /// below give each attribute's slot in Comps.
        /// </summary>
        public const int ATTRIBUTES = 4;
        private const int COLOR = 0;
        private const int NUMBER = 1;
        private const int SHAPE = 2;
        private const int FILLING = 3;

        /// <summary>
        /// Reads the accent color from the application resources on first use and caches it, with
        /// White in _touchColor meaning not yet read; if the resource itself were white, it would
        /// be looked up on every call.
        /// </summary>
        public static Color TOUCH_COLOR
        {
            get
            {
                // Cheating... this might not be a great idea.
                if (_touchColor != Colors.White)
                    return _touchColor;
                _touchColor = (Color)Application.Current.Resources["PhoneAccentColor"];
                return _touchColor;
            }
        }
        private static Color _touchColor = Colors.White;

        /// <summary>
        /// Sum of the three attribute values 0 + 1 + 2, computed as n(n-1)/2 with n = 3, which
        /// gives 3; GetLastAttribute subtracts two distinct values from it to get the third.
        /// </summary>
        private static int AttrSum = PFills.Length * (PFills.Length -1) /2;

        /// <summary>
        /// Moves a channel value halfway toward 255, e.g. 0 becomes 127 and 200 becomes 227.
        /// </summary>
        private static byte Lighten(int a)
        {
            return (byte)((a + 255) / 2);
        }

        /// <summary>
        /// Attribute indices in the COLOR, NUMBER, SHAPE and FILLING slots; Equals, IsSet and the
        /// text form all read this array directly.
        /// </summary>
        private int[] Comps;

        public Card(int color, int number, int shape, int filling)
        {
            Comps = new int[ATTRIBUTES];
            Comps[COLOR] = color;
            Comps[NUMBER] = number;
            Comps[SHAPE] = shape;
            Comps[FILLING] = filling;
        }

        /// <summary>
        /// Each of the first four characters becomes its distance from '0', so "1022" gives color
        /// 1, number 0, shape 2, filling 2. Only the head is read, so callers may pass a longer
        /// tail, but it needs at least four characters.
        /// </summary>
        public Card(string card)
        {
            Comps = new int[ATTRIBUTES];
            for (int i = 0; i < Comps.Length; i++)
            {
                Comps[i] = card[i] - '0';
            }
        }

        /// <summary>
        /// Writes the four components as digits with no separator, the exact inverse of the string
        /// constructor while every component stays within 0 to 9.
        /// </summary>
        public string GetString()
        {
            return string.Format("{0}{1}{2}{3}",
                Comps[COLOR], Comps[NUMBER], Comps[SHAPE], Comps[FILLING]);
        }

        /// <summary>
        /// Background of every card and the border of an unselected one, so an unselected border
        /// blends into the card.
        /// </summary>
        public static Color CARD_COLOR = Colors.White;

        /*
         * The following code is just for UI work.
         */

        const double STROKE_WEIGHT = 7;

        /// <summary>
        /// Sizes each shape so three fit side by side: the height is 98% of the card and the width
        /// is the card width divided by 3.3. A 60 by 45 card gives 18 by 44 after truncation.
        /// </summary>
        private void GetShapeDim(int w, int h, out int ww, out int hh)
        {
            hh = (int)(h * 0.98);
            ww = (int)(w / (ATTRIBUTES - 1 + 0.3));
        }

        /// <summary>
        /// Builds a rectangle whose fill and border share one color; it serves both as the card
        /// back and as the transparent top layer.
        /// </summary>
        private Rectangle GetCardContainer(Color c, int width, int height)
        {
            Rectangle cont = new Rectangle();
            cont.Height = height;
            cont.Width = width;
            cont.Fill = new SolidColorBrush(c);
            cont.Stroke = new SolidColorBrush(c);
            cont.StrokeThickness = STROKE_WEIGHT;
            return cont;
        }

        /// <summary>
        /// _above is the transparent top layer that takes taps and hover; _below is the card back,
        /// whose border shows selection and whose fill shows hover. Both stay null unless AddToGrid
        /// ran with remember set.
        /// </summary>
        private Rectangle _above;
        private Rectangle _below;

        /// <summary>
        /// Posts the border change to the element's dispatcher so it can be called from any thread.
        /// The second null check covers a RemoveFromGrid that runs between posting and execution.
        /// </summary>
        public void ChangeColor(Color select, bool selected)
        {
            if (_below == null)
                return;
            _below.Dispatcher.BeginInvoke(() =>
            {
                if (_below == null)
                    return;
                _below.Stroke = new SolidColorBrush(selected ? select : CARD_COLOR);
            });
        }

        /// <summary>
        /// Repaints the back's fill through the dispatcher, with the same double null check as
        /// ChangeColor; the hover handlers use it.
        /// </summary>
        public void ChangeInterior(Color select)
        {
            if (_below == null) return;
            _below.Dispatcher.BeginInvoke(() =>
            {
                if (_below == null) return;
                _below.Fill = new SolidColorBrush(select);
            });
        }

        public delegate void Tapped(object sender, GestureEventArgs e);

        /// <summary>
        /// Places three elements in cell (r, c) of outer: the back, an inner grid with one column
        /// per shape, and the transparent hover layer. With remember false nothing is kept, so this
        /// Card can't recolor or remove that drawing later.
        /// </summary>
        public void AddToGrid(Grid outer, int width, int height, int r, int c, Tapped tap, bool remember)
        {
            Grid cardGrid = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            if (remember)
            {
                _cardGrid = cardGrid;
            }

            int ww, hh;
            GetShapeDim(width, height, out ww, out hh);
            // Draws 1 to 3 identical shapes, each in a new column, colored and filled from the
            // card's components.
            for (int i = 0; i < PNumbers[Comps[NUMBER]]; i++)
            {
                Color color = PColors[Comps[COLOR]];
                Shape shape = PShapes[Comps[SHAPE]].Invoke(ww, hh);
                shape.Stroke = new SolidColorBrush(color);
                shape.StrokeThickness = 3;
                shape.Fill = PFills[Comps[FILLING]].Invoke(color);
                shape.HorizontalAlignment = HorizontalAlignment.Center;
                shape.VerticalAlignment = VerticalAlignment.Center;

                cardGrid.ColumnDefinitions.Add(new ColumnDefinition());
                Grid.SetColumn(shape, i);
                cardGrid.Children.Add(shape);
            }

            Rectangle back = GetCardContainer(CARD_COLOR, width, height);
            Rectangle hover = GetCardContainer(Colors.Transparent, width, height);
            if (remember)
            {
                _below = back;
                _above = hover;
            }
            Grid.SetRow(back, r);
            Grid.SetRow(cardGrid, r);
            Grid.SetRow(hover, r);
            
            Grid.SetColumn(back, c);
            Grid.SetColumn(cardGrid, c);
            Grid.SetColumn(hover, c);

            // Later children draw above earlier ones, so this order keeps the shapes over the back
            // and the hover layer on top, where it receives taps and mouse events.
            outer.Children.Add(back);
            outer.Children.Add(cardGrid);
            outer.Children.Add(hover);
            
            // A null tap leaves the card display-only; the hover handlers are attached either way.
            if (tap != null)
            {
                hover.Tap += new EventHandler<GestureEventArgs>(tap);
            }

            hover.MouseEnter += new MouseEventHandler(above_MouseEnter);
            hover.MouseLeave += new MouseEventHandler(above_MouseLeave);
        }

        /// <summary>
        /// The _above check makes hover do nothing for cards drawn without remember or already
        /// removed; leaving restores a white fill.
        /// </summary>
        void above_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_above == null) return;
            ChangeInterior(Colors.White);
        }

        void above_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_above == null) return;
            ChangeInterior(TOUCH_COLOR);
        }

        private Grid _cardGrid = null;
        public bool IsOnGrid()
        {
            return !(_cardGrid == null);
        }

        /// <summary>
        /// Takes the three remembered elements out of grid and forgets them, so later color calls
        /// and queued dispatcher actions do nothing. Throws for a card that has no remembered
        /// drawing.
        /// </summary>
        public void RemoveFromGrid(Grid grid)
        {
            if (_below == null || _above == null || _cardGrid == null)
                throw new Exception("Removing nonexistent card from grid!");
            grid.Children.Remove(_below);
            grid.Children.Remove(_above);
            grid.Children.Remove(_cardGrid);
            _below = null;
            _above = null;
            _cardGrid = null;
        }

        // Misc static methods.
        public static int GetDifferences(Card a, Card b, Card c)
        {
            // Counts attributes on which the three cards are not all equal; e.g. 0000, 0001 and
            // 0102 differ on number and filling, giving 2.
            int diffs = 0;
            for (int i = 0; i < a.Comps.Length; i++)
            {
                if (a.Comps[i] != b.Comps[i]
                    || b.Comps[i] != c.Comps[i])
                    diffs++;
            }
            return diffs;
        }

        /// <summary>
        /// Draws each component independently from 0 to 2, so two calls may return equal cards;
        /// GenerateSet rejects such draws.
        /// </summary>
        public static Card GetRandomCard(Random rand)
        {
            // Each card attribute has same number of possibilities.
            int colors = PNumbers.Length;
            return new Card(rand.Next(colors), rand.Next(colors),
                rand.Next(colors), rand.Next(colors));
        }

        /// <summary>
        /// Orders by number, then color, shape and filling, returning the first nonzero difference,
        /// so only the sign matters for sorting; numbers 2 and 0 give 2.
        /// </summary>
        public static int CompareCards(Card a, Card b)
        {
            int[] order = { NUMBER, COLOR, SHAPE, FILLING };
            for (int i = 0; i < order.Length; i++)
            {
                int diff = a.Comps[order[i]] - b.Comps[order[i]];
                if (diff != 0)
                    return diff;
            }
            return 0;
        }

        /// <summary>
        /// Equal only when obj is exactly a Card, not a subclass, and all four components match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj.GetType() != typeof(Card))
                return false;
            Card other = obj as Card;
            for (int i = 0; i < Comps.Length; i++)
            {
                if (Comps[i] != other.Comps[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Fails as soon as one attribute shows exactly two equal values: colors 0, 0, 1 fail,
        /// while 0, 0, 0 and 0, 1, 2 pass.
        /// </summary>
        public static bool IsSet(Card a, Card b, Card c)
        {
            // Just going to do this iteratively, since there's
            // only 4 attributes.  Could have this be as general
            // as the number of attributes, but it wouldn't be
            // *that* much more efficient.
            for (int i = 0; i < a.Comps.Length; i++)
            {
                // If there are exactly two equal (of the same attribute),
                // it is not a set.
                if ((a.Comps[i] != b.Comps[i] || b.Comps[i] != c.Comps[i])
                    && (a.Comps[i] == b.Comps[i] || b.Comps[i] == c.Comps[i]
                    || c.Comps[i] == a.Comps[i]))
                        return false;
            }
            // Reached only when every attribute is all equal or all different.
            return true;
        }

        private static string[] attrNames = { "color", "number", "shape", "fill" };
        /// <summary>
        /// Indexed by how many attributes were broken, 0 to 3, so each format has that many
        /// placeholders, filled from the names array in slot order.
        /// </summary>
        private static string[] errorFormats = { "This is a valid set!", 
                                             "There are 2 cards with the same {0}!",
                                             "There are 2 cards with the same {0} and {1}!",
                                             "There are 2 cards with the same {0}, {2}, and {1}!" };
        private const string errorFormat = "Not exactly! {0}";

        private static int GetLastAttribute(int a, int b)
        {
            // In general, we define a valid set by the
            // fact that all the indices are distinct modulo 
            // values for card attributes, esp. that the
            // sum of the Comps should be 0 mod 3.  Thus,
            // we can get the last component by taking
            // the "negative" of the given two components.
            // But instead of 0 mod 3, we use the
            // sum of 0, 1, and 2.  This doesn't work with
            // 2 attr's now, but let's hope it doesn't happen.

            if (a == b)
                return a;  // Shortcut, to ensure the comparing the same number
                           // will always be the same!
            int sum = a + b;
            // E.g. a = 0 and b = 2 give 3 - 2 = 1, the only value that makes the three all
            // different.
            return AttrSum - sum;
        }

        /// <summary>
        /// Picks which attribute slots the third card must get wrong: none for a set, otherwise 1
        /// to 3 distinct slots of the four. The dictionary serves only as a set of keys.
        /// </summary>
        private static Dictionary<int, bool> GetWrongInds(Random r, bool isSet)
        {
            // Returns a random set of indices that should
            // be wrong.
            if (isSet)
                return new Dictionary<int, bool>();
            Dictionary<int, bool> result = new Dictionary<int, bool>();
            // Next(3) yields 0 to 2, and the loop below runs one more time than that.
            int wrongCount = r.Next(ATTRIBUTES-1);  // Number should be 1-3.
            // Index sets are not ordered. This doesn't matter.
            // Also - adding extra cases is easy, just use +1, +2 mod m
            // for those cases (we have m cases).  Here, I just make
            // them different mod 3.
            for (int i = 0; i < wrongCount+1; i++)
            {
                int key;
                // Redraws until an unused slot comes up; at most three of the four slots are ever
                // taken, so a free one always exists.
                do
                {
                    key = r.Next(ATTRIBUTES);
                } while (result.ContainsKey(key));
                result[key] = true;
            }
            return result;
        }

        /// <summary>
        /// Repeats DoGeneration until the three cards are pairwise distinct and returns the message
        /// of the accepted attempt.
        /// </summary>
        public static List<Card> GenerateSet(Random rand, 
            bool isSet, out string wrongMessage)
        {
            List<Card> cards;
            do
            {
                // This can generate duplicate cards. Try again.
                cards = DoGeneration(rand, isSet, out wrongMessage);
            }
            while (cards[0].Equals(cards[2]) || cards[1].Equals(cards[2])
                || cards[0].Equals(cards[1]));
            return cards;
        }

        /// <summary>
        /// Picks two random cards and derives the third slot by slot, giving each slot the value
        /// that completes a set. Each wrong slot is then shifted by 1 or 2 modulo 3. If a and b
        /// agree there, the shift makes the third differ from both; if they differ, it lands on one
        /// of their values. Either way exactly two match, so that attribute fails IsSet.
        /// </summary>
        private static List<Card> DoGeneration(Random rand, 
            bool isSet, out string wrongMessage)
        {
            Card a = GetRandomCard(rand);
            Card b = GetRandomCard(rand);
            Dictionary<int, bool> wrongs = GetWrongInds(rand, isSet);
            string s = "";
            string[] names = new string[wrongs.Count];
            int count = 0;
            // We now have two cards. Figure out the third.
            for (int i = 0; i < a.Comps.Length; i++)
            {
                int temp = GetLastAttribute(a.Comps[i], b.Comps[i]);
                if (wrongs.ContainsKey(i))
                {
                    // We just add 1-2, so we have different indexes.
                    temp += rand.Next(PFills.Length-1)+1;
                    // E.g. a = 0 and b = 1 give 2; adding 1 makes 3 % 3 = 0, equal to a.
                    temp %= PFills.Length;
                    names[count++] = attrNames[i];
                }
                // Every value is 0 to 2, so each pass appends one digit and s ends as a four-digit
                // card string.
                s += temp;
            }
            // Do nice error message.
            wrongMessage = string.Format(errorFormat,
                string.Format(errorFormats[wrongs.Count], names));
            return new List<Card> { a, b, new Card(s) };
        }
    }
}
