/*
 * Drives the phone game from start to finish through Example, which starts the app, taps elements
 * by name or text and runs actions on it. Phone helpers save games, check which page is shown and
 * read cards, text, strokes, settings and captured output. Most games are seeded with
 * Phone.SaveGame and reopened through the Resume page, so the board and deck are known in advance.
 * A board is a string of four-character card codes laid three per row in reading order. Every
 * check of stored settings follows Phone.Flush. The Phone collection keeps these tests from
 * running in parallel with RulesTests, which shares the same stored state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Advertising.Mobile.UI;
using Set;
using Set.Data;
using Xunit;
using Example = global::Phone.Program;

namespace Tests
{
    /// <summary>Each job of the game, run from the start as the phone example runs it.</summary>
    [Collection("Phone")]
    public class PhoneTests
    {
        // A board with one set, at (0,1), (0,2) and (3,2); the deck's first three cards leave a set.
        internal const string BoardA = "012022011110212202120111220222210220120201100022";
        /// <summary>
        /// Resuming with this deck shows "Cards Left: 69", which is 81 minus the 12 cards on the
        /// board.
        /// </summary>
        private static readonly string DeckA = Phone.Deck(BoardA, "112010110122");
        // A board with no set; the deck's first three make the set (0,0), (1,1), (4,1).
        private const string BoardB = "000020110022210121120102211122202020101201001020";
        // A board with one set, at (0,2), (1,1) and (1,2), and the last three cards, which leave none.
        private const string BoardD = "000110110201201001100022020010211220102022220021";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a reset store.
        /// </summary>
        public PhoneTests()
        {
            Phone.Reset();
        }

        /// <summary>
        /// Because a saved game exists, "new game" opens the Resume page rather than a new game.
        /// "Resume Game" then loads the seeded board, deck, hint count and elapsed time, and the
        /// method returns with the Game page shown.
        /// </summary>
        private static App Resume(string board, string deck, int hints = 0, int time = 0)
        {
            Phone.SaveGame(board, deck, hints, time);
            App app = Example.Start();
            Example.Tap(app, "new game");
            Phone.Page<Resume>(app);
            Example.Tap(app, "Resume Game");
            Phone.Page<Game>(app);
            return app;
        }

        /// <summary>
        /// Card i comes from characters 4i to 4i+3 and goes to cell (i/3, i%3). For example, card
        /// 10 is characters 40 to 43 and lands at (3,1). A 48-character board gives 12 cards in
        /// four rows.
        /// </summary>
        private static Dictionary<(int, int), string> Laid(string board) =>
            Enumerable.Range(0, board.Length / 4).ToDictionary(i => (i / 3, i % 3), i => board.Substring(4 * i, 4));

        private static void TapCards(App app, params (int Row, int Col)[] cards)
        {
            // Every tap must report success, so a missing cell fails the test at once.
            foreach (var card in cards)
                Assert.True(Example.Tap(app, "ListGrid", card.Row, card.Col));
        }

        /// <summary>Plays board D's last set: the game ends on the End game page.</summary>
        private static App FinishGame()
        {
            App app = Resume(BoardD, "221122210220");
            Assert.Equal("Cards Left: 3", Phone.Text(app, "CardsLeft"));
            // Taking the board's only set uses the deck's last three cards. With no set left and
            // an empty deck, the game ends.
            TapCards(app, (0, 2), (1, 1), (1, 2));
            Phone.Page<EndGame>(app);
            return app;
        }

        [Fact]
        public void StartShowsThreeDistinctSortedSampleCardsAndTheMenu()
        {
            App app = Example.Start();

            Phone.Page<MainPage>(app);
            var cards = Phone.Cards(app, "ListGrid").OrderBy(c => c.Key).ToList();
            Assert.Equal(new[] { (0, 0), (0, 1), (0, 2) }, cards.Select(c => c.Key));
            // A strictly negative compare for each neighbouring pair proves the three cards are
            // both distinct and in ascending order.
            for (int i = 1; i < cards.Count; i++)
                Assert.True(Card.CompareCards(new Card(cards[i - 1].Value), new Card(cards[i].Value)) < 0);
            foreach (string entry in new[] { "new game", "how to play", "stats", "about" })
                Assert.NotNull(Example.Find(app, entry));
        }

        [Fact]
        public void FirstNewGameOffersHowToPlayAndCancelGoesOnToAGame()
        {
            // For someone who has not played before, "new game" first asks whether to learn.
            // Answering "ok" opens HowTo and records that the player has played before.
            Phone.Reset(playedBefore: false);
            App app = Example.Start();
            Assert.Contains("[MessageBox] Learn to play", Phone.Output(() => Example.Tap(app, "new game"), "ok\n"));
            Phone.Page<HowTo>(app);
            Phone.Flush();
            Assert.True(GameSaver.PlayedBefore());

            // Answering "cancel" goes straight to a game and leaves the played-before flag false.
            Phone.Reset(playedBefore: false);
            app = Example.Start();
            Phone.Output(() => Example.Tap(app, "new game"), "cancel\n");
            Phone.Page<Game>(app);
            Phone.Flush();
            Assert.False(GameSaver.PlayedBefore());
        }

        [Fact]
        public void ResumePageResumesTheSavedGameOrDealsANewOne()
        {
            App app = Resume(BoardA, DeckA, hints: 2, time: 40);
            Assert.Equal(Laid(BoardA), Phone.Cards(app, "ListGrid"));
            Assert.Equal("Hints: 2", Phone.Text(app, "Hints"));
            Assert.Equal("Cards Left: 69", Phone.Text(app, "CardsLeft"));
            // The clock continues from the saved 40 seconds rather than from zero. The range up to
            // 45 allows for the time the test itself takes.
            Assert.True(Phone.WaitFor(app, () => Phone.Clock(app) >= 40));
            Assert.InRange(Phone.Clock(app), 40, 45);
            Example.Run(app, app.RootFrame.GoBack);
            Phone.Page<MainPage>(app);

            // With a game saved, the Resume page's "New Game" button deals fresh: a different
            // board, hints back at zero and a new stored deck.
            Example.Tap(app, "new game");
            Example.Tap(app, "New Game");
            Phone.Page<Game>(app);
            Assert.NotEqual(Laid(BoardA), Phone.Cards(app, "ListGrid"));
            Assert.Equal("Hints: 0", Phone.Text(app, "Hints"));
            Phone.Flush();
            Assert.NotEqual(DeckA, Phone.Setting(SetConstants.DeckKey));
        }

        [Fact]
        public void AGameLeftResumesWhenTheAppStartsAgain()
        {
            App app = Example.Start();
            Example.Tap(app, "new game");
            var dealt = Phone.Cards(app, "ListGrid");
            // Going back from a dealt, unseeded game saves it. The next Start, reading the same
            // store, resumes those exact cards.
            Example.Run(app, app.RootFrame.GoBack);
            Phone.Flush();

            app = Example.Start();
            Example.Tap(app, "new game");
            Example.Tap(app, "Resume Game");
            Assert.Equal(dealt, Phone.Cards(app, "ListGrid"));
        }

        [Fact]
        public void TappingSelectsAndUnselectsReplacesASetAndShowsAnInvalidOne()
        {
            App app = Resume(BoardA, DeckA);
            Color white = Card.CARD_COLOR;
            // A first tap marks the card with the accent stroke, and a second tap returns it to
            // the card colour.
            TapCards(app, (0, 0));
            Assert.Equal(Phone.Accent, Phone.Stroke(app, 0, 0));
            TapCards(app, (0, 0));
            Assert.Equal(white, Phone.Stroke(app, 0, 0));
            // This only checks that the clock is running, allowing up to 5 seconds.
            Assert.True(Phone.WaitFor(app, () => Phone.Clock(app) >= 1, 5000));

            TapCards(app, (0, 1), (0, 2), (3, 2));
            var board = Phone.Cards(app, "ListGrid");
            // The replacements are the first three cards of DeckA's prefix: 1120, 1011 and 0122,
            // which sort to the expected order. Taking them lowers Cards Left from 69 to 66.
            Assert.Equal(new[] { "0122", "1011", "1120" }, new[] { board[(0, 1)], board[(0, 2)], board[(3, 2)] }.OrderBy(c => c));
            Assert.Equal("Cards Left: 66", Phone.Text(app, "CardsLeft"));
            Phone.Flush();
            // SetCountKey holds counts separated by commas, and they must add up to the one set
            // found.
            Assert.Equal(1, Phone.Setting(SetConstants.SetCountKey).Split(',').Sum(int.Parse));

            var wrong = new[] { (0, 0), (0, 1), (1, 0) };
            // The three cards are first checked not to form a set, so the taps are a true invalid
            // try.
            Assert.False(Card.IsSet(new Card(board[wrong[0]]), new Card(board[wrong[1]]), new Card(board[wrong[2]])));
            TapCards(app, wrong);
            // The overlay is the grid under LayoutRoot that holds the "Invalid set!" text. Its
            // inner grid shows the three tapped cards.
            var overlay = Phone.Named<Grid>(app, "LayoutRoot").Children.OfType<Grid>()
                .Single(g => g.Children.OfType<TextBlock>().Any(t => t.Text == "Invalid set!"));
            Assert.Equal(wrong.Select(w => board[w]).OrderBy(c => c),
                Phone.Cards(overlay.Children.OfType<Grid>().Single()).Values.OrderBy(c => c));
            // While the overlay is shown, hints are disabled, the selections are cleared and the
            // board is unchanged. The overlay must go away within 6 seconds, and then hints are
            // enabled again.
            Assert.False(Phone.Named<Button>(app, "HintButton").IsEnabled);
            Assert.All(wrong, w => Assert.Equal(white, Phone.Stroke(app, w.Item1, w.Item2)));
            Assert.Equal(board, Phone.Cards(app, "ListGrid"));
            Assert.True(Phone.WaitFor(app, () => Example.Find(app, "Invalid set!") == null, 6000));
            Assert.True(Phone.Named<Button>(app, "HintButton").IsEnabled);
        }

        [Fact]
        public void HintFlashesTwoCardsOfTheSetAndASetFoundWithItCountsAsHinted()
        {
            App app = Resume(BoardA, DeckA);
            var set = new[] { (0, 1), (0, 2), (3, 2) };
            Assert.True(Example.Tap(app, "HintButton"));

            Assert.Equal("Hints: 1", Phone.Text(app, "Hints"));
            // The hint flashes exactly two cards, and both belong to the board's only set.
            Assert.True(Phone.WaitFor(app, () => Laid(BoardA).Keys.Count(k => Phone.Stroke(app, k.Item1, k.Item2) == Phone.Accent) == 2));
            Assert.All(Laid(BoardA).Keys.Where(k => Phone.Stroke(app, k.Item1, k.Item2) == Phone.Accent), k => Assert.Contains(k, set));
            TapCards(app, set);
            Phone.Flush();
            Assert.Equal("1,0,0,0,0", Phone.Setting(SetConstants.SetCountKey));
            Assert.Equal("1", Phone.Setting(SetConstants.HintKey));
        }

        [Fact]
        public void ABoardWithNoSetGetsARowThatFillsTheGapsAfterASet()
        {
            // BoardB has no set, so resuming deals a fifth row: 15 cards, and Cards Left falls
            // from 69 to 66.
            string deck = Phone.Deck(BoardB, "012012210220");
            App app = Resume(BoardB, deck);
            var board = Phone.Cards(app, "ListGrid");
            Assert.Equal(15, board.Count);
            Assert.Equal("Cards Left: 66", Phone.Text(app, "CardsLeft"));

            var set = new[] { (0, 0), (1, 1), (4, 1) };
            TapCards(app, set);
            var after = Phone.Cards(app, "ListGrid");
            // After the set is taken, the 12 remaining cards fill cells (0,0) to (3,2) and no new
            // card is drawn. The grid goes back to four rows, and Cards Left stays at 66.
            Assert.Equal(Enumerable.Range(0, 12).Select(i => (i / 3, i % 3)), after.Keys.OrderBy(k => k));
            Assert.Equal(board.Where(c => !set.Contains(c.Key)).Select(c => c.Value).OrderBy(c => c), after.Values.OrderBy(c => c));
            Assert.Equal(4, Phone.Named<Grid>(app, "ListGrid").RowDefinitions.Count);
            Assert.Equal("Cards Left: 66", Phone.Text(app, "CardsLeft"));
        }

        [Fact]
        public void TheLastSetEndsTheGameShowsItsStatsAndAddsItToTheHistory()
        {
            SetHistory.GetTime();
            int games = int.Parse(SetHistory.GetGames());
            App app = FinishGame();

            Assert.Matches("^[0-9]+$", Phone.Text(app, "Time"));
            var set = new[] { "0022", "0110", "0201" };
            // In this set the first attribute is shared and the other three all differ. The row of
            // the end page's table comes from GetDifferences, and its second column counts this
            // one set.
            int differing = Card.GetDifferences(new Card(set[0]), new Card(set[1]), new Card(set[2]));
            Assert.Equal("1", Phone.Cell(app, "ListGrid", differing, 1));
            // With only one set found, it is both the best and the worst set.
            Assert.Equal(set, Phone.Cards(app, "BestSet").OrderBy(c => c.Key).Select(c => c.Value));
            Assert.Equal(set, Phone.Cards(app, "WorstSet").OrderBy(c => c.Key).Select(c => c.Value));
            Assert.Equal(games + 1, int.Parse(SetHistory.GetGames()));

            Example.Tap(app, "play again");
            Phone.Page<MainPage>(app);
            Phone.Flush();
            // After a finished game, "new game" goes straight to a game rather than to Resume.
            Example.Tap(app, "new game");
            Phone.Page<Game>(app);
        }

        [Fact]
        public void StatsPageShowsTheHistoryAndOneAd()
        {
            App app = Example.Start();
            Example.Tap(app, "stats");
            // The text reads "you have completed N games with", so word 3 is N.
            int games = int.Parse(Phone.Text(app, "NumGames").Split(' ')[3]);
            // Row 5, column 1 of the stats table is the hinted count. FinishGame uses no hint, so
            // this value must not change.
            int hinted = int.Parse(Phone.Cell(app, "ListGrid", 5, 1));

            app = FinishGame();
            int time = int.Parse(Phone.Text(app, "Time"));
            Example.Tap(app, "play again");
            Example.Tap(app, "stats");
            Phone.Page<History>(app);
            Assert.Equal($"you have completed {games + 1} games with", Phone.Text(app, "NumGames"));
            Assert.True(int.Parse(Phone.Text(app, "BestTime")) <= time);
            Assert.Matches("^[0-9]+$", Phone.Text(app, "Time"));
            Assert.Equal(hinted, int.Parse(Phone.Cell(app, "ListGrid", 5, 1)));
            // The stats page must hold exactly one AdControl.
            Assert.Single(Phone.Named<Grid>(app, "LayoutRoot").Children.OfType<AdControl>());

            // The table read first, before anything else has loaded the history, as on a new start.
            Phone.Flush();
            // Setting SetHistory's private statics back to unloaded and null makes GetTimes load
            // the table from the stored settings again.
            foreach (string field in new[] { "Loaded", "TypeCounts", "TypeTimes" })
                typeof(SetHistory).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, field == "Loaded" ? (object)false : null);
            SetHistory.GetTimes(out string[] counts, out string[] times);
            Assert.Equal(hinted, int.Parse(counts[0]));
        }

        [Fact]
        public void HowToPlayAnswersEachTryAndRefreshDealsNewGroups()
        {
            App app = Example.Start();
            Example.Tap(app, "how to play");
            var tries = Phone.Named<Grid>(app, "SetTryGrid");
            // The four card groups sit in rows 1, 3, 5 and 7 of SetTryGrid. Each group's answer
            // button and reply go in the row below it.
            Func<int, string[]> group = row => Phone.Cards(tries.Children.OfType<Grid>().Single(g => Grid.GetRow(g) == row)).Values.ToArray();
            var first = new[] { 1, 3, 5, 7 }.Select(group).ToList();
            // Each deal has exactly two groups that are not sets.
            Assert.Equal(2, first.Count(g => !Card.IsSet(new Card(g[0]), new Card(g[1]), new Card(g[2]))));

            for (int i = 0; i < 4; i++)
            {
                bool valid = Card.IsSet(new Card(first[i][0]), new Card(first[i][1]), new Card(first[i][2]));
                // The test answers yes for even tries and no for odd ones, so both kinds of reply
                // are checked.
                bool yes = i % 2 == 0;
                Example.Tap(app, (yes ? "button_yes_" : "button_no_") + (2 * i + 2));
                string answer = tries.Children.OfType<Grid>().Single(g => Grid.GetRow(g) == 2 * i + 2).Children.OfType<TextBlock>().Single().Text;
                // The reply is "Correct!" when the answer matches whether the group is a set;
                // otherwise it begins with "Not exactly! ".
                if (valid == yes)
                    Assert.Equal("Correct!", answer);
                else
                    Assert.StartsWith("Not exactly! ", answer);
            }

            Example.Tap(app, "Refresh");
            // Refresh resets all four replies to "Valid set?" and deals different groups.
            Assert.Equal(4, tries.Children.OfType<Grid>().Count(g => g.Children.OfType<TextBlock>().Any(t => t.Text == "Valid set?")));
            Assert.NotEqual(first, new[] { 1, 3, 5, 7 }.Select(group).ToList());
        }

        [Fact]
        public void ContactOpensTheMailToTheFeedbackAddress()
        {
            App app = Example.Start();
            Example.Tap(app, "about");
            // The mail is read from the captured output.
            string mail = Phone.Output(() => Example.Tap(app, "Contact"));
            Assert.Contains("To: feedback@contact.example", mail);
            Assert.Contains("Subject: Bug report / Feedback", mail);
        }

        [Fact]
        public void LockingTheScreenLeavesTheGameAndKeepsItSaved()
        {
            App app = Example.Start();
            // Obscuring the screen on the main page leaves the main page in place.
            Example.Run(app, app.RootFrame.RaiseObscured);
            Phone.Page<MainPage>(app);

            Example.Tap(app, "new game");
            Phone.Page<Game>(app);
            // Obscuring it during a game returns to the main page but keeps the deck stored, so
            // "new game" then offers Resume.
            Example.Run(app, app.RootFrame.RaiseObscured);
            Phone.Page<MainPage>(app);
            Phone.Flush();
            Assert.NotNull(Phone.Setting(SetConstants.DeckKey));
            Example.Tap(app, "new game");
            Phone.Page<Resume>(app);
        }

        [Fact]
        public void AnUnhandledExceptionOpensTheBugReportMail()
        {
            App app = Example.Start();
            // Run returns false when the action throws, and the exception's message is written
            // into the bug-report mail.
            string mail = Phone.Output(() => Assert.False(Example.Run(app, () => throw new InvalidOperationException("broken"))));
            Assert.Contains("To: feedback@mail.example", mail);
            Assert.Contains("Subject: Bug report / Feedback", mail);
            Assert.Contains("broken", mail);
        }
    }
}
