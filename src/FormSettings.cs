/*
 * Drives a settings dialog for a network-to-serial link. The constructor fills the choice lists,
 * and the connection-type list switches `modoConn` between client and server mode. The connect
 * button opens, cancels or closes the link through `combox.aClient`. On OK the baud rate, port and
 * address are checked, stored in the public fields and sent to the device, and `SendConfig()` can
 * later resend those stored values. `RefreshConnectionStatus` and the `Set*` methods do their
 * control work inside `BeginInvoke` or `Invoke`, and they return early when the window handle does
 * not exist yet.
 */
using static Lorrevio.Debug;
using Lorrevio.Resources;
using System;
using System.Drawing;
using System.IO.Ports;
using System.Net;
using System.Windows.Forms;

namespace Lorrevio
{
    public partial class FormSettings : Form
    {
        /// <summary>
        /// Until the first accepted OK these hold their default values; connectButton_Click also
        /// overwrites ipAddress.
        /// </summary>
        public IPAddress ipAddress;
        public int port;
        public ComboxUI combox;
        public byte parity;
        public int baudrate;
        public bool stopbits;
        public byte databits;
        /// <summary>
        /// False means TCP client (listaConType index 0) and true means TCP server (index 1).
        /// </summary>
        public bool modoConn { get; set; }

        /// <summary>
        /// Index in listaFlowControl: 0 is Disabled, 1 is RTS enabled.
        /// </summary>
        public short flowControl;

        /// <summary>
        /// Keeps the last status passed to RefreshConnectionStatus.
        /// </summary>
        bool statusCon = false;

        /// <summary>
        /// Snapshot used while checkBoxGetConfig is checked; lastBaudrate of 0 means no snapshot
        /// has been taken yet.
        /// </summary>
        public int lastBaudrate;
        public bool lastStopBits;
        public byte lastParity;
        public byte lastDataBits;

        /// <summary>
        /// Declared as object[] so AddRange can take it; the items are boxed ints, which lets
        /// okButton_Click select one by assigning an int to SelectedItem.
        /// </summary>
        object[] availableBaudRate = { 45,100,300,600,1200,1800,2400,4800,9600,14400,19200,28800,38400,56000,57600,115200,128000,153600,230400,250000};
        /// <summary>
        /// Position i lines up with listaParity item i (None, Odd, Even, Mark, Space); SetParity
        /// maps a code to that position, e.g. 6 gives index 2.
        /// </summary>
        int[] availableParity = { 0, 2, 6, 130, 134 };

        /// <summary>
        /// Construtor
        /// </summary>
        public FormSettings(ComboxUI combox, string title)
        {
            // Must run first, because every control field is null until it does.
            InitializeComponent();

            //Atribui os valores passados como parametro as variaveis do form1
            this.combox = combox;

            //Pega o titulo passado como parametro e joga na janela de configuração
            this.Text = title;

            //Preenche o campo de tipo de conexão
            listaConType.Items.Add(Strings.TCPClient);
            // The item order matters: index 0 is client and index 1 is server in
            // listaConType_SelectedIndexChanged.
            listaConType.Items.Add(Strings.TCPServer);
            listaConType.SelectedIndex = 0;
            modoConn = false;

            //adiciona os valores de baudrate escolhidos no campo do formulario de opcões
            listaBaudRate.Items.AddRange(availableBaudRate);
            // Index 8 of availableBaudRate is 9600.
            listaBaudRate.SelectedIndex = 8;

            //adiciona os valores de bits de dados escolhidos no campo do formulario de opcões
            for (int i = 5; i < 9; i++)
                listaBits.Items.Add(i + " bits");
            // The items are 5 to 8 bits, so index 3 is "8 bits"; okButton_Click stores this index
            // (0..3), not the bit count.
            listaBits.SelectedIndex = 3;

            //adiciona os valores de Paridade escolhidos no campo do formulario de opcões
            listaParity.Items.Add(Strings.NoParity);
            listaParity.Items.Add(Strings.Odd);
            listaParity.Items.Add(Strings.Even);
            listaParity.Items.Add(Strings.Mark);
            listaParity.Items.Add(Strings.Space);
            // okButton_Click stores this index (0..4) as parity.
            listaParity.SelectedIndex = 0;

            //adiciona os valores de StopBit escolhidos no campo do formulario de opcões
            listaStopBits.Items.Add("1 bit");
            listaStopBits.Items.Add("2 bits");
            // Index 1 ("2 bits") is stored as stopbits = true.
            listaStopBits.SelectedIndex = 0;

            //adiciona os valores de Flow Control escolhidos no campo do formulario de opcões
            listaFlowControl.Items.Add(Strings.Disabled);
            listaFlowControl.Items.Add(Strings.RTSEnabled);
            listaFlowControl.SelectedIndex = 0;

            // Called again in FormSettings_Shown so the list matches the ports present when the
            // form appears.
            PopulateListaCom();

        }

        private void textBoxIp_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Evento de clique do botao Sair, do formulario de opções, fecha o formulario.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();

        }

        /// <summary>
        /// evento de clique do botao conectar, recebe os valores de Ip e Porta do formulario de opcões
        /// </summary>
        public void connectButton_Click(object sender, EventArgs e)
        {
            // While not connected, a click either starts a connection or cancels a pending one;
            // while connected, it disconnects.
            if (!combox.aClient.IsConnected())
            {
                try
                {
                    // Server mode always uses the loopback address and ignores textBoxIp.
                    ipAddress = IPAddress.Parse("127.0.0.1");
                    if (!modoConn)
                        ipAddress = IPAddress.Parse(textBoxIp.Text);
                    // Bad text makes Parse throw, and the catch below shows the message; unlike
                    // okButton_Click, no port range is checked here.
                    port = int.Parse(textBoxPort.Text);

                    // The button text serves as state: Disconnect or Connecting while not
                    // connected means an attempt is pending, so the click cancels it.
                    if (connectButton.Text.Equals(Strings.Disconnect) || connectButton.Text.Equals(Strings.Connecting))
                    {
                        combox.aClient.Disconnect(false);
                    }
                    else
                    { 
                        combox.aClient.Connect(ipAddress.ToString(), port, modoConn);

                        if (modoConn == true)
                            connectButton.Text = Strings.StartListening;
                        else
                            connectButton.Text = (combox.aClient.IsConnected()) ? Strings.Connected : Strings.Connecting;

                        // The wait cursor stays on until RefreshConnectionStatus clears it on the
                        // UI thread.
                        this.UseWaitCursor = !combox.aClient.IsConnected();
                        textBoxIp.Enabled = false;
                        textBoxPort.Enabled = false;
                    }

                }
                catch (Exception ex)
                {
                    DebugWindow.AddText("connectButton_Click(): " + ex.Message, Color.Red);
                    MessageBox.Show(ex.Message, "Lorrevio ETH-SERIAL Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                
            }
            else
            {
                combox.aClient.Disconnect(false);
                // The status is pushed to combox here, not only through RefreshConnectionStatus.
                combox.SetConnStatus(false);
            }
        }

        /// <summary>
        /// descarta as opcões de baud rate, parity e flow control, aceitando apenas como default
        /// esses valores
        /// </summary>
        private void checkBoxGetConfig_CheckedChanged(object sender, EventArgs e)
        {
            // While checked, the manual serial fields are locked and okButton_Click uses the last*
            // snapshot instead.
            if (checkBoxGetConfig.Checked)
            {
                listaBits.Enabled = false;
                listaParity.Enabled = false;
                listaStopBits.Enabled = false;
                listaFlowControl.Enabled = false;
                listaBaudRate.Enabled = false;
            }
            else
            {
                listaBits.Enabled = true;
                listaParity.Enabled = true;
                listaStopBits.Enabled = true;
                listaFlowControl.Enabled = true;
                listaBaudRate.Enabled = true;
            }
        }

        /// <summary>
        /// evento de clique do botao ok, recebe os valores de baudrate, parity, flow control e porta do formulario
        /// de opcões, envia a configuração ao dispositivo e fecha o formulario de opcões.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {            
            // The values are checked before any field changes, so a refused OK leaves the fields,
            // and what SendConfig() resends, as the last successful OK set them.
            int newBaudrate, newPort;
            // Starts from the current address, so server mode keeps it unchanged.
            IPAddress newIpAddress = ipAddress;

            // The selected item is a boxed int, so ToString followed by TryParse round-trips it,
            // e.g. 9600 gives "9600" and then 9600.
            if (!int.TryParse(listaBaudRate.SelectedItem.ToString(), out newBaudrate))
            {
                MessageBox.Show(Strings.InvalidBaudRate, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else
            {
                // Accepts 45 to 256000, which covers every entry in availableBaudRate.
                if ((newBaudrate < 45) || (newBaudrate > 256000))
                {
                    MessageBox.Show(Strings.InvalidBaudRange, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            if (!int.TryParse(textBoxPort.Text, out newPort))
            {
                MessageBox.Show(Strings.InvalidPortValue, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else
            {
                // Accepts only TCP port numbers from 1 to 65535.
                if ((newPort < 1) || (newPort > 65535))
                {
                    MessageBox.Show(Strings.InvalidPortRange, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            
            // A malformed address in client mode gets its error message, as connectButton_Click
            // shows it.
            try
            {
                // Only client mode reads the typed address; a malformed one makes Parse throw
                // FormatException.
                if(!modoConn)
                    newIpAddress = IPAddress.Parse(textBoxIp.Text);
            }
            catch (FormatException ex)
            {
                MessageBox.Show(ex.Message, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //Atribui os valores recebidos no formulario de configurações para as variaveis do forms1
            ipAddress = newIpAddress;
            port = newPort;
            baudrate = newBaudrate;
            // parity and databits are list indexes, e.g. Even gives 2 and "8 bits" gives 3.
            parity = (byte)listaParity.SelectedIndex;
            flowControl = (short)listaFlowControl.SelectedIndex;
            databits =(byte)listaBits.SelectedIndex;
            stopbits = (listaStopBits.SelectedIndex == 1);

            // The first OK in this mode records the current values as the snapshot; later OKs
            // replace them with it. For example, a first OK at 9600 stores lastBaudrate 9600, and
            // every later OK sends 9600. flowControl is not part of the snapshot.
            if (checkBoxGetConfig.Checked)
            {

                if (lastBaudrate != 0)
                {
                    baudrate = lastBaudrate;
                    databits = lastDataBits;
                    stopbits = lastStopBits;
                    parity = lastParity;
                }
                else
                {
                    lastBaudrate = baudrate;
                    lastDataBits = databits;
                    lastStopBits = stopbits;
                    lastParity = parity;
                }

                // The controls are set back to the values that will be sent, so the disabled
                // fields show them.
                listaBaudRate.SelectedItem = baudrate;
                listaParity.SelectedIndex = parity;
                listaFlowControl.SelectedIndex = flowControl;
                listaBits.SelectedIndex = databits;
                listaStopBits.SelectedIndex = stopbits ? 1 : 0;
            }
            

            // Only baud rate, data bits, stop bits and parity are sent; flowControl is not passed.
            combox.aClient.SendConfig(baudrate,databits,stopbits,parity);


            this.DialogResult = DialogResult.OK;
            this.Close();

        }

        /// <summary>
        /// Resends the values stored by the last accepted OK without reading the controls.
        /// </summary>
        public void SendConfig()
        {
            combox.aClient.SendConfig(baudrate, databits, stopbits, parity);
        }

        private void listaConType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 (client) shows and enables the address box; server mode hides it because
            // connectButton_Click uses loopback.
            if (listaConType.SelectedIndex == 0)
            {
                textBoxIp.Enabled = true;
                connectButton.Text = Strings.Connect;
                modoConn = false;
                ipLabel.Show();
                textBoxIp.Show();
            }
            else
            {
                textBoxIp.Enabled = false;
                connectButton.Text = Strings.StartListening;
                modoConn = true;
                ipLabel.Hide();
                textBoxIp.Hide();
            }

        }

        /// <summary>
        /// status da conexao
        /// </summary>
        public void RefreshConnectionStatus(bool status)
        {
            // The status reaches combox before the handle check, so combox is updated even when
            // the form cannot be.
            statusCon = status;
            combox.SetConnStatus(status);
            try
            {
                if (connectButton == null)
                {
                    return;
                }
                
                // BeginInvoke needs a window handle; without one, only combox receives the status.
                if (!this.IsHandleCreated)
                    return;
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                // BeginInvoke queues the update on the UI thread and returns without waiting for
                // it.
                this.BeginInvoke((Action)(() =>
                {
                    connectButton.Enabled = true;

                    string comName = listaCom.SelectedItem as string;
                    // Searches all levels of the main tree for a node keyed by the selected COM
                    // name; with no selection, nothing is searched.
                    TreeNode[] foundNodes = string.IsNullOrEmpty(comName) ? new TreeNode[0] : combox.formMain.treeView.Nodes.Find(comName, true);
                    if(foundNodes.Length>0)
                    {
                        // Image 1 marks a connected node and image 2 a disconnected one.
                        foundNodes[0].ImageIndex = status?1:2;
                        foundNodes[0].SelectedImageIndex = status ? 1 : 2;
                    }

                    this.UseWaitCursor = false;
                    if (status)
                    {
                        listaConType.Enabled = false;
                        textBoxIp.Enabled = false;
                        textBoxPort.Enabled = false;
                        connectButton.Text = Strings.Disconnect;
                        buttonReadSettings.Enabled = true;
                    }
                    else
                    {
                        listaConType.Enabled = true;
                        textBoxIp.Enabled = true;
                        textBoxPort.Enabled = true;
                        // modoConn decides which idle label the button shows.
                        connectButton.Text = modoConn ? Strings.StartListening:Strings.Connect;
                        buttonReadSettings.Enabled = false;

                        if (modoConn == true)
                        {
                            ipLabel.Hide();
                            textBoxIp.Hide();
                        }
                        else
                        {
                            ipLabel.Show();
                            textBoxIp.Show();
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "função refreshstatuscon");
                DebugWindow.AddText("RefreshConnectionStatus(): " + ex.Message, Color.Red);
            }
        }

        private void buttonReadSettings_Click(object sender, EventArgs e)
        {
            // Asks the client for the device configuration; this button is enabled whenever a
            // connected state is shown.
            combox.aClient.GetConfig();
        }

        public void SetBaudRate(int baudrate)
        {
            if (!IsHandleCreated)
                return;
            try
            {
                // Invoke blocks until the UI thread has run the lambda; the empty catch drops any
                // exception, such as one from a form disposed after the handle check.
                Invoke((MethodInvoker)(() =>
                {                    
                    // FindString returns the first item whose text starts with the value, e.g.
                    // 9600 finds index 8.
                    if(listaBaudRate.FindString(baudrate.ToString())>= 0)
                        listaBaudRate.SelectedIndex = listaBaudRate.FindString(baudrate.ToString());
                    else
                        listaBaudRate.Text = baudrate.ToString();
                }));
            }
            catch { }
        }

        public void SetStopBit(bool stopbit)
        {
            if (!IsHandleCreated)
                return;
            try
            {
                Invoke((MethodInvoker)(() =>
                {
                    // True selects "2 bits", matching how okButton_Click reads stopbits.
                    listaStopBits.SelectedIndex = stopbit ? 1 : 0;
                }));
            }
            catch { }
        }

        public void SetParity(byte parity)
        {
            if (!IsHandleCreated)
                return;
            try
            {
                Invoke((MethodInvoker)(() => {
                    int i;
                    // Linear search for the position of the code in availableParity.
                    for (i = 0; i < availableParity.Length; i++)
                    {
                        if (parity == availableParity[i])
                        {
                            break;
                        }
                    }
                    listaParity.SelectedIndex = i;
                }));
            }
            catch { }
        }

        public void SetDataBit(byte databit)
        {
            if (!IsHandleCreated)
                return;
            try
            {
                Invoke((MethodInvoker)(() => {
                     Console.WriteLine(databit);
                     // Only the bits above the low five choose the item, e.g. 96 >> 5 is 3, which
                     // selects "8 bits".
                     listaBits.SelectedIndex = databit >> 5;
                     Console.WriteLine(listaBits.SelectedIndex);
                }));
            }
            catch { }
        }

        private void FormSettings_Load(object sender, EventArgs e)
        {
            // Checks aClient for null before use, then shows the connected layout if a link is
            // already up when the form loads.
            if ((combox.aClient != null) && (combox.aClient.IsConnected()))
            {
                listaConType.Enabled = false;
                textBoxIp.Enabled = false;
                textBoxPort.Enabled = false;
                connectButton.Text = Strings.Disconnect;
                buttonReadSettings.Enabled = true;

                this.UseWaitCursor = false;
            }
        }

        public void PopulateListaCom()
        {
            // Obtém a lista de todas as portas seriais fisicas.
            string[] portNames = SerialPort.GetPortNames();
            
            // Clearing first keeps repeated calls (constructor and Shown) from adding duplicates.
            listaCom.Items.Clear();

            // Preenche a lista de portas pertencentes aos outros softwares do mesmo gênero na
            // máquina do usuário, até um limite de 255.
            for (int i = 1; i < 256; i++)
                listaCom.Items.Add("COM" + i);

            // Remove as portas seriais físicas que estão sendo usadas por outros softwares
            // do mesmo gênero neste computador
            foreach (string portName in portNames)
            {   
                // Ports the system reports are removed, except the one whose name matches
                // combox.ftvspcPort, which stays selectable.
                if (combox.ftvspcPort == null || !combox.ftvspcPort.PortName.Equals(portName))
                {
                    listaCom.Items.Remove(portName);

                    continue;
                }
            }

            // Selects combox.ftvspcPort's name when one is set, otherwise the first item, COM1.
            if (combox.ftvspcPort != null && !combox.ftvspcPort.PortName.Equals(""))
                listaCom.SelectedItem = combox.ftvspcPort.PortName;
            else
                listaCom.SelectedIndex = 0;
        }

        private void FormSettings_Shown(object sender, EventArgs e)
        {
            // Refreshes the port list before asking the client for the server status.
            PopulateListaCom();

            if(combox.aClient != null)
                combox.aClient.GetStatusServer();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape with no modifier closes the dialog as Cancel; any other key gets the default
            // handling.
            if ((Control.ModifierKeys == 0) && (keyData == Keys.Escape))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
    }
}
