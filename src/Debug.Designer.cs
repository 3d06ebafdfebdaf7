using System.ComponentModel;
using System.Windows.Forms;

namespace Lorrevio
{
    partial class Debug
    {
        private IContainer components;
        private RichTextBox debugText;
        private TextBox textFile;
        private Button btnBrowse;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Debug));
            this.debugText = new System.Windows.Forms.RichTextBox();
            this.textFile = new TextBox();
            this.btnBrowse = new Button();
            this.SuspendLayout();
            //
            // debugText
            //
            this.debugText.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
                | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            this.debugText.Location = new System.Drawing.Point(12, 12);
            this.debugText.Name = "debugText";
            this.debugText.ReadOnly = true;
            this.debugText.Size = new System.Drawing.Size(644, 368);
            this.debugText.MaxLength = 16777215;
            this.debugText.TabIndex = 0;
            this.debugText.Text = "";
            //
            // textFile
            //
            this.textFile.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)); 
            this.textFile.Location = new System.Drawing.Point(12, 386);
			this.textFile.Name = "textFile";
			this.textFile.Size = new System.Drawing.Size(563, 20);
			this.textFile.TabIndex = 1;
			//
			// btnBrowse
			//
			this.btnBrowse.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.btnBrowse.Location = new System.Drawing.Point(581, 384);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "Browse";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// Debug
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(668, 418);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.textFile);
			this.Controls.Add(this.debugText);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(800, 200);
            this.Name = "Debug";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Debug";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
    }
}
