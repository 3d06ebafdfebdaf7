/*
 * Collects timestamped log lines from any thread into a file and a coloured debug window. The
 * shared instance is published through SetInstance and reached as Debug.DebugWindow. AddText
 * writes each line to the chosen file, or buffers it in memory until btnBrowse_Click picks a file
 * and flushes the buffer. If the window has a handle, the line is also appended in its colour and
 * in bold. DisableDebug turns all of this off and closes the window.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace Lorrevio
{
    public partial class Debug : Form
    {
        /// <summary>
        /// Calls through this field before SetInstance throw NullReferenceException.
        /// </summary>
        public static Debug DebugWindow;
        string file;
        string bufferLog = "";
        // Guards file and bufferLog: AddText is called from worker threads and the UI thread.
        readonly object logLock = new object();

        /// <summary>
        /// Once DisableDebug clears it, AddText returns at once, including for calls that arrive
        /// after the form is disposed.
        /// </summary>
        bool isEnabled = true;

        public Debug()
        {
            InitializeComponent();
        }

        public static void SetInstance(Debug debug)
        {
            DebugWindow = debug;
        }

        public void DisableDebug()
        {
            this.isEnabled = false;

            this.Close();
            this.Dispose();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "txt files (*.txt)|*.txt";
            dlg.FileName = "debugVCP.txt";
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            dlg.OverwritePrompt = false;

            DialogResult dlgResult = dlg.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                this.textFile.Text = dlg.FileName;

                // Entries logged before a file was chosen are appended to it once; OverwritePrompt
                // is off because the file is appended to, not replaced.
                lock (logLock)
                {
                    file = dlg.FileName;
                    if (!bufferLog.Equals(""))
                    {
                        using (StreamWriter sw = File.AppendText(file))
                        {
                            sw.Write(bufferLog);
                        }
                        bufferLog = "";
                    }
                }
            }
        }

        // Adiciona o texto passado na cor definida na Debug window
        public void AddText(string text, Color color)
        {
            if (!isEnabled)
                return;

            // Each entry is day/month/two-digit year, 24-hour time, a tab, the text and CRLF.
            text = DateTime.Now.ToString("dd/MM/yy HH:mm:ss\t") + text + "\r\n";

            lock (logLock)
            {
                if (this.file != null)
                {
                    using (StreamWriter sw = File.AppendText(this.file))
                    {
                        sw.Write(text);
                    }
                }
                else
                {
                    this.bufferLog += text;
                }
            }

            // Without a handle the entry goes only to the file or the buffer, because Invoke would
            // throw.
            if(!this.IsHandleCreated)
                return;

            Invoke((MethodInvoker)(() => {
                lock (this.debugText)
                {
                    int start = debugText.Text.Length;

                    this.debugText.AppendText(text);

                    // Selecting from the old length over the new text colours and bolds only this
                    // entry.
                    debugText.Select(start, text.Length);

                    debugText.SelectionColor = color;
                    debugText.SelectionFont = new System.Drawing.Font(debugText.Font, System.Drawing.FontStyle.Bold);
                    debugText.ScrollToCaret();
                }
            }));
        }
    }
}
