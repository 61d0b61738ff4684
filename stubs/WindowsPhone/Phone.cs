// Stand-in for Microsoft.Phone (pages, the frame and its navigation, the application service,
// the mail composer) and the advertising SDK's AdControl.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(NavigationMode mode) { NavigationMode = mode; }
        public NavigationMode NavigationMode { get; }
    }

    public class NavigationFailedEventArgs : EventArgs { }

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    /// <summary>The frame's navigation, as its pages see it.</summary>
    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }

        public bool CanGoBack => frame.CanGoBack;
        public bool Navigate(Uri source) => frame.Navigate(source);
        public void GoBack() => frame.GoBack();
        public void RemoveBackEntry() => frame.RemoveBackEntry();
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }
    public enum PageOrientation { None, Portrait, Landscape }

    public class PhoneApplicationPage : Page
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        internal void NavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);
        internal void NavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
    }

    public class ObscuredEventArgs : EventArgs { }

    /// <summary>
    /// Holds the current page and the pages behind it. A navigation asked for while another runs
    /// (from a page's OnNavigatedTo, say) waits until that one is done, as on the phone.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        private readonly Queue<Action> pending = new Queue<Action>();
        private readonly NavigationService service;
        private bool navigating;

        public PhoneApplicationFrame() { service = new NavigationService(this); }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;
        public event EventHandler<ObscuredEventArgs> Obscured;

        public bool CanGoBack => backStack.Count > 0;

        /// <summary>The screen locks.</summary>
        public void RaiseObscured() => Obscured?.Invoke(this, new ObscuredEventArgs());

        public bool Navigate(Uri source)
        {
            // Unless another navigation is already running, this stub creates and shows the page
            // before Navigate returns, unlike the phone, where navigation is asynchronous and
            // finishes later.
            Run(() =>
            {
                string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
                Type type;
                try
                {
                    type = XamlReader.ClassOf(Application.Current.GetType().Assembly, parts[0]);
                }
                catch (Exception)
                {
                    NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                    // The exception also leaves Navigate in this stub, unlike the phone, where a
                    // failed navigation is reported through NavigationFailed after Navigate has
                    // returned.
                    throw;
                }
                var page = (PhoneApplicationPage)Activator.CreateInstance(type);
                page.NavigationService = service;
                page.NavigationContext = new NavigationContext();
                if (parts.Length > 1)
                    foreach (string pair in parts[1].Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] kv = pair.Split(new[] { '=' }, 2);
                        page.NavigationContext.QueryString[Uri.UnescapeDataString(kv[0])] =
                            kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
                    }
                if (Content is PhoneApplicationPage old)
                    backStack.Push(old);
                Show(page, NavigationMode.New);
            });
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("Nothing to go back to.");
            Run(() => Show(backStack.Pop(), NavigationMode.Back));
        }

        public void RemoveBackEntry()
        {
            if (CanGoBack)
                backStack.Pop();
        }

        private void Show(PhoneApplicationPage page, NavigationMode mode)
        {
            var args = new NavigationEventArgs(mode);
            (Content as PhoneApplicationPage)?.NavigatedFrom(args);
            Content = page;
            page.NavigatedTo(args);
            Navigated?.Invoke(this, args);
        }

        private void Run(Action navigation)
        {
            pending.Enqueue(navigation);
            if (navigating)
                return;
            navigating = true;
            try
            {
                while (pending.Count > 0)
                    pending.Dequeue()();
            }
            finally
            {
                navigating = false;
                pending.Clear();
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        /// <summary>
        /// Nothing in this stub raises these four events, unlike the phone, where the system raises
        /// them as the application starts, closes, or is deactivated and reactivated.
        /// </summary>
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
    }

    public static class SystemTray
    {
        /// <summary>The stand-in has no system tray to show or hide.</summary>
        public static void SetIsVisible(FrameworkElement element, bool isVisible) { }
    }
}

namespace Microsoft.Phone.Tasks
{
    /// <summary>Shows the mail as the phone's composer would: printed, for the user to send.</summary>
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("[Email] To: {0}\nSubject: {1}\n{2}", To, Subject, Body);
        }
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    /// <summary>The ad service is not rebuilt: the control shows nothing.</summary>
    public class AdControl : FrameworkElement
    {
        public AdControl(string applicationId, string adUnitId, bool isAutoRefreshEnabled) { }
    }
}
