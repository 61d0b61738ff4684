/*
 * Code-behind for the about page; its Contact handler opens the phone's email composer with the
 * feedback address and subject already filled in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Tasks;

namespace Set {
    public partial class About : PhoneApplicationPage {
        public About() {
            InitializeComponent();
        }

        private void Contact(object sender, RoutedEventArgs e) {
            EmailComposeTask ect = new EmailComposeTask();
            ect.To = "feedback@contact.example";
            ect.Subject = "Bug report / Feedback";
            // Show hands over to the system composer, where the user still chooses whether to
            // send.
            ect.Show();
        }
    }
}
