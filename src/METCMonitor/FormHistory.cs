using System;
using System.Windows.Forms;

namespace METCMonitor
{
    public partial class FormHistory : Form
    {
        public FormHistory()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds one trip as a row, after the rows added before it.
        /// </summary>
        public void AddHistory(DateTime date, string inGate, string outGate, string vehicleClass, int cost)
        {
            ListViewItem item = new ListViewItem(date.ToString("yyyy/MM/dd HH:mm:ss"));
            item.SubItems.Add(inGate);
            item.SubItems.Add(outGate);
            item.SubItems.Add(vehicleClass);
            item.SubItems.Add(cost.ToString() + "円");
            listView1.Items.Add(item);
        }
    }
}
