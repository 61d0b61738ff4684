/*
 * Main menu page. Each arrival shows three distinct random cards in ListGrid, in Card.CompareCards
 * order. The other handlers navigate to pages named by SetConstants. NewGame first offers the
 * tutorial when GameSaver reports no completed game; accepting marks the player as played and
 * opens the how-to page. Otherwise a saved deck string leads to the resume page, and its absence
 * leads to a new game.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using Set.Data;
using Microsoft.Phone.Shell;


namespace Set
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            Card c1 = null;
            Card c2 = null;
            Card c3 = null;

            c1 = Card.GetRandomCard(random);
            // Starting from null forces at least one draw, and the loop redraws until the card
            // differs from c1 by Equals; c3 likewise avoids both.
            while (c2 == null || c2.Equals(c1))
                c2 = Card.GetRandomCard(random);
            while (c3 == null || c3.Equals(c1) || c3.Equals(c2))
                c3 = Card.GetRandomCard(random);

            var cards = new List<Card>(new[] { c1, c2, c3 });
            // Sorting makes the display order follow CompareCards rather than the order the cards
            // were drawn.
            cards.Sort(Card.CompareCards);

            // Each card is drawn 110 wide and 85 high.
            UiStuff.AddSet(ListGrid, cards, 110, 85);
        }

        /// <summary>
        /// Static, so one generator is shared across page visits; the seed is the current file time
        /// cast to int, keeping its low 32 bits.
        /// </summary>
        static Random random = new Random((int)DateTime.Now.ToFileTime());

        private void NewGame(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!GameSaver.PlayedBefore())
            {
                var res = MessageBox.Show("It looks like you haven't completed a game of set yet. Would you like to learn how to play?",
                                          "Learn to play", MessageBoxButton.OKCancel);
                // Cancel falls through to the normal start without marking the player as played,
                // so the prompt appears again next time.
                if (res.Equals(MessageBoxResult.OK))
                {
                    GameSaver.MarkPlayed();
                    HowToPlay(sender, e);
                    return;
                }
            }

            // A stored deck string means an unfinished game exists, so the player resumes instead
            // of starting over.
            if (GameSaver.GetDeckString() != null)
                NavigationService.Navigate(new Uri(SetConstants.ResumePage, UriKind.Relative));
            else
                NavigationService.Navigate(new Uri(SetConstants.GamePageNew, UriKind.Relative));
        }

        private void HowToPlay(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri(SetConstants.HowToPage, UriKind.Relative));
        }

        private void ViewStats(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri(SetConstants.StatsPage, UriKind.Relative));
        }

        private void About(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri(SetConstants.AboutPage, UriKind.Relative));
        }
    }
}
