/*
 * Main window with an Open button and two labels that other code reaches through FirstPassLabel
 * and SecondPassLabel. Choosing a file reads its lines and resets the shared Program.Warnings and
 * Program.Settings. It then runs ScriptLoader over the lines, adds a failure line when Settings
 * holds items, and opens a ResultForm.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace App
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public class LoaderForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public LoaderForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 第一遍耗时
        /// </summary>
        public Label FirstPassLabel() { return label1; }

        /// <summary>
        /// 第二遍耗时
        /// </summary>
        public Label SecondPassLabel() { return label2; }

        private void OnOpenClick(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "Text files|*.txt|All files|*.*";
                // Cancelling leaves the previous results in Program untouched.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                var lines = File.ReadAllLines(dialog.FileName);
                // Both are reset before loading, so warnings and a failure position from an
                // earlier file are not carried into this result.
                Program.Warnings.Clear();
                Program.Settings = new LineBuffer();

                new ScriptLoader(lines).RunLoad();

                if (Program.Settings.HasItems())
                {
                    // The index can lie past the last line when a reader of the first pass failed.
                    var index = Program.Settings.lineIndex;
                    var message = "Reading failed at line " + index;
                    Program.Warnings.Add(index < Program.Settings.items.Count ? message + ": " + Program.Settings.items[index] : message);
                }

                new ResultForm().Show(this);
            }
        }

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
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(12, 12);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Open";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.OnOpenClick);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(260, 20);
            this.label1.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 68);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(260, 20);
            this.label2.TabIndex = 2;
            // 
            // LoaderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 100);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Name = "LoaderForm";
            this.Text = "Security";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}
