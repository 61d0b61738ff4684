/*
 * Lets the player start over or resume a saved game; both actions open the game page with the
 * remove-back parameter, so Back from the game skips this page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Set
{
    public partial class Resume : PhoneApplicationPage
    {
        public Resume()
        {
            InitializeComponent();
        }

        private void NewGame(object sender, GestureEventArgs e)
        {
            // The old save is discarded before the new game starts.
            Set.Data.GameSaver.ClearSavedGame();
            
            string uri = Set.Data.SetConstants.GamePageNew + "&" + Set.Data.SetConstants.RemoveBackTrue;
            this.NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }

        private void ResumeGame(object sender, GestureEventArgs e)
        {
            string uri = Set.Data.SetConstants.GamePage + Set.Data.SetConstants.RemoveBackTrue;
            this.NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }
    }
}
