/*
 * Runs WindowsApplication1's entry point on its own thread, checks that its main window is Form1,
 * and checks that closing that window ends Main without an exception.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class WindowsApplication1Tests
    {
        [Fact]
        public void MainOpensForm1AsMainWindowAndEndsWhenItCloses()
        {
            // Main is private and static on Form0, so it is found by reflection.
            var main = System.Reflection.Assembly.Load("WindowsApplication1").GetType("WindowsApplication1.Form0").GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { main.Invoke(null, new object[] { new string[0] }); }
                catch (Exception e) { error = e; }
            });
            // Windows Forms needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Form form = null;
            // The loop polls every 100 ms, up to 30 seconds in total, for the first visible form.
            for (int i = 0; i < 300 && form == null; i++)
            {
                Thread.Sleep(100);
                form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
            }
            Assert.NotNull(form);
            Assert.Equal("WindowsApplication1.Form1", form.GetType().FullName);
            // The form is closed on its own UI thread, and Main must then return within 30
            // seconds.
            form.Invoke(new Action(form.Close));
            Assert.True(thread.Join(30000));
            Assert.Null(error);
        }
    }
}
