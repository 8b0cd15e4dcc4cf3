using System;
namespace METCMonitor
{
    partial class FormHistory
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
            this.listView1 = new System.Windows.Forms.ListView();
            this.chDate = new System.Windows.Forms.ColumnHeader();
            this.chIn = new System.Windows.Forms.ColumnHeader();
            this.chOut = new System.Windows.Forms.ColumnHeader();
            this.chClass = new System.Windows.Forms.ColumnHeader();
            this.chCost = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chDate,
            this.chIn,
            this.chOut,
            this.chClass,
            this.chCost});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.Name = "listView1";
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // chDate
            // 
            this.chDate.Text = "日時";
            this.chDate.Width = 140;
            // 
            // chIn
            // 
            this.chIn.Text = "入口";
            this.chIn.Width = 180;
            // 
            // chOut
            // 
            this.chOut.Text = "出口";
            this.chOut.Width = 180;
            // 
            // chClass
            // 
            this.chClass.Text = "車種";
            this.chClass.Width = 50;
            // 
            // chCost
            // 
            this.chCost.Text = "料金";
            this.chCost.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.chCost.Width = 70;
            // 
            // FormHistory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(650, 300);
            this.Controls.Add(this.listView1);
            this.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormHistory";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "履歴";
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader chDate;
        private System.Windows.Forms.ColumnHeader chIn;
        private System.Windows.Forms.ColumnHeader chOut;
        private System.Windows.Forms.ColumnHeader chClass;
        private System.Windows.Forms.ColumnHeader chCost;
    }
}
