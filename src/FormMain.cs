/*
 * Main window: a tree of virtual COM ports beside a panel that shows the selected port's control.
 * On load, each port saved by Settings is rebuilt through a ComboxUI and connected, and the create
 * button builds a new one through its dialog. Every port shares the single ftvspcControl driver
 * and is kept in comBox, which the tree selection searches by port name and which closing walks to
 * disconnect each client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using FabulaTech.VSPC;
using Lorrevio.Resources;

namespace Lorrevio
{
    public partial class FormMain : Form
    {
        // The program's one virtual port driver, handed to each port's ComboxUI.
        private FTVSPCControl ftvspcControl = new FTVSPCControl();

        /// <summary>
        /// The ports, one ComboxUI each; ComboxUI.CreateComPort adds to it and Settings saves it.
        /// </summary>
        public List<ComboxUI> comBox = new List<ComboxUI>();

        public FormMain()
        {
            InitializeComponent();

            // The designer leaves this button's text unset, so it comes from the Strings
            // resources.
            this.buttonCreate.Text = Strings.CreateComPort;
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // Each saved port is created as for a new one and its connection started as the
            // dialog's connect button does.
            foreach (ComPort comPort in new Settings().Load())
            {
                ComboxUI combox = new ComboxUI(this, ref ftvspcControl, true, Strings.Settings);
                FormSettings fSettings = combox.fSettings;

                // The controls are filled so the dialog shows the saved values, and the fields
                // below are set too, because Save reads the fields and takes only the nickname,
                // the IP text and the extConfig checkbox from controls.
                fSettings.listaCom.SelectedItem = comPort.portName;
                fSettings.textBoxNickname.Text = comPort.nickname;
                fSettings.textBoxIp.Text = comPort.ipAddress;
                fSettings.textBoxPort.Text = comPort.port.ToString();
                fSettings.listaBaudRate.SelectedItem = comPort.baudrate;
                // databits and parity are kept as list indices, and each boolean selects index 1
                // when true: a true stopbits picks the second stop-bit entry, and a true modoConn
                // the second connection type.
                fSettings.listaBits.SelectedIndex = comPort.databits;
                fSettings.listaParity.SelectedIndex = comPort.parity;
                fSettings.listaStopBits.SelectedIndex = comPort.stopbits ? 1 : 0;
                fSettings.listaFlowControl.SelectedIndex = comPort.flowControl;
                fSettings.checkBoxGetConfig.Checked = comPort.extConfig;
                fSettings.listaConType.SelectedIndex = comPort.modoConn ? 1 : 0;

                fSettings.baudrate = comPort.baudrate;
                fSettings.databits = comPort.databits;
                fSettings.parity = comPort.parity;
                fSettings.stopbits = comPort.stopbits;
                fSettings.flowControl = comPort.flowControl;
                fSettings.port = comPort.port;
                fSettings.modoConn = comPort.modoConn;
                IPAddress ipAddress;
                // An IP text that does not parse leaves ipAddress null, while the text box, and so
                // the next save, keep the text as written.
                IPAddress.TryParse(comPort.ipAddress, out ipAddress);
                fSettings.ipAddress = ipAddress;

                combox.Settings(true);

                // Only a port that made it into comBox, which CreateComPort adds to, gets a
                // connection; one that was not added stays unconnected and is left out of any
                // later Save.
                if (Contains(combox))
                    combox.aClient.Connect(comPort.ipAddress, comPort.port, comPort.modoConn);
            }
        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            // The constructor opens the settings dialog; on OK the port adds itself to the tree,
            // the list and the panel.
            new ComboxUI(this, ref ftvspcControl, false, Strings.CreateComPort);
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Tree nodes are matched by Name, which must equal the port name; a node with no port
            // leaves the panel as it was.
            ComboxUI combox = comBox.Find(c => c.ftvspcPort.PortName == e.Node.Name);

            if (combox != null)
            {
                // Clear removes the previous port's control without disposing it, so it can be
                // shown again later.
                panel.Controls.Clear();
                panel.Controls.Add(combox);
            }
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (ComboxUI combox in comBox)
                combox.aClient.DisconnectClosing();
        }

        public void TreeSort()
        {
            treeView.Sort();
        }

        public void SelectNode(TreeNode node)
        {
            treeView.SelectedNode = node;
        }

        public bool Contains(ComboxUI combox)
        {
            return comBox.Contains(combox);
        }
    }
}
