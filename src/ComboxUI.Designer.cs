namespace Lorrevio {
    partial class ComboxUI {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button configButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.GroupBox groupBoxNetwork;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.Label labelIP;
        private System.Windows.Forms.GroupBox groupBoxSettings;
        private System.Windows.Forms.Label labelStopbit;
        private System.Windows.Forms.Label labelParity;
        private System.Windows.Forms.Label labelDatabit;
        private System.Windows.Forms.Label labelBaud;
        private System.Windows.Forms.Label labelCom;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelFlow;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComboxUI));
            this.configButton = new System.Windows.Forms.Button();
            this.groupBoxNetwork = new System.Windows.Forms.GroupBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelPort = new System.Windows.Forms.Label();
            this.labelIP = new System.Windows.Forms.Label();
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.labelFlow = new System.Windows.Forms.Label();
            this.labelStopbit = new System.Windows.Forms.Label();
            this.labelParity = new System.Windows.Forms.Label();
            this.labelDatabit = new System.Windows.Forms.Label();
            this.labelBaud = new System.Windows.Forms.Label();
            this.labelCom = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.closeButton = new System.Windows.Forms.Button();
            this.ftvspcPort = new FabulaTech.VSPC.FTVSPCPort();
            this.groupBoxNetwork.SuspendLayout();
            this.groupBoxSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // configButton
            // 
            resources.ApplyResources(this.configButton, "configButton");
            this.configButton.Image = global::Lorrevio.Properties.Resources.Settings;
            this.configButton.Name = "configButton";
            this.configButton.UseVisualStyleBackColor = true;
            this.configButton.Click += new System.EventHandler(this.configButton_Click);
            // 
            // groupBoxNetwork
            // 
            resources.ApplyResources(this.groupBoxNetwork, "groupBoxNetwork");
            this.groupBoxNetwork.Controls.Add(this.labelStatus);
            this.groupBoxNetwork.Controls.Add(this.labelPort);
            this.groupBoxNetwork.Controls.Add(this.labelIP);
            this.groupBoxNetwork.Cursor = System.Windows.Forms.Cursors.Default;
            this.groupBoxNetwork.Name = "groupBoxNetwork";
            this.groupBoxNetwork.TabStop = false;
            // 
            // labelStatus
            // 
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.Name = "labelStatus";
            // 
            // labelPort
            // 
            resources.ApplyResources(this.labelPort, "labelPort");
            this.labelPort.Name = "labelPort";
            // 
            // labelIP
            // 
            resources.ApplyResources(this.labelIP, "labelIP");
            this.labelIP.Name = "labelIP";
            // 
            // groupBoxSettings
            // 
            resources.ApplyResources(this.groupBoxSettings, "groupBoxSettings");
            this.groupBoxSettings.Controls.Add(this.labelFlow);
            this.groupBoxSettings.Controls.Add(this.labelStopbit);
            this.groupBoxSettings.Controls.Add(this.labelParity);
            this.groupBoxSettings.Controls.Add(this.labelDatabit);
            this.groupBoxSettings.Controls.Add(this.labelBaud);
            this.groupBoxSettings.Controls.Add(this.labelCom);
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.TabStop = false;
            // 
            // labelFlow
            // 
            resources.ApplyResources(this.labelFlow, "labelFlow");
            this.labelFlow.Name = "labelFlow";
            // 
            // labelStopbit
            // 
            resources.ApplyResources(this.labelStopbit, "labelStopbit");
            this.labelStopbit.Name = "labelStopbit";
            // 
            // labelParity
            // 
            resources.ApplyResources(this.labelParity, "labelParity");
            this.labelParity.Name = "labelParity";
            // 
            // labelDatabit
            // 
            resources.ApplyResources(this.labelDatabit, "labelDatabit");
            this.labelDatabit.Name = "labelDatabit";
            // 
            // labelBaud
            // 
            resources.ApplyResources(this.labelBaud, "labelBaud");
            this.labelBaud.Name = "labelBaud";
            // 
            // labelCom
            // 
            resources.ApplyResources(this.labelCom, "labelCom");
            this.labelCom.Name = "labelCom";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.groupBoxSettings);
            this.groupBox1.Controls.Add(this.configButton);
            this.groupBox1.Controls.Add(this.groupBoxNetwork);
            this.groupBox1.Controls.Add(this.closeButton);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Image = global::Lorrevio.Properties.Resources.delete;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // ftvspcPort
            // 
            this.ftvspcPort.BitrateEmulation = false;
            this.ftvspcPort.Break = false;
            this.ftvspcPort.Cts = false;
            this.ftvspcPort.Dcd = false;
            this.ftvspcPort.Dsr = false;
            this.ftvspcPort.Framing = false;
            this.ftvspcPort.Overrun = false;
            this.ftvspcPort.Parity = false;
            this.ftvspcPort.Permanent = false;
            this.ftvspcPort.PortName = "";
            this.ftvspcPort.QueryOpen = false;
            this.ftvspcPort.Ring = false;
            this.ftvspcPort.OnOpen += new FabulaTech.VSPC.FTVSPCPort._ONOPEN(this.ftvspcPort_OnOpen);
            this.ftvspcPort.OnClose += new FabulaTech.VSPC.FTVSPCPort._ONCLOSE(this.ftvspcPort_OnClose);
            this.ftvspcPort.OnRxChar += new FabulaTech.VSPC.FTVSPCPort._ONRXCHAR(this.ftvspcPort_OnRxChar);
            this.ftvspcPort.OnRts += new FabulaTech.VSPC.FTVSPCPort._ONRTS(this.ftvspcPort_OnRts);
            this.ftvspcPort.OnBaudRate += new FabulaTech.VSPC.FTVSPCPort._ONBAUDRATE(this.ftvspcPort_OnBaudRate);
            this.ftvspcPort.OnDataBits += new FabulaTech.VSPC.FTVSPCPort._ONDATABITS(this.ftvspcPort_OnDataBits);
            this.ftvspcPort.OnParity += new FabulaTech.VSPC.FTVSPCPort._ONPARITY(this.ftvspcPort_OnParity);
            this.ftvspcPort.OnStopBits += new FabulaTech.VSPC.FTVSPCPort._ONSTOPBITS(this.ftvspcPort_OnStopBits);
            // 
            // ComboxUI
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ComboxUI";
            this.groupBoxNetwork.ResumeLayout(false);
            this.groupBoxNetwork.PerformLayout();
            this.groupBoxSettings.ResumeLayout(false);
            this.groupBoxSettings.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
