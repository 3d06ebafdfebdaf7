/*
 * Manages one virtual serial port and its network link, shown as a panel and as a node in the main
 * window's tree. The constructor builds the settings dialog and a Client. Settings copies the
 * dialog's choices onto the labels, recreates the virtual port through ftvspcControl when its name
 * changes, and saves the port list. Bytes an application writes to the virtual port are read in
 * the receive event and passed to aClient, while the line-setting events update fSettings and send
 * the configuration on. Tree nodes are found by port name, and portOpened, set by the open and
 * close events, blocks port removal.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using System.Drawing;
using Lorrevio.Resources;
using FabulaTech.VSPC;


namespace Lorrevio
{
	public partial class ComboxUI : UserControl
	{
		public Client aClient { get; }

		public FormSettings fSettings;       // Configuring settings
		public FormMain formMain;            // Main window
        /// <summary>
        /// Set by ftvspcPort_OnOpen and cleared by ftvspcPort_OnClose; while it is true,
        /// DeleteComPort refuses to remove the port.
        /// </summary>
        private bool portOpened = false;

		public FTVSPCControl ftvspcControl { get; }
		// VSPC Port Object
		public FTVSPCPort ftvspcPort;
        /// <summary>
        /// Count shared by the parameter events: each baud-rate event adds one, and the parity and
        /// stop-bit events add one instead of sending until it reaches 4. Nothing here resets it.
        /// </summary>
        private int numSetParameters = 0;

		private System.Timers.Timer sendHeartBeat;
		private System.Timers.Timer timeoutHeartBeat;


		public ComboxUI()
		{
            StartTimers();

		}

		private void StartTimers()
		{
			this.sendHeartBeat = new System.Timers.Timer();
			this.sendHeartBeat.Elapsed += new ElapsedEventHandler(SendHeartBeatTimer);
			// With Enabled set and AutoReset left at its default, SendHeartBeatTimer fires every
			// 30 s on a thread-pool thread, because no SynchronizingObject is set.
			this.sendHeartBeat.Interval = 30000;
			this.sendHeartBeat.Enabled = false;

			this.timeoutHeartBeat = new System.Timers.Timer();
			this.timeoutHeartBeat.Elapsed += new ElapsedEventHandler(HeartBeatTimeout);
			// 65 s is a little over two send intervals; unless EnableTimers restarts it first,
			// HeartBeatTimeout disconnects the client.
			this.timeoutHeartBeat.Interval = 65000;
			this.timeoutHeartBeat.Enabled = false;

			Debug.DebugWindow.AddText("String de HeartBeat inicializada", Color.Blue);
		}

		/// <summary>
		/// Enabling both timers and then calling Stop and Start on the timeout restarts its 65 s
		/// countdown, so each call pushes the disconnect back by a full interval.
		/// </summary>
		public void EnableTimers()
		{
			Debug.DebugWindow.AddText("(" + this.aClient.GetNetwork() + ") HeartBeat recebido", Color.Blue);

			this.sendHeartBeat.Enabled = true;
			this.timeoutHeartBeat.Enabled = true;

			this.timeoutHeartBeat.Stop();
			this.timeoutHeartBeat.Start();
		}

		public void DisableTimers()
		{
			this.sendHeartBeat.Enabled = false;
			this.timeoutHeartBeat.Enabled = false;
		}

		private void SendHeartBeatTimer(Object source, ElapsedEventArgs e)
		{
			aClient.SendHeartBeat();
		}

		private void HeartBeatTimeout(Object source, ElapsedEventArgs e)
		{
			Debug.DebugWindow.AddText("(" + this.aClient.GetNetwork() + ") Timeout de Heartbeat", Color.Red);
			// Runs on a thread-pool thread, not the UI thread.
			aClient.Disconnect(true);
		}

		//Constructor
		public ComboxUI(FormMain formMain, ref FTVSPCControl ftvspcControl, bool load, string title)
		{
			// Generates capsule initialization
			InitializeComponent();
			StartTimers();

			fSettings = new FormSettings(this, title);
			this.ftvspcControl = ftvspcControl;
			this.formMain = formMain;

			// Generates object client
			aClient = new Client(this);

			// With load false the settings dialog opens at once; with load true nothing is applied
			// here, and a later Settings or InvokeSettings call does it.
			if (!load)
				this.Settings(load);
		}

		public void InvokeSettings(bool load)
		{
			try
			{
				// Invoke runs Settings on the UI thread and blocks until it ends; any exception,
				// such as Invoke's error when no handle exists yet, is discarded.
				Invoke((MethodInvoker)(() => { this.Settings(load); }));
			}
			catch (Exception)
			{
			}
		}

		// Settings TCP/IP server and serial
		public void Settings(bool load)
		{
			// load true skips the dialog and, further down, the save; a cancelled dialog leaves
			// everything unchanged.
			if (!load)
			{
				// Populates the COM port list
				fSettings.PopulateListaCom();
				// Check if you have confirmed
				if (fSettings.ShowDialog() != DialogResult.OK)
					return;
			}

			// Updates the info window
			this.labelCom.Text = Strings.ComPort + ": " + this.fSettings.listaCom.SelectedItem;
			this.labelBaud.Text = "Baud Rate: " + this.fSettings.listaBaudRate.Text + " bps";
			this.labelDatabit.Text = "Data Bit: " + this.fSettings.listaBits.Text;
			this.labelStopbit.Text = "Stop Bit: " + this.fSettings.listaStopBits.Text;
			this.labelParity.Text = Strings.Parity + ": " + this.fSettings.listaParity.Text;
			this.labelIP.Text = "IP: " + this.fSettings.textBoxIp.Text;
			this.labelPort.Text = Strings.Port + ": " + this.fSettings.textBoxPort.Text;
			this.labelFlow.Text = Strings.FlowControl + ": " + this.fSettings.listaFlowControl.Text;

			if (this.fSettings.modoConn)
			{
				// When fSettings.modoConn is set, status has three states: Connected when the
				// server is up and has a connection, Listening when it is up without one, and
				// Disconnected otherwise.
				this.labelStatus.Text = "Status: " + (this.aClient.GetStatusServer() ? (this.aClient.IsConnected() ? Strings.Connected : Strings.Listening) : Strings.Disconnected);
			}
			else
			{
				this.labelStatus.Text = "Status: " + (this.aClient.IsConnected() ? Strings.Connected : Strings.Disconnected);
			}

			string nickname;
            
			// Example: nickname "Lab" with port COM5 gives "Lab (COM5)", and an empty nickname
			// gives just "COM5". This uses the current port name, before any change below.
			if(this.fSettings.textBoxNickname.Text.Equals(""))
			{
				nickname = this.ftvspcPort.PortName;
			}
			else
			{
				nickname = this.fSettings.textBoxNickname.Text + " (" + this.ftvspcPort.PortName + ")";
			}

			// Nodes are named after their port in CreateComPort, so Find with searchAllChildren
			// true locates this port's node; only the first match is renamed.
			TreeNode[] tree = this.formMain.treeView.Nodes.Find(this.ftvspcPort.PortName, true);
			if (tree.Length != 0)
			{
				tree[0].Text = nickname;
			}

			this.groupBox1.Text = this.fSettings.listaCom.Text;


			// Flow-control index 0 drops CTS at once; index 1 instead makes ftvspcPort_OnRts pass
			// RTS on.
			if(this.fSettings.listaFlowControl.SelectedIndex == 0)
			{
				this.aClient.SendCts(false);
			}

			// If the port changed
			if (!this.fSettings.listaCom.Text.Equals(ftvspcPort.PortName))
			{
				// When the first launch the port is empty to not call this function
				if (!ftvspcPort.PortName.Equals(""))
				{
					// Port close and removal of port for new configuration. A refused removal keeps
					// the port: the dialog and the labels go back to it and nothing is saved.
					if (!DeleteComPort(this.ftvspcPort.PortName))
					{
						// Selecting the old name makes listaCom.Text match PortName again, so the
						// nested Settings(true) repaints the labels without the dialog, this
						// branch or the save.
						this.fSettings.listaCom.SelectedItem = this.ftvspcPort.PortName;
						this.Settings(true);
						return;
					}
				}

				// Creation of a virtual port
				if (!CreateComPort(this.fSettings.listaCom.Text))
					return;
			}

			// If the call is not from the start, the file is stored with settings
			if (!load)
			{
				// Settings here is the store type, not this method; it writes the whole
				// formMain.comBox list, not just this port.
				Settings saveSettings = new Settings();
				saveSettings.Save(formMain.comBox);
			}


			TreeNode[] tree2 = this.formMain.treeView.Nodes.Find(this.ftvspcPort.PortName, true);

			if (tree2.Length != 0)
			{
				// Icon 1 means connected and 2 disconnected, the same as in SetConnStatus;
				// CreateComPort uses 3 for a disabled port.
				tree2[0].ImageIndex = (aClient.IsConnected()) ? 1 : 2;
				tree2[0].SelectedImageIndex = (aClient.IsConnected()) ? 1 : 2;
			}
		}

        public void SetConnStatus(bool status)
        {
        	// Avoid nullReferenceException at Invoke call.
        	long ticks = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
	        // Spins without sleeping for up to 100 ms until the window handle exists, because
	        // Invoke throws without one; if the handle never appears, the update is dropped.
	        while(!this.IsHandleCreated)
            {
				if(DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond - ticks > 100) return;
			}

			try
			{
				// Invoke blocks the caller until the UI thread has updated the label and icon;
				// exceptions, such as from a disposed control, are discarded.
				Invoke((MethodInvoker)(() => {
					if(this.labelStatus != null)
					{

						this.labelStatus.Text = "Status: " + ((status) ? Strings.Connected : Strings.Disconnected);
					}
					TreeNode[] tree = formMain.treeView.Nodes.Find(this.ftvspcPort.PortName, true);
					if (tree.Length != 0)
					{
						tree[0].ImageIndex = (status) ? 1 : 2;
						tree[0].SelectedImageIndex = (status) ? 1 : 2;
					}
				}));
			}
			catch (Exception)
			{
				//task cancelled dispose
			}
		}

		private void configButton_Click(object sender, EventArgs e)
		{
			this.Settings(false);
		}

		private bool CreateComPort(string comPortName)
		{

			bool isDisabled = false;
			// If creation throws, the port may already exist; a non-busy port with the same name
			// is accepted and attached below.
			try
			{
				// Creates the port on the system
				ftvspcControl.CreatePortEx(comPortName, "Lorrevio Virtual Serial Port", ftvspcControl.LicensedCompany);
			}
			catch (Exception excpt)
			{
				// check if the port already exists, else disables the port
				uint i;
				// A break leaves i below the count, while finishing the loop leaves i equal to
				// EnumVirtual(), which the next check treats as no usable port.
				for (i = 0; i < ftvspcControl.EnumVirtual(); i++)
				{
					bool isBusy = false;

					if (ftvspcControl.GetVirtual(i, ref isBusy) == comPortName && isBusy == false)
						break;
				}

				// Problem creating virtual port
				if (i == ftvspcControl.EnumVirtual())
				{
					MessageBox.Show("(CreateComPort) " + excpt.Message, "Lorrevio ETH-SERIAL Error 1", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// On failure this control is taken out of comBox, its client is disconnected
					// and both heartbeat timers are stopped, and false makes Settings skip the
					// save.
					this.formMain.comBox.Remove(this);

					// Disable functions Controls
					this.aClient.Disconnect(false);

					this.sendHeartBeat.Enabled = false;
					this.timeoutHeartBeat.Enabled = false;

					isDisabled = true;
					return false;
				}
			}

			if (!isDisabled)
			{
				// PortName is set before Attach, and a failure here gets the same cleanup as a
				// failed creation.
				try
				{
					// attach to the port
					ftvspcPort.PortName = comPortName;
					ftvspcPort.Attach();
				}
				catch (Exception excpt)
				{
					MessageBox.Show("(CreateComPort 2) " + excpt.Message, "Lorrevio ETH-SERIAL Error 2", MessageBoxButtons.OK, MessageBoxIcon.Hand);

					this.formMain.comBox.Remove(this);

					// Disable functions Controls
					this.aClient.Disconnect(false);

					this.sendHeartBeat.Enabled = false;
					this.timeoutHeartBeat.Enabled = false;

					isDisabled = true;
					return false;
				}
			}

			// Update the value of the comport
			labelCom.Text = Strings.ComPort + ": " + this.ftvspcPort.PortName + (isDisabled ? " [Disabled]" : "");

			// Adds the port in the system tree
			string nickname;
			if (fSettings.textBoxNickname.Text.Equals(""))
			{
				nickname = comPortName;
			}
			else
			{
				nickname = fSettings.textBoxNickname.Text + " (" + comPortName + ")";
			}

			TreeNode tn = new TreeNode(nickname);

			// Name is the key that every Nodes.Find in this class uses, while Text holds the
			// nickname shown to the user.
			tn.Name = comPortName;

			// A new node starts with icon 2, disconnected.
			tn.ImageIndex = (isDisabled) ? 3 : 2;
			tn.SelectedImageIndex = (isDisabled) ? 3 : 2;

			this.formMain.treeView.Nodes.Add(tn);

			// Sorting the tree
			this.formMain.TreeSort();

			// Select the port returned in the system tree
			this.formMain.SelectNode(tn);


			// Expands the tree
			this.formMain.treeView.ExpandAll();

			// Checks if the port is between the ports created and adds
			if (!formMain.Contains(this))
				this.formMain.comBox.Add(this);
			
			// comBox gets this control only once, even when the port is recreated; the panel is
			// then cleared so this control is the only one shown.
			formMain.panel.Controls.Clear();
			formMain.panel.Controls.Add(this);

			return true;

		}

		private bool DeleteComPort(string comPortName)
		{
			// portOpened means an application has the virtual port open, so removal is refused and
			// the caller keeps the port.
			if(portOpened)
			{
				MessageBox.Show(Strings.SerialOpenedError, "Lorrevio ETH-SERIAL", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
			}
			
			try
			{

				TreeNode[] tree = formMain.treeView.Nodes.Find(comPortName, true);
				// If no tree node has that name, nothing is detached or removed, and true is still
				// returned.
				if (tree.Length != 0)
				{
					ftvspcPort.Detach();
					// Detach comes before RemovePort so that ftvspcPort no longer holds the port
					// being removed.
					ftvspcControl.RemovePort(comPortName);
					// Remove the port in the treeview
					formMain.treeView.Nodes.Remove(tree[0]);

				}
			}
			catch (Exception excpt)
			{
				MessageBox.Show(excpt.Message, "Lorrevio ETH-SERIAL", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Debug.DebugWindow.AddText("DeleteComPort(): " + excpt.Message, Color.Red);
				Console.WriteLine(excpt.Message);
				// false makes both callers keep the port and its settings.
				return false;
			}
			return true;

		}


		private void closeButton_Click(object sender, EventArgs e)
		{

			// If it is the current port display in the system tree will be set to the next port
			TreeNode[] tree = formMain.treeView.Nodes.Find(this.ftvspcPort.PortName, true);
			// The node is selected while it still exists, before DeleteComPort takes it out of the
			// tree.
			if (tree.Length != 0)
				formMain.SelectNode(tree[0]);


			if (!DeleteComPort(this.ftvspcPort.PortName))
				return;

			// Disconnect the connection
			try
			{
				// The link is dropped and the remaining list saved only after removal succeeds;
				// errors here are only printed to the console.
				aClient.Disconnect(false);

				this.formMain.comBox.Remove(this);
				Settings save = new Settings();
				save.Save(formMain.comBox);
			}
			catch (Exception excpt)
			{
				Console.WriteLine("closeButton_Click(): " + excpt.Message);
			}

		}

		private void ftvspcPort_OnRxChar()
		{
			// InQueueBytes is the number of bytes waiting; exactly that many are read and sent as
			// one message, and an empty queue sends nothing.
			uint len = ftvspcPort.InQueueBytes;

			if (len > 0)
			{
				byte[] data = new byte[len];
				ftvspcPort.ReadArray(ref data, len);

				try
				{
					aClient.SendMessage(data);
				}
				catch(Exception excpt)
				{
					MessageBox.Show(excpt.Message, "Lorrevio ETH-SERIAL Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					Debug.DebugWindow.AddText("ftvspcPort_OnRxChar(): " + excpt.Message, Color.Red);
				}
			}
		}

		private void ftvspcPort_OnBaudRate(uint Value)
		{
            // The last* values are recorded even when checkBoxGetConfig is off; only when it is
            // checked are they adopted into the settings and labels and sent to the client.
            fSettings.lastBaudrate = (int)Value;
            if(fSettings.checkBoxGetConfig.Checked)
            {
				Console.WriteLine("Baud Rate = " + Value);
				fSettings.baudrate = (int)Value;
				fSettings.listaBaudRate.Text = fSettings.baudrate.ToString();
				this.labelBaud.Text = "Baud Rate: " + this.fSettings.listaBaudRate.Text + " bps";
				// Unlike parity and stop bits, a baud change always sends, and it only raises the
				// shared counter.
				this.numSetParameters++;
				// Setting is sent to the client by passing the parameter
				System.Threading.Thread.Sleep(20);
				if (this.aClient == null) return;
				this.aClient.SendConfig(fSettings.baudrate, fSettings.databits, fSettings.stopbits, fSettings.parity);
            }
        }

		private void ftvspcPort_OnDataBits(FTVSPCDataBits Value)
		{
            // Subtracting 5 turns the enum value into the listaBits index, so a value of 8 gives
            // index 3.
            fSettings.lastDataBits = (byte)(Value - 5);
            if (fSettings.checkBoxGetConfig.Checked)
            {
				fSettings.databits = (byte)(Value - 5);
				this.fSettings.listaBits.SelectedIndex = fSettings.databits;
				this.labelDatabit.Text = "Data Bit: " + this.fSettings.listaBits.Text;
				this.aClient.SendConfig(fSettings.baudrate, fSettings.databits, fSettings.stopbits, fSettings.parity);
			}
		}

		private void ftvspcPort_OnParity(FTVSPCParity Value)
		{
            fSettings.lastParity = (byte)(Value);
            if (fSettings.checkBoxGetConfig.Checked)
            {
				fSettings.parity = (byte)(Value);
				this.fSettings.listaParity.SelectedIndex = fSettings.parity;
				this.labelParity.Text = Strings.Parity + ": " + this.fSettings.listaParity.Text;

				// Example from a count of 0: baud makes it 1 and sends, parity makes it 2, stop
				// bits 3, parity 4, all without sending; every later parity or stop-bit event then
				// sends.
				if (this.numSetParameters < 4)
				{
					this.numSetParameters++;
					return;
				}

				this.aClient.SendConfig(fSettings.baudrate, fSettings.databits, fSettings.stopbits, fSettings.parity);
			}
		}

		private void ftvspcPort_OnStopBits(FTVSPCStopBits Value)
		{
            // Only the value 2 counts as true.
            fSettings.lastStopBits = (byte)(Value) == 2;
            if (fSettings.checkBoxGetConfig.Checked)
            {
				// Values other than 0 and 2 leave stopbits unchanged.
				if ((byte)Value == 0)
					fSettings.stopbits = false;
				else if ((byte)Value == 2)
					fSettings.stopbits = true;

				this.fSettings.listaStopBits.SelectedIndex = (fSettings.stopbits ? 1 : 0);
				this.labelStopbit.Text = "Stop Bit: " + this.fSettings.listaStopBits.Text;
			
				if (this.numSetParameters < 4)
				{
					this.numSetParameters++;
					return;
				}

				this.aClient.SendConfig(fSettings.baudrate, fSettings.databits, fSettings.stopbits, fSettings.parity);
			}
		}

		private void ftvspcPort_OnOpen(uint pid, string Path)
		{
			portOpened = true;
		}

		private void ftvspcPort_OnClose()
		{
			portOpened = false;
		}

		private void ftvspcPort_OnRts(bool Value)
		{
			// RTS from the application goes to aClient.SendCts only when flow-control index 1 is
			// selected.
			if(this.fSettings.listaFlowControl.SelectedIndex == 1)
			{
				this.aClient.SendCts(Value);
			}

		}
	}
}
