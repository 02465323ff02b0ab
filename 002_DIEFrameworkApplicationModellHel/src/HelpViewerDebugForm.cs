/*
 * A window with one list box that fills its client area; AddMessage appends each string as a new
 * row in call order, and Dispose releases the designer container only when one exists.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DIE.Framework.ApplicationModell.Help
{
    public class HelpViewerDebugForm : Form
    {
        private IContainer components;
        private ListBox listBox1;

        public HelpViewerDebugForm()
        {
            InitializeComponent();
        }

        public void AddMessage(string msg)
        {
            listBox1.Items.Add(msg);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listBox1 = new ListBox();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Dock = DockStyle.Fill;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(614, 407);
            this.listBox1.TabIndex = 0;
            // 
            // HelpViewerDebugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(614, 408);
            this.Controls.Add(this.listBox1);
            this.Name = "HelpViewerDebugForm";
            this.Text = "HelpViewerDebugForm";
            this.ResumeLayout(false);
        }
    }
}
