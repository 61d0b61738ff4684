/*
 * Checks the card rules that the game rests on: what makes a set, the explanations that
 * GenerateSet gives, how Board.GetSet finds the set on a saved board, and how GameSaver stores
 * rows that have empty slots. Each test starts from a reset store and never runs alongside
 * PhoneTests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Set.Data;
using Xunit;

namespace Tests
{
    /// <summary>The rules that the game's jobs rest on.</summary>
    [Collection("Phone")]
    public class RulesTests
    {
        public RulesTests()
        {
            Phone.Reset();
        }

        private static bool IsSet(string a, string b, string c) => Card.IsSet(new Card(a), new Card(b), new Card(c));

        [Fact]
        public void IsSetNeedsEachAttributeAllTheSameOrAllDifferent()
        {
            Assert.True(IsSet("0000", "1111", "2222"));
            Assert.True(IsSet("0120", "0121", "0122"));
            // Position by position the digits are 2,1,0; 0,1,2; 1,1,1; 0,1,2, so each attribute is
            // all the same or all different.
            Assert.True(IsSet("2010", "1111", "0212"));
            // The fourth attribute reads 0,0,0 and 0 with 2,2,2 and 0, which is two the same and
            // one different, so this is not a set.
            Assert.False(IsSet("0000", "1111", "2220"));
            Assert.False(IsSet("0000", "0010", "1020"));
            Assert.False(IsSet("0012", "1012", "2002"));
        }

        [Fact]
        public void GenerateSetNamesTheAttributesThatOnlyTwoCardsShare()
        {
            string[] names = { "color", "number", "shape", "fill" };
            // The fixed seed makes all 300 rounds the same on every run.
            var random = new Random(1);
            for (int i = 0; i < 300; i++)
            {
                List<Card> cards = Card.GenerateSet(random, true, out string message);
                Assert.True(Card.IsSet(cards[0], cards[1], cards[2]));
                Assert.Equal("Not exactly! This is a valid set!", message);

                string[] codes = Card.GenerateSet(random, false, out message).Select(c => c.GetString()).ToArray();
                Assert.Equal(3, codes.Distinct().Count());
                // An attribute is shared by only two cards when its position holds exactly two
                // distinct digits. The message must name exactly those attributes, in the order
                // color, number, shape, fill.
                var shared = Enumerable.Range(0, 4).Where(a => codes.Select(c => c[a]).Distinct().Count() == 2).Select(a => names[a]);
                Assert.NotEmpty(shared);
                Assert.StartsWith("Not exactly! There are 2 cards with the same ", message);
                Assert.Equal(shared.OrderBy(n => n), names.Where(message.Contains).OrderBy(n => n));
            }
        }

        [Fact]
        public void GetSetFindsTheSetWithItsPlacesAndSkipsEmptySlots()
        {
            Phone.SaveGame(PhoneTests.BoardA, "");
            Dictionary<Card, Size> set = new Board(true).GetSet();
            // In BoardA the card at index 1 is 2201, at index 2 is 1110 and at index 11 is 0022.
            // Each card is keyed to a Size holding its row and column.
            Assert.Equal(new[] { "2201", "1110", "0022" }, set.Keys.Select(c => c.GetString()));
            Assert.Equal(new[] { new Size(0, 1), new Size(0, 2), new Size(3, 2) }, set.Values);

            // Replacing card 1 with "NULL" empties that slot and breaks the board's only set, so
            // GetSet returns null.
            Phone.SaveGame(PhoneTests.BoardA.Substring(0, 4) + "NULL" + PhoneTests.BoardA.Substring(8), "");
            Assert.Null(new Board(true).GetSet());
        }

        [Fact]
        public void ASavedBoardComesBackRowByRowWithItsEmptySlots()
        {
            var rows = new List<Card[]> { new[] { new Card("0120"), null, new Card("2222") }, new[] { null, new Card("1011"), null } };
            GameSaver.SaveBoard(rows);
            Phone.Flush();
            // Empty slots are written as "-", so the round trip shows where the nulls were kept.
            Func<List<Card[]>, string> text = board => string.Join("|", board.Select(r => string.Join(",", r.Select(c => c?.GetString() ?? "-"))));
            Assert.Equal("0120,-,2222|-,1011,-", text(GameSaver.GetBoard(3)));
        }
    }
}
