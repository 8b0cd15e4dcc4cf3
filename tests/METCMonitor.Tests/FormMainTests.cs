using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace METCMonitor.Tests
{
    public class FormMainTests
    {
        /// <summary>
        /// A misspelt name makes GetField return null, so the test fails with a
        /// NullReferenceException rather than an assertion.
        /// </summary>
        static object Field(object form, string name)
        {
            return typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static object Call(object form, string name, params object[] args)
        {
            // Invoke wraps anything the handler throws in a TargetInvocationException.
            return typeof(FormMain).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>FormMain as Program makes it, shown from the folder that holds the gate table.</summary>
        static FormMain Start()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            FormMain form = new FormMain();
            // Show creates the window and raises Load, so FormMain_Load runs before any field is
            // read.
            form.Show();
            return form;
        }

        [Fact]
        public void StartListsThePseudoTerminalAndReadsTheGateTable()
        {
            using (UnitLine line = new UnitLine())
            using (FormMain form = Start())
            {
                DataTable ports = (DataTable)((ComboBox)Field(form, "comboBox1")).DataSource;
                Assert.Contains(line.Device, ports.Rows.Cast<DataRow>().Select(row => (string)row["DeviceID"]));
                Assert.Equal("東名高速 東京", Call(form, "GateCode2Name", 1, 101));
                // A code absent from the table comes back as its group and number joined by a
                // hyphen.
                Assert.Equal("9-999", Call(form, "GateCode2Name", 9, 999));
            }
        }

        [Fact]
        public void ConvertCSVtoDataTableSkipsARowWhoseFieldCountDiffers()
        {
            string path = Path.GetTempFileName();
            // Two data rows are bad: the second has five fields and the third has three, against
            // the header's four.
            File.WriteAllText(path, "区分,番号,道路名,料金所名\r\n1,101,東名高速,東京\r\n1,102,東名高速,東京,IC\r\n2,201,中央道\r\n", System.Text.Encoding.GetEncoding("Shift_JIS"));
            DataTable table = FormMain.ConvertCSVtoDataTable(path);
            File.Delete(path);
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("東京", table.Rows[0]["料金所名"]);
        }

        [Fact]
        public void ConnectFareCheckAndReconnectFillTheForm()
        {
            using (UnitLine line = new UnitLine(UnitLine.SampleUnit))
            using (FormMain form = Start())
            {
                ((ComboBox)Field(form, "comboBox1")).SelectedValue = line.Device;
                Call(form, "btn_Connect_Click", null, EventArgs.Empty);
                // The sample's sixteen hex digits, grouped as four, seven and five.
                Assert.Equal("0123-456789A-BCDEF", ((TextBox)Field(form, "tbMachineID")).Text);
                Assert.Equal("2014/06/11", ((TextBox)Field(form, "tb日付")).Text);

                line.Type("insert");
                UnitLine.Wait(() => ((Label)Field(form, "lbDisp")).Text == "カード挿入");
                Assert.Equal("カード挿入", ((Label)Field(form, "lbDisp")).Text);
                Call(form, "btnChkPaid_Click", null, EventArgs.Empty);
                // The newest record runs from 02 201 to 01 101 for 1850. Each gate code is shown
                // as road and booth after two ideographic spaces.
                Assert.Equal("自\u3000\u3000中央道 高井戸", ((Label)Field(form, "lbFrom")).Text);
                Assert.Equal("至\u3000\u3000東名高速 東京", ((Label)Field(form, "lbTo")).Text);
                Assert.Equal("1850円", ((Label)Field(form, "lbDisp")).Text);
                // A gate table that failed to load, as FormMain_Load leaves it, gives the codes.
                ((DataTable)Field(form, "dt_gatedb")).Reset();
                Call(form, "btnChkPaid_Click", null, EventArgs.Empty);
                Assert.Equal("至\u3000\u30001-101", ((Label)Field(form, "lbTo")).Text);

                // The button toggles: this click disconnects and clears the machine ID, the next
                // reconnects, and the last leaves the form disconnected before disposal.
                Call(form, "btn_Connect_Click", null, EventArgs.Empty);
                Assert.Equal("", ((TextBox)Field(form, "tbMachineID")).Text);
                Call(form, "btn_Connect_Click", null, EventArgs.Empty);
                Assert.Equal("ETC-1000", ((TextBox)Field(form, "tbModelName")).Text);
                Call(form, "btn_Connect_Click", null, EventArgs.Empty);
            }
        }
    }
}
