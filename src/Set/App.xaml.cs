/*
 * Sets up the phone application. The constructor registers the unhandled-exception handler, builds
 * the root frame and then listens for the frame being obscured. When that happens, it asks
 * Game.ShouldKillMe for a navigation object and goes back on it, calling Game.KillMeHarder if
 * going back throws. The frame is created once and becomes the root visual only after its first
 * navigation completes. Outside a debugger, unhandled exceptions open a prefilled email with the
 * message and stack trace; under a debugger they break instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Windows.Resources;
using System.Xml.Serialization;
using System.Diagnostics;


namespace Set
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            UnhandledException += Application_UnhandledException;

            InitializeComponent();
            // Must run before the next line, since RootFrame stays null until
            // InitializePhoneApplication assigns it.
            InitializePhoneApplication();
            RootFrame.Obscured += RootFrame_Obscured;

            // Debug-only settings: show the frame rate counter and disable idle detection so the
            // phone does not lock while a debugger is attached.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        void RootFrame_Obscured(object sender, ObscuredEventArgs e)
        {
            // if the back button would be pressed
            var nav = Game.ShouldKillMe();
            // A null result means there is nothing to do, and GoBack is tried only when a back
            // entry exists.
            if (nav != null && nav.CanGoBack)
                try
                {
                    nav.GoBack();
                }
                catch (Exception)
                {
                    // go back not allowed.. just kill this task
                    Game.KillMeHarder();
                }
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {

        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {

        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        private void EmailException(Exception e)
        {
            // The email body is the exception message, a newline, then the stack trace.
            string str = e.Message + "\n" + e.StackTrace;
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = "feedback@mail.example";
            emailComposeTask.Subject = "Bug report / Feedback";
            emailComposeTask.Body = str;
            // Show only opens the composer; the user still decides whether to send.
            emailComposeTask.Show();
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
            else
            {
                // Without a debugger every unhandled exception is offered to the user as an email
                // report.
                EmailException(e.ExceptionObject);
            }
        }

        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // The guard makes repeated calls no-ops, so only one frame is ever created.
            if (phoneApplicationInitialized)
                return;

            RootFrame = new PhoneApplicationFrame();

            // The frame is not shown yet; it becomes the root visual on its first completed
            // navigation.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // The handler removes itself, so the root-visual assignment runs only once.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
