/*
 * A fixed-size window that lists Program.Warnings, one per line, in a read-only text box, with a
 * button that closes it.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace App
{
    /// <summary>
    /// 结果显示
    /// </summary>
    public class ResultForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public ResultForm()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates richTextBox1. The warnings are copied
            // once, so any added later are not shown.
            ShowWarnings();
        }

        private void ShowWarnings()
        {
            richTextBox1.Lines = Program.Warnings.ToArray();
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Frees the designer's component container, if there is one, then the base form and its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.Font = new System.Drawing.Font(Resources.StringTable.GetString81(), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox1.Location = new System.Drawing.Point(12, 12);
            this.richTextBox1.Name = Resources.StringTable.GetString82();
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(596, 418);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = Resources.StringTable.GetString29();
            this.richTextBox1.WordWrap = false;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Font = new System.Drawing.Font(Resources.StringTable.GetString81(), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(533, 436);
            this.button1.Name = Resources.StringTable.GetString83();
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = Resources.StringTable.GetString84();
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.OnCloseClick);
            // 
            // ResultForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(620, 471);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.richTextBox1);
            this.Name = Resources.StringTable.GetString85();
            this.Text = Resources.StringTable.GetString85();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Button button1;
    }
}
