/*
 * Statistics page. On each arrival it adds an ad in row 2 of LayoutRoot, fills the average time,
 * best time and game count from SetHistory, and rebuilds the per-type table through
 * UiStuff.AddStats. On leaving it removes the ad, so repeated visits do not stack ads.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Set.Data;
using Microsoft.Advertising.Mobile.UI;

namespace Set
{
    public partial class History : PhoneApplicationPage
    {
        /// <summary>
        /// {0} is filled with the game count string from SetHistory, which can be any long value,
        /// including 0.
        /// </summary>
        private const string numGamesFmt = "you have completed {0} games with";

        public History()
        {
            InitializeComponent();
        }

        private void AddAd()
        {
            AdControl adCtl = UiStuff.GetAd();
            Grid.SetRow(adCtl, 2);

            LayoutRoot.Children.Add(adCtl);
        }

        private void KillAd()
        {            
            AdControl adCtl = null;
            // Matches by exact type and stops at the first hit, which is enough because AddAd
            // inserts one control per visit.
            foreach (var child in LayoutRoot.Children)
                if (child.GetType() == typeof(AdControl))
                {
                    adCtl = child as AdControl;
                    break;
                }

            if (adCtl != null)
                LayoutRoot.Children.Remove(adCtl);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);            
            
            AddAd();

            Time  .Text = SetHistory.GetTime();
            BestTime.Text = SetHistory.GetBestTime();
            NumGames.Text = string.Format(numGamesFmt, SetHistory.GetGames());

            string[] counts, times;
            SetHistory.GetTimes(out counts, out times);
            // AddStats clears the grid before filling it, so returning to the page rebuilds the
            // table instead of duplicating rows.
            UiStuff.AddStats(ListGrid, counts, times);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            KillAd();
        }
    }
}
