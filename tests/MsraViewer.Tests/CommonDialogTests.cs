/*
 * Checks that the password prompt of both helper classes returns the typed text when Ok is clicked
 * or Enter is pressed, and the class's own cancel text when the other button is clicked. Because
 * Show blocks in a modal loop, a WinForms timer that ticks inside that loop finds the visible
 * dialog by its title. It answers the dialog once, then closes it on a later tick if the answer
 * left it open.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MsraViewer.Properties;
using Xunit;

namespace MsraViewer.Tests
{
    public class CommonDialogTests
    {
        /// <summary>
        /// The prompt is found among the open forms by this title, so Show is called with the same
        /// text.
        /// </summary>
        private const string Title = "Login password";

        // Shows the dialog and, once it is on the screen, lets answer act on its text box and buttons;
        // a dialog that the answer left open is closed at the next tick.
        private static string ShowAndAnswer(object helper, Action<TextBox, Button[]> answer)
        {
            // Makes the answer run once per dialog; every later tick that still finds the dialog
            // closes it instead.
            bool answered = false;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == Title && f.Visible);
                    if (dialog != null && answered)
                    {
                        dialog.Close();
                    }
                    else if (dialog != null)
                    {
                        answered = true;
                        // The dialog is expected to hold its text box and buttons inside its first
                        // control, with exactly one text box there.
                        Control panel = dialog.Controls[0];
                        answer(panel.Controls.OfType<TextBox>().Single(), panel.Controls.OfType<Button>().ToArray());
                    }
                };
                timer.Start();
                // The timer fires only while the message loop runs, here inside the modal Show;
                // leaving the using block disposes it before the next call.
                return ((dynamic)helper).Show("Password", Title);
            }
        }

        /// <summary>
        /// The cancel result differs by class: Common returns a resource string, CommonFunctions a
        /// literal marker.
        /// </summary>
        public static TheoryData<string, string> HelperClassesAndCancelTexts = new TheoryData<string, string>
        {
            { "Common", Resources.cancel1 },
            { "CommonFunctions", "#cancel#" },
        };

        [Theory]
        [MemberData(nameof(HelperClassesAndCancelTexts))]
        public void ShowGivesTheTypedTextOnOkAndOnEnterAndTheCancelTextOnCancel(string helperClass, string cancelText)
        {
            object helper = CommonTests.CreateHelper(helperClass);
            Assert.Equal("s3cret", ShowAndAnswer(helper, (text, buttons) =>
            {
                text.Text = "s3cret";
                buttons.Single(b => b.Text == "Ok").PerformClick();
            }));
            Assert.Equal("typed", ShowAndAnswer(helper, (text, buttons) =>
            {
                text.Text = "typed";
                // OnKeyPress is protected, so reflection raises a KeyPress carrying a carriage
                // return, the character Enter produces.
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(text, new object[] { new KeyPressEventArgs('\r') });
            }));
            Assert.Equal(cancelText, ShowAndAnswer(helper, (text, buttons) =>
            {
                text.Text = "unused";
                // The one button not labelled Ok is taken to be cancel.
                buttons.Single(b => b.Text != "Ok").PerformClick();
            }));
        }
    }
}
