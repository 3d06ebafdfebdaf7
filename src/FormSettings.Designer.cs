namespace Lorrevio
{
    partial class FormSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.TextBox textBoxIp;
        private System.Windows.Forms.Label ipLabel;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button button1;
        public System.Windows.Forms.ComboBox listaBits;
        public System.Windows.Forms.ComboBox listaParity;
        public System.Windows.Forms.ComboBox listaStopBits;
        public System.Windows.Forms.ComboBox listaFlowControl;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Button connectButton;
        private System.Windows.Forms.Label label7;
        public System.Windows.Forms.ComboBox listaCom;
        private System.Windows.Forms.GroupBox groupBoxNet;
        private System.Windows.Forms.GroupBox groupBoxComSettings;
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.ComboBox listaBaudRate;
        private System.Windows.Forms.Label label8;
        public System.Windows.Forms.ComboBox listaConType;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button buttonReadSettings;
        public System.Windows.Forms.CheckBox checkBoxGetConfig;
        public System.Windows.Forms.TextBox textBoxNickname;
        private System.Windows.Forms.Label label10;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSettings));
            this.textBoxIp = new System.Windows.Forms.TextBox();
            this.ipLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.listaBits = new System.Windows.Forms.ComboBox();
            this.listaParity = new System.Windows.Forms.ComboBox();
            this.listaStopBits = new System.Windows.Forms.ComboBox();
            this.listaFlowControl = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.connectButton = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.listaCom = new System.Windows.Forms.ComboBox();
            this.groupBoxNet = new System.Windows.Forms.GroupBox();
            this.listaConType = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.groupBoxComSettings = new System.Windows.Forms.GroupBox();
            this.buttonReadSettings = new System.Windows.Forms.Button();
            this.listaBaudRate = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.checkBoxGetConfig = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxNickname = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.groupBoxNet.SuspendLayout();
            this.groupBoxComSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxIp
            // 
            resources.ApplyResources(this.textBoxIp, "textBoxIp");
            this.textBoxIp.Name = "textBoxIp";
            this.textBoxIp.TextChanged += new System.EventHandler(this.textBoxIp_TextChanged);
            // 
            // ipLabel
            // 
            resources.ApplyResources(this.ipLabel, "ipLabel");
            this.ipLabel.Name = "ipLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxPort
            // 
            resources.ApplyResources(this.textBoxPort, "textBoxPort");
            this.textBoxPort.Name = "textBoxPort";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // listaBits
            // 
            this.listaBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listaBits.FormattingEnabled = true;
            resources.ApplyResources(this.listaBits, "listaBits");
            this.listaBits.Name = "listaBits";
            // 
            // listaParity
            // 
            this.listaParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listaParity.FormattingEnabled = true;
            resources.ApplyResources(this.listaParity, "listaParity");
            this.listaParity.Name = "listaParity";
            // 
            // listaStopBits
            // 
            this.listaStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listaStopBits.FormattingEnabled = true;
            resources.ApplyResources(this.listaStopBits, "listaStopBits");
            this.listaStopBits.Name = "listaStopBits";
            // 
            // listaFlowControl
            // 
            this.listaFlowControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listaFlowControl.FormattingEnabled = true;
            resources.ApplyResources(this.listaFlowControl, "listaFlowControl");
            this.listaFlowControl.Name = "listaFlowControl";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // connectButton
            // 
            resources.ApplyResources(this.connectButton, "connectButton");
            this.connectButton.Name = "connectButton";
            this.connectButton.UseVisualStyleBackColor = true;
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // listaCom
            // 
            this.listaCom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listaCom.FormattingEnabled = true;
            resources.ApplyResources(this.listaCom, "listaCom");
            this.listaCom.Name = "listaCom";
            // 
            // groupBoxNet
            // 
            this.groupBoxNet.Controls.Add(this.listaConType);
            this.groupBoxNet.Controls.Add(this.label9);
            this.groupBoxNet.Controls.Add(this.textBoxPort);
            this.groupBoxNet.Controls.Add(this.textBoxIp);
            this.groupBoxNet.Controls.Add(this.ipLabel);
            this.groupBoxNet.Controls.Add(this.label2);
            this.groupBoxNet.Controls.Add(this.connectButton);
            resources.ApplyResources(this.groupBoxNet, "groupBoxNet");
            this.groupBoxNet.Name = "groupBoxNet";
            this.groupBoxNet.TabStop = false;
            // 
            // listaConType
            // 
            this.listaConType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listaConType.FormattingEnabled = true;
            resources.ApplyResources(this.listaConType, "listaConType");
            this.listaConType.Name = "listaConType";
            this.listaConType.SelectedIndexChanged += new System.EventHandler(this.listaConType_SelectedIndexChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // groupBoxComSettings
            // 
            this.groupBoxComSettings.Controls.Add(this.buttonReadSettings);
            this.groupBoxComSettings.Controls.Add(this.listaBaudRate);
            this.groupBoxComSettings.Controls.Add(this.label8);
            this.groupBoxComSettings.Controls.Add(this.checkBoxGetConfig);
            this.groupBoxComSettings.Controls.Add(this.listaParity);
            this.groupBoxComSettings.Controls.Add(this.listaBits);
            this.groupBoxComSettings.Controls.Add(this.listaStopBits);
            this.groupBoxComSettings.Controls.Add(this.listaFlowControl);
            this.groupBoxComSettings.Controls.Add(this.label3);
            this.groupBoxComSettings.Controls.Add(this.label6);
            this.groupBoxComSettings.Controls.Add(this.label4);
            this.groupBoxComSettings.Controls.Add(this.label5);
            resources.ApplyResources(this.groupBoxComSettings, "groupBoxComSettings");
            this.groupBoxComSettings.Name = "groupBoxComSettings";
            this.groupBoxComSettings.TabStop = false;
            // 
            // buttonReadSettings
            // 
            resources.ApplyResources(this.buttonReadSettings, "buttonReadSettings");
            this.buttonReadSettings.Name = "buttonReadSettings";
            this.buttonReadSettings.UseVisualStyleBackColor = true;
            this.buttonReadSettings.Click += new System.EventHandler(this.buttonReadSettings_Click);
            // 
            // listaBaudRate
            // 
            this.listaBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listaBaudRate.FormattingEnabled = true;
            resources.ApplyResources(this.listaBaudRate, "listaBaudRate");
            this.listaBaudRate.Name = "listaBaudRate";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // checkBoxGetConfig
            // 
            resources.ApplyResources(this.checkBoxGetConfig, "checkBoxGetConfig");
            this.checkBoxGetConfig.Name = "checkBoxGetConfig";
            this.checkBoxGetConfig.UseVisualStyleBackColor = true;
            this.checkBoxGetConfig.CheckedChanged += new System.EventHandler(this.checkBoxGetConfig_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxNickname);
            this.groupBox1.Controls.Add(this.listaCom);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label7);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBoxNickname
            // 
            resources.ApplyResources(this.textBoxNickname, "textBoxNickname");
            this.textBoxNickname.Name = "textBoxNickname";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // FormSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBoxComSettings);
            this.Controls.Add(this.groupBoxNet);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.button1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSettings";
            this.Load += new System.EventHandler(this.FormSettings_Load);
            this.Shown += new System.EventHandler(this.FormSettings_Shown);
            this.groupBoxNet.ResumeLayout(false);
            this.groupBoxNet.PerformLayout();
            this.groupBoxComSettings.ResumeLayout(false);
            this.groupBoxComSettings.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
