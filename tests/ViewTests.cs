/*
 * Checks the view controls on their own, with no controller, server or Reset: the main form's menu
 * commands keep their order when enabled and disabled in any sequence. It also checks that an
 * application list emptied while scrolled shows the rows added next, and that the scrolling EULA
 * label copes with an overlong word and stops scrolling at its last line. Each test builds its
 * control directly and, where it shows a form, disposes it at the end.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Installer.Tests
{
    /// <summary>What every job shows: the form's two commands, the list of items, the scrolling EULA.</summary>
    public class ViewTests
    {
        [Fact]
        public void A_command_disabled_again_leaves_the_other_commands_in_their_places()
        {
            // The command texts are set first because Harness.Commands reads them.
            MainForm form = new MainForm();
            form.CloseApplicationText = "Close";
            form.ContinueText = "Continue";
            form.RetryText = "Retry";

            form.EnableCloseApplication();
            form.EnableContinue();
            // Disabling a command twice and enabling it again must not move it: Close stays before
            // Continue, and Retry before Close.
            form.DisableContinue();
            form.DisableContinue();
            form.EnableContinue();
            Assert.Equal("Close|Continue", Harness.Commands(form));

            form.DisableCloseApplication();
            form.DisableContinue();
            form.DisableContinue();
            form.EnableRetry();
            form.EnableCloseApplication();
            Assert.Equal("Retry|Close", Harness.Commands(form));
            form.Dispose();
        }

        [Fact]
        public void A_list_cleared_while_scrolled_down_shows_the_items_added_next()
        {
            Form host = new Form();
            ApplicationList list = new ApplicationList();
            // The list is 200 by 84 pixels, so four items and the status update of the last one
            // fill it before it is cleared.
            list.Size = new Size(200, 84);
            host.Controls.Add(list);
            host.Show();
            for (int id = 1; id <= 4; id++)
            {
                list.AddItem(id, "Dependency " + id);
            }
            list.UpdateItemStatus(4, "Installed");

            list.ClearList();
            list.AddItem(5, "Configuration");

            int visibleRows = 0;
            foreach (Control row in list.Controls)
            {
                if (row is ApplicationListItem && row.Visible)
                {
                    visibleRows++;
                }
            }
            // Exactly one row may show after clearing and adding one item.
            Assert.Equal(1, visibleRows);
            host.Dispose();
        }

        [Fact]
        public void The_EULA_takes_a_word_wider_than_its_label()
        {
            ScrollingLabel eula = new ScrollingLabel();
            eula.Size = new Size(100, 40);
            // DisplayText is set on a background thread so that, if counting the lines never ends,
            // the Join below fails after 10 s and the thread does not keep the test process alive.
            Thread layout = new Thread(delegate() { eula.DisplayText = "See " + new string('W', 200) + " for the terms."; });
            layout.IsBackground = true;
            layout.Start();

            Assert.True(layout.Join(10000), "The EULA's lines were never counted");
        }

        [Fact]
        public void The_EULA_scrolls_to_the_end_of_its_text_and_no_further()
        {
            ScrollingLabel eula = new ScrollingLabel();
            eula.Size = new Size(100, 40);
            eula.DisplayText = "You may install and use one copy of the software on one device. You may not sell, rent or lend it.";
            // The label holding the text is child 0 and the scroll bar child 1; bottom is how far
            // the text reaches below the visible area.
            Label text = (Label)eula.Controls[0];
            VScrollBar scrollBar = (VScrollBar)eula.Controls[1];
            int bottom = text.Height - eula.Height;

            Assert.True(bottom > 0);
            // In WinForms the highest Value a user can reach is Maximum − LargeChange + 1, which
            // must equal bottom exactly.
            Assert.Equal(bottom, scrollBar.Maximum - scrollBar.LargeChange + 1);

            int transfers = 0;
            eula.TransferControlDown += delegate { transfers++; };
            MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
            // Down is pressed up to 100 times until the label hands focus on. The value must never
            // pass bottom and must end on it.
            for (int press = 0; press < 100 && transfers == 0; press++)
            {
                onKeyDown.Invoke(eula, new object[] { new KeyEventArgs(Keys.Down) });
                Assert.True(scrollBar.Value <= bottom);
            }
            Assert.Equal(bottom, scrollBar.Value);
        }
    }
}
