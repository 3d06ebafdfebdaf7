/*
 * Starts the whole program through its private static entry point and checks the windows it shows,
 * checks the log window's file output, including lines written from several threads, and checks
 * the frame CRC helpers. Start sets up a form watcher before it calls Main, because Main runs the
 * message loop and returns only once the main window closes. The watcher runs the checks from
 * inside that loop, closes the window and keeps any failure for Start to rethrow.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Lorrevio.Resources;
using Xunit;

namespace Lorrevio.Tests
{
    public class AppTests
    {
        /// <summary>Runs Program.Main and looks at its windows once the main window is up.</summary>
        static void Start(string[] args, Action<FormMain> look)
        {
            // Holds an exception raised inside the timer callback, because if it were thrown there
            // it would go into the message loop instead of failing the test.
            Exception failure = null;
            Ui.WhenOpen<FormMain>(main =>
            {
                try
                {
                    look(main);
                }
                catch (Exception e)
                {
                    failure = e;
                }
                // Closing the main window ends Main's message loop so that Invoke returns, and
                // this happens even when a check failed.
                main.Close();
            });
            typeof(FormMain).Assembly.GetType("Lorrevio.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            if (failure != null)
                throw failure;
        }

        [Fact]
        public void StartShowsTheMainWindowAndTheLogOnlyWithDebug()
        {
            // With no settings file there are no saved ports to restore at start.
            if (File.Exists(Ui.SettingsFile))
                File.Delete(Ui.SettingsFile);

            Start(new[] { "-debug" }, main =>
            {
                Assert.True(Debug.DebugWindow.Visible);
                Assert.Contains(main.treeView, main.Controls.Cast<Control>());
                Assert.Contains(main.panel, main.Controls.Cast<Control>());
                Assert.Contains(main.Controls.Cast<Control>(), c => c is Button && c.Text == Strings.CreateComPort);
            });
            // Without -debug the log window is expected to be disposed, not merely hidden.
            Start(new string[0], main => Assert.True(Debug.DebugWindow.IsDisposed));
        }

        [Fact]
        public void DebugLogGoesToTheChosenFileWithTheLinesBefore()
        {
            string file = Path.Combine(Ui.Dir, "debug.txt");
            Debug debug = new Debug();
            Debug.SetInstance(debug);
            debug.Show();
            Ui.Pump(() => debug.IsHandleCreated);

            debug.AddText("before", Color.Red);
            // Set up before the browse click, which blocks in the modal save dialog. The dialog's
            // form keeps the FileDialog in a private owner field, and the test drives that
            // dialog's name box and open/save button directly.
            Ui.WhenOpen<Form>(dialog =>
            {
                FileDialog owner = (FileDialog)Ui.Get(dialog, "owner");
                ((ComboBox)Ui.Get(owner, "fileNameComboBox")).Text = file;
                ((Button)Ui.Get(owner, "openSaveButton")).PerformClick();
            }, f => f.GetType().Name == "DialogForm");
            Ui.Call(debug, "btnBrowse_Click", null, EventArgs.Empty);
            debug.AddText("after", Color.Blue);

            string[] lines = File.ReadAllLines(file);
            // Each line carries a prefix up to a tab. The line logged before the file was chosen
            // is expected to come first.
            Assert.EndsWith("\tbefore", lines[0]);
            Assert.EndsWith("\tafter", lines[1]);

            RichTextBox text = (RichTextBox)Ui.Get(debug, "debugText");
            text.Select(text.Text.IndexOf("before"), 6);
            Assert.Equal(Color.Red.ToArgb(), text.SelectionColor.ToArgb());
            debug.Close();

            // With the window closed, lines logged by four threads at once all reach the file.
            Task[] writers = Enumerable.Range(0, 4).Select(t => Task.Run(() =>
            {
                for (int i = 0; i < 100; i++)
                    debug.AddText("thread", Color.Green);
            })).ToArray();
            // Pumping instead of blocking lets any work the writers hand to the UI thread run.
            // Four writers times 100 lines gives the 400 expected below.
            Assert.True(Ui.Pump(() => writers.All(w => w.IsCompleted), 20000));
            Assert.All(writers, w => Assert.Null(w.Exception));
            Assert.Equal(400, File.ReadAllLines(file).Count(l => l.EndsWith("\tthread")));
        }

        [Fact]
        public void FrameCrcIsModbusLowByteFirst()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            // The nine ASCII digits are the usual CRC check input. A negative length is expected
            // to give 0xFFFF, with no byte folded in.
            Assert.Equal(0x4B37, Utils.CalculaCRC(ref check, check.Length));
            Assert.Equal(0xFFFF, Utils.CalculaCRC(ref check, -2));

            byte[] frame = { 4, 2, 0, 0, 0 };
            Utils.Calcula_Add(ref frame);
            ushort crc = Utils.CalculaCRC(ref frame, 3);
            // For the frame {4,2,0,0,0}, Calcula_Add is expected to write the CRC of the first
            // three bytes into the last two bytes, low byte first.
            Assert.Equal(new byte[] { (byte)crc, (byte)(crc >> 8) }, frame.Skip(3));
        }
    }
}
