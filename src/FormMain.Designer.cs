using System.ComponentModel;
using System.Windows.Forms;

namespace Lorrevio
{
    partial class FormMain
    {
        private IContainer components;
        public TreeView treeView;
        public Panel panel;
        private Button buttonCreate;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeView = new TreeView();
            this.panel = new Panel();
            this.buttonCreate = new Button();
            this.SuspendLayout();
            //
            // treeView
            //
            this.treeView.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left));
            this.treeView.HideSelection = false;
            this.treeView.Location = new System.Drawing.Point(12, 12);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(180, 194);
            this.treeView.TabIndex = 0;
            this.treeView.AfterSelect += new TreeViewEventHandler(this.treeView_AfterSelect);
            //
            // buttonCreate
            //
            this.buttonCreate.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
            this.buttonCreate.Location = new System.Drawing.Point(12, 212);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(180, 26);
            this.buttonCreate.TabIndex = 1;
            this.buttonCreate.UseVisualStyleBackColor = true;
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            //
            // panel
            //
            this.panel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.panel.Location = new System.Drawing.Point(198, 12);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(482, 226);
            this.panel.TabIndex = 2;
            //
            // FormMain
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 250);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.treeView);
            this.Name = "FormMain";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Lorrevio ETH-SERIAL";
            this.FormClosing += new FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);
        }
    }
}
