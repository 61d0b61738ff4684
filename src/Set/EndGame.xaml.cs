/*
 * Shows the end-of-game summary from values passed in the navigation query string: the total time,
 * stats built by UiStuff.AddStats, and the best and worst sets drawn as small cards. The restart
 * button navigates back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Set.Data;

namespace Set
{
    public partial class EndGame : PhoneApplicationPage
    {
        public EndGame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null for a missing parameter.
        /// </summary>
        private string GetParam(IDictionary<string, string> d, string name)
        {
            string result;
            if (!d.TryGetValue(name, out result))
                return null;
            return result;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // On a fresh arrival the page that navigated here is dropped from the back stack, so
            // the restart button's GoBack lands on the page before it.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                this.NavigationService.RemoveBackEntry();
            }
            // All five parameters must be present, since each is split or shown without a null
            // check. Best and worst hold comma-separated four-digit card strings, and worst needs
            // at least as many entries as best.
            IDictionary<string, string> param = this.NavigationContext.QueryString;
            string times = GetParam(param, SetConstants.TimesParam);
            string time = GetParam(param, SetConstants.TimeParam);
            string counts = GetParam(param, SetConstants.CountsParam);
            string best = GetParam(param, SetConstants.BestParam);
            string worst = GetParam(param, SetConstants.WorstParam);
            Time.Text = time;
            UiStuff.AddStats(ListGrid, counts.Split(','), times.Split(','));
            string[] bb = best.Split(','), ww = worst.Split(',');
            // Clearing first keeps cards from piling up when the page is shown again.
            WorstSet.ColumnDefinitions.Clear();
            BestSet.ColumnDefinitions.Clear();
            WorstSet.Children.Clear();
            BestSet.Children.Clear();
            for (int i = 0; i < bb.Length; i++)
            {
                Card bc = new Card(bb[i]), wc = new Card(ww[i]);
                WorstSet.ColumnDefinitions.Add(new ColumnDefinition());
                BestSet.ColumnDefinitions.Add(new ColumnDefinition());
                // Each card gets its own column at 60 by 45, with no tap handler and remember off,
                // so these Card objects keep no references to their drawings.
                bc.AddToGrid(BestSet, 60, 45, 0, i, null, false);
                wc.AddToGrid(WorstSet, 60, 45, 0, i, null, false);
            }
        }

        private void RestartButton_Tap(object sender, GestureEventArgs e)
        {
            this.NavigationService.GoBack();
        }
    }
}
