using System;
namespace METCMonitor
{
    partial class FormMain
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.btn_Connect = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_ShowHist = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbMachineID = new System.Windows.Forms.TextBox();
            this.tbClassID = new System.Windows.Forms.TextBox();
            this.tbModelName = new System.Windows.Forms.TextBox();
            this.lbDisp = new System.Windows.Forms.Label();
            this.btn_Check = new System.Windows.Forms.Button();
            this.tb日付 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btnChkPaid = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbTo = new System.Windows.Forms.Label();
            this.lbFrom = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(80, 15);
            this.comboBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.comboBox1.Size = new System.Drawing.Size(359, 23);
            this.comboBox1.TabIndex = 0;
            // 
            // btn_Connect
            // 
            this.btn_Connect.Location = new System.Drawing.Point(447, 13);
            this.btn_Connect.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btn_Connect.Name = "btn_Connect";
            this.btn_Connect.Size = new System.Drawing.Size(86, 29);
            this.btn_Connect.TabIndex = 1;
            this.btn_Connect.Text = "接続";
            this.btn_Connect.UseVisualStyleBackColor = true;
            this.btn_Connect.Click += new System.EventHandler(this.btn_Connect_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.statusStrip1.Location = new System.Drawing.Point(0, 218);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 16, 0);
            this.statusStrip1.Size = new System.Drawing.Size(546, 22);
            this.statusStrip1.TabIndex = 7;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 15);
            this.label1.TabIndex = 5;
            this.label1.Text = "COMポート";
            // 
            // btn_ShowHist
            // 
            this.btn_ShowHist.Enabled = false;
            this.btn_ShowHist.Location = new System.Drawing.Point(447, 52);
            this.btn_ShowHist.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btn_ShowHist.Name = "btn_ShowHist";
            this.btn_ShowHist.Size = new System.Drawing.Size(86, 29);
            this.btn_ShowHist.TabIndex = 2;
            this.btn_ShowHist.Text = "履歴";
            this.btn_ShowHist.UseVisualStyleBackColor = true;
            this.btn_ShowHist.Click += new System.EventHandler(this.btn_ShowHist_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 166);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(67, 15);
            this.label2.TabIndex = 7;
            this.label2.Text = "車載器番号";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 188);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 15);
            this.label3.TabIndex = 8;
            this.label3.Text = "型式番号";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(328, 188);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(43, 15);
            this.label4.TabIndex = 9;
            this.label4.Text = "機種名";
            // 
            // tbMachineID
            // 
            this.tbMachineID.BackColor = System.Drawing.SystemColors.Control;
            this.tbMachineID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbMachineID.Font = new System.Drawing.Font("Arial", 12F);
            this.tbMachineID.Location = new System.Drawing.Point(87, 163);
            this.tbMachineID.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tbMachineID.Name = "tbMachineID";
            this.tbMachineID.ReadOnly = true;
            this.tbMachineID.Size = new System.Drawing.Size(216, 19);
            this.tbMachineID.TabIndex = 4;
            // 
            // tbClassID
            // 
            this.tbClassID.BackColor = System.Drawing.SystemColors.Control;
            this.tbClassID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbClassID.Font = new System.Drawing.Font("Arial", 12F);
            this.tbClassID.Location = new System.Drawing.Point(87, 185);
            this.tbClassID.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tbClassID.Name = "tbClassID";
            this.tbClassID.ReadOnly = true;
            this.tbClassID.Size = new System.Drawing.Size(216, 19);
            this.tbClassID.TabIndex = 5;
            // 
            // tbModelName
            // 
            this.tbModelName.BackColor = System.Drawing.SystemColors.Control;
            this.tbModelName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbModelName.Font = new System.Drawing.Font("Arial", 12F);
            this.tbModelName.Location = new System.Drawing.Point(397, 185);
            this.tbModelName.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tbModelName.Name = "tbModelName";
            this.tbModelName.ReadOnly = true;
            this.tbModelName.Size = new System.Drawing.Size(112, 19);
            this.tbModelName.TabIndex = 6;
            this.tbModelName.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbDisp
            // 
            this.lbDisp.Font = new System.Drawing.Font("Meiryo UI", 28F);
            this.lbDisp.ForeColor = System.Drawing.SystemColors.Window;
            this.lbDisp.Location = new System.Drawing.Point(3, 2);
            this.lbDisp.Name = "lbDisp";
            this.lbDisp.Size = new System.Drawing.Size(418, 44);
            this.lbDisp.TabIndex = 10;
            this.lbDisp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btn_Check
            // 
            this.btn_Check.Enabled = false;
            this.btn_Check.Location = new System.Drawing.Point(447, 88);
            this.btn_Check.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btn_Check.Name = "btn_Check";
            this.btn_Check.Size = new System.Drawing.Size(86, 29);
            this.btn_Check.TabIndex = 3;
            this.btn_Check.Text = "カードチェック";
            this.btn_Check.UseVisualStyleBackColor = true;
            this.btn_Check.Click += new System.EventHandler(this.btn_Check_Click);
            // 
            // tb日付
            // 
            this.tb日付.BackColor = System.Drawing.SystemColors.Control;
            this.tb日付.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb日付.Font = new System.Drawing.Font("Arial", 12F);
            this.tb日付.Location = new System.Drawing.Point(397, 163);
            this.tb日付.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tb日付.Name = "tb日付";
            this.tb日付.ReadOnly = true;
            this.tb日付.Size = new System.Drawing.Size(112, 19);
            this.tb日付.TabIndex = 11;
            this.tb日付.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(328, 166);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(55, 15);
            this.label5.TabIndex = 12;
            this.label5.Text = "登録日付";
            // 
            // btnChkPaid
            // 
            this.btnChkPaid.Enabled = false;
            this.btnChkPaid.Location = new System.Drawing.Point(447, 124);
            this.btnChkPaid.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnChkPaid.Name = "btnChkPaid";
            this.btnChkPaid.Size = new System.Drawing.Size(86, 29);
            this.btnChkPaid.TabIndex = 13;
            this.btnChkPaid.Text = "料金確認";
            this.btnChkPaid.UseVisualStyleBackColor = true;
            this.btnChkPaid.Click += new System.EventHandler(this.btnChkPaid_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.DarkGreen;
            this.panel1.Controls.Add(this.lbTo);
            this.panel1.Controls.Add(this.lbFrom);
            this.panel1.Controls.Add(this.lbDisp);
            this.panel1.Location = new System.Drawing.Point(14, 50);
            this.panel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(425, 102);
            this.panel1.TabIndex = 14;
            // 
            // lbTo
            // 
            this.lbTo.Font = new System.Drawing.Font("Meiryo UI", 14F);
            this.lbTo.ForeColor = System.Drawing.SystemColors.Window;
            this.lbTo.Location = new System.Drawing.Point(73, 74);
            this.lbTo.Name = "lbTo";
            this.lbTo.Size = new System.Drawing.Size(348, 22);
            this.lbTo.TabIndex = 12;
            this.lbTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbFrom
            // 
            this.lbFrom.Font = new System.Drawing.Font("Meiryo UI", 14F);
            this.lbFrom.ForeColor = System.Drawing.SystemColors.Window;
            this.lbFrom.Location = new System.Drawing.Point(73, 52);
            this.lbFrom.Name = "lbFrom";
            this.lbFrom.Size = new System.Drawing.Size(348, 22);
            this.lbFrom.TabIndex = 11;
            this.lbFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(546, 240);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnChkPaid);
            this.Controls.Add(this.tb日付);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btn_Check);
            this.Controls.Add(this.tbModelName);
            this.Controls.Add(this.tbClassID);
            this.Controls.Add(this.tbMachineID);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btn_ShowHist);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.btn_Connect);
            this.Controls.Add(this.comboBox1);
            this.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMain";
            this.Text = "Mitsubishi ETC Monitor";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button btn_Connect;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btn_ShowHist;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbMachineID;
        private System.Windows.Forms.TextBox tbClassID;
        private System.Windows.Forms.TextBox tbModelName;
        private System.Windows.Forms.Label lbDisp;
        private System.Windows.Forms.Button btn_Check;
        private System.Windows.Forms.TextBox tb日付;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnChkPaid;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lbFrom;
        private System.Windows.Forms.Label lbTo;
    }
}
