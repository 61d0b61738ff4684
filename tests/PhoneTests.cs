using System.Linq;
using Set;
using Set.Data;
using Xunit;
using Example = global::Phone.Program;

namespace Tests
{
    [Collection("Phone")]
    public class PhoneTests
    {
        public PhoneTests()
        {
            Phone.Reset();
        }

        [Fact]
        public void StartShowsThreeDistinctSortedSampleCardsAndTheMenu()
        {
            App app = Example.Start();

            Phone.Page<MainPage>(app);
            var cards = Phone.Cards(app, "ListGrid").OrderBy(c => c.Key).ToList();
            Assert.Equal(new[] { (0, 0), (0, 1), (0, 2) }, cards.Select(c => c.Key));
            for (int i = 1; i < cards.Count; i++)
                Assert.True(Card.CompareCards(new Card(cards[i - 1].Value), new Card(cards[i].Value)) < 0);
            foreach (string entry in new[] { "new game", "how to play", "stats", "about" })
                Assert.NotNull(Example.Find(app, entry));
        }
    }
}
