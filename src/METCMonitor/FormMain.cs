/*
 * Lets the user pick a serial port, connect through METC, and show the device's identity fields,
 * status events, stored history records and latest charge. FormMain_Load creates the METC
 * instance, subscribes metc_Event to it, and loads a gate CSV into dt_gatedb, which GateCode2Name
 * uses to turn gate code pairs into names. The history, check and charge buttons are enabled only
 * after OpenPort succeeds, and CloseConnection disables them again. ReadHistory and ReadNext run
 * synchronously on the UI thread. Progress and errors go to the single status label that the
 * constructor adds to statusStrip1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace METCMonitor
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Created in FormMain_Load rather than in the constructor; every handler below assumes it
        /// is non-null.
        /// </summary>
        private METC metc;
        /// <summary>
        /// One row per detected port. DeviceID is the value later passed to OpenPort, and Caption
        /// is the text the combo box shows.
        /// </summary>
        DataTable dt_comports = new DataTable();
        /// <summary>
        /// Starts with no columns and is replaced only if the CSV loads, so GateCode2Name can tell
        /// a failed load apart by its column count.
        /// </summary>
        DataTable dt_gatedb = new DataTable();
        /// <summary>
        /// Indexed by the numeric value of VehicleType in the history loop, so values 0 to 5 map to
        /// these labels in order.
        /// </summary>
        string[] klabel = new string[] { "不明", "普通", "大型", "特大", "中型", "軽二" };

        public FormMain()
        {
            // Must run first, because comboBox1 and statusStrip1 only exist after it.
            InitializeComponent();

            // コンボボックスCOMポート設定
            dt_comports.Columns.Add("DeviceID", typeof(string));
            dt_comports.Columns.Add("Caption", typeof(string));
            // Each port's Name becomes the bound value and its Description the displayed caption.
            List<COMPortInfo> ports = COMPortInfo.GetCOMPortsInfo();
            foreach (COMPortInfo info in ports)
            {
                DataRow dr = dt_comports.NewRow();
                dr["DeviceID"] = info.Name;
                dr["Caption"] = info.Description;
                dt_comports.Rows.Add(dr);
            }
            // Bound after the rows are filled. With no rows, SelectedValue stays null, and
            // btn_Connect_Click checks for that.
            this.comboBox1.DataSource = this.dt_comports;
            this.comboBox1.DisplayMember = "Caption";
            this.comboBox1.ValueMember = "DeviceID";
            // ステータスバーラベル設置
            this.statusStrip1.Items.Add(new ToolStripStatusLabel());
            // フォームタイトル
            this.Text = Application.ProductName + " 1.02";
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // METC初期化
            metc = new METC();
            // Subscribed before any port is opened, so events raised during OpenPort already reach
            // the form.
            metc.Event += new METC.METCEventHandler(metc_Event);
            //料金所データCSV読込
            string currentFolder = System.IO.Directory.GetCurrentDirectory();
            try
            {
                // The path is relative to the current working directory. On failure dt_gatedb
                // keeps its empty table and gates are shown as raw codes.
                dt_gatedb = ConvertCSVtoDataTable(currentFolder + "\\料金所番号.csv");
            }
            catch (Exception ex)
            {
                MessageBox.Show("料金所番号.csvが読み込めません。\r\r" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Matches PutEventMessage's parameters so Invoke can pass status and val through.
        /// </summary>
        private delegate void metc_eventdelegate(METC.ETCStatus status, int val);
        
        private void metc_Event(object sender, METC.ETCStatus status, int val)
        {
            // Only calls from another thread are forwarded. Invoke blocks the raising thread until
            // PutEventMessage has run on the UI thread.
            if (this.InvokeRequired)
                this.Invoke(new metc_eventdelegate(PutEventMessage), status, val);
        }

        private void PutEventMessage(METC.ETCStatus status, int val)
        {
            // Every event clears the three panel labels first, so a route shown by the charge
            // check disappears on the next event of any kind, including OnCard and NoCard.
            lbDisp.Text = "";
            lbFrom.Text = "";
            lbTo.Text = "";
            switch (status)
            {
                case METC.ETCStatus.UnKnownMessage: // 状態取得応答で未知コードを受信
                    // val packs two bytes. For example, 0x1234 is shown as "？ 12 - 34".
                    lbDisp.Text = "？ " + (val >> 8).ToString("X2") + " - " + (val & 0xFF).ToString("X2");
                    statusStrip1.Items[0].Text = "";
                    break;
                case METC.ETCStatus.TimeOut: // 受信タイムアウト
                    lbDisp.Text = "通信エラー";
                    break;
                case METC.ETCStatus.CardInsert: // 音声応答「カードを挿入して下さい」
                    lbDisp.Text = "カード挿入";
                    statusStrip1.Items[0].Text = "";
                    break;
                case METC.ETCStatus.CardError: // 音声応答「カードを確認して下さい」
                    lbDisp.Text = "カードエラー";
                    break;
                case METC.ETCStatus.Error05: //アクセス中エラーが発生しましたので、カードを再挿入して下さい		
                    lbDisp.Text = "エラー０５";
                    break;
                case METC.ETCStatus.CardRemove: // 音声応答「カードを抜いて下さい」
                    lbDisp.Text = "カードイジェクト";
                    break;
                case METC.ETCStatus.GateIn: //音声応答「ご依頼による入口通過です」音声応答「ゲートに予期せぬ進入は事故の原因となります。」
                    lbDisp.Text = "ゲート入口";
                    statusStrip1.Items[0].Text = "";
                    break;
                case METC.ETCStatus.GateOut: // 音声応答「ご依頼による出口通過です」音声応答「ゲートに予期せぬ進入は事故の原因となります。」
                    lbDisp.Text = "ゲート出口";
                    statusStrip1.Items[0].Text = "";
                    break;
                case METC.ETCStatus.Error01: //ゲートを閉じる(ぶつかる可能性あり)
                    lbDisp.Text = "！！カード確認！！";
                    statusStrip1.Items[0].Text = "";
                    break;
                case METC.ETCStatus.GateErr: //音声応答「ゲートを通過して下さい」
                    lbDisp.Text = "ゲート通過エラー";
                    statusStrip1.Items[0].Text = "";
                    break;
                case METC.ETCStatus.PaidInfo:
                    lbDisp.Text = "支払\u3000" + val.ToString() + "円";
                    statusStrip1.Items[0].Text = "";
                    break;
                case METC.ETCStatus.OnCard:
                    statusStrip1.Items[0].Text = "カードあり";
                    break;
                case METC.ETCStatus.NoCard:
                    statusStrip1.Items[0].Text = "カードなし";
                    break;
                case METC.ETCStatus.CmdError:
                    statusStrip1.Items[0].Text = "-";
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Works as a toggle. When the port is closed it opens it, otherwise it disconnects.
        /// </summary>
        private void btn_Connect_Click(object sender, EventArgs e)
        {
            if (metc.IsOpen == false)
            {
                if (comboBox1.SelectedValue == null)
                {
                    MessageBox.Show("通信ポートを指定して下さい", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                //ボタン無効
                this.comboBox1.Enabled = false;
                // Port selection and the connect button stay disabled while OpenPort blocks the UI
                // thread.
                this.btn_Connect.Enabled = false;
                // Only TimeOut counts as a failure. Any other status goes on to read the identity
                // fields from metc.
                if (metc.OpenPort(comboBox1.SelectedValue.ToString()) == METC.ETCStatus.TimeOut)
                {
                    this.statusStrip1.Items[0].Text = "通信エラー";                    
                    // Restores the disconnected state, which re-enables port selection and the
                    // connect button.
                    CloseConnection();
                    return;
                }
                else
                    this.statusStrip1.Items[0].Text = "";

                // 車載器ID表示
                this.tbMachineID.Text = metc.machineID;
                this.tbClassID.Text = metc.classID;
                this.tbModelName.Text = metc.modelName;
                this.tb日付.Text = metc.setupDate;

                //ボタン有効
                this.btn_Connect.Enabled = true;
                // From here the same button disconnects, because IsOpen is now true.
                this.btn_Connect.Text = "切断";
                this.btn_ShowHist.Enabled = true;
                this.btn_Check.Enabled = true;
                this.btnChkPaid.Enabled = true;
            }
            else
            {
                CloseConnection();
                return;
            }
        }

        /// <summary>
        /// Closes the port, re-enables port selection, disables the three device buttons and clears
        /// the identity boxes.
        /// </summary>
        void CloseConnection()
        {
            // ポート閉じる
            metc.ClosePort();
            this.comboBox1.Enabled = true;
            this.btn_Connect.Enabled = true;
            this.btn_Check.Enabled = false;
            this.btnChkPaid.Enabled = false;
            this.btn_ShowHist.Enabled = false;
            this.btn_Connect.Text = "接続";
            this.tbClassID.Text = "";
            this.tbMachineID.Text = "";
            this.tbModelName.Text = "";
            this.tb日付.Text = "";
        }

        private void btn_ShowHist_Click(object sender, EventArgs e)
        {
            // Records are added as they are read, and the dialog is shown only after the whole
            // loop finishes.
            FormHistory formhist = new FormHistory();
            // The device buttons are disabled during the read so a second request cannot be sent
            // while one is in progress, and the connect button so the port stays open. Every exit
            // path re-enables them.
            btn_Connect.Enabled = false;
            btn_ShowHist.Enabled = false;
            btn_Check.Enabled = false;
            btnChkPaid.Enabled = false;
            this.statusStrip1.Items[0].Text = "履歴の読込中...";
            // Forces a repaint now, because the UI thread stays busy with serial reads until the
            // loop ends.
            this.statusStrip1.Update();
            // 履歴読込
            METC.ETCStatus ret = METC.ETCStatus.History;
            // A HistAvail reply means a second ReadHistory call is needed to load the first
            // record. The loop below starts with that call's result and reads metc.HistoryData
            // directly.
            switch (metc.ReadHistory())
            { 
                case METC.ETCStatus.HistAvail:
                    ret = metc.ReadHistory();
                    break;
                case METC.ETCStatus.History:
                    break;
                case METC.ETCStatus.NoHist:
                    this.statusStrip1.Items[0].Text = "履歴がありません";
                    btn_Connect.Enabled = true;
                    btn_ShowHist.Enabled = true;
                    btn_Check.Enabled = true;
                    btnChkPaid.Enabled = true;
                    return;
                default:
                    this.statusStrip1.Items[0].Text = "読み込みエラー";
                    btn_Connect.Enabled = true;
                    btn_ShowHist.Enabled = true;
                    btn_Check.Enabled = true;
                    btnChkPaid.Enabled = true;
                    return;
            }
            //複数履歴対応
            int n = 1;
            // n counts the records for the progress text. The third record, for example, shows
            // "履歴の読込中...3".
            while (true)
            {
                // NoMore ends the loop normally. Any status other than History or NoMore aborts and
                // re-enables the buttons.
                if (ret == METC.ETCStatus.NoMore)
                {// 履歴なしの場合
                    break;
                }
                else if (ret == METC.ETCStatus.History)
                {// 履歴ありの場合
                    string g1 = GateCode2Name(metc.HistoryData.inGateGroup, metc.HistoryData.inGateNumber);
                    string g2 = GateCode2Name(metc.HistoryData.outGateGroup, metc.HistoryData.outGateNumber);
                    // The entry date, entry and exit gate names, vehicle type label and cost of
                    // the current record are copied into the history form.
                    formhist.AddHistory(metc.HistoryData.HistoryDate, g1, g2, klabel[(int)metc.HistoryData.VehicleType], metc.HistoryData.cost);
                    this.statusStrip1.Items[0].Text = "履歴の読込中..." + n.ToString();
                    this.statusStrip1.Update();
                    n++;
                    //次の履歴データ
                    ret = metc.ReadNext();
                }
                else
                {
                    this.statusStrip1.Items[0].Text = "読み込みエラー";
                    btn_Connect.Enabled = true;
                    btn_ShowHist.Enabled = true;
                    btn_Check.Enabled = true;
                    btnChkPaid.Enabled = true;
                    return;
                }
                // Lets the form handle pending messages between reads. The device and connect
                // buttons are still disabled, so they cannot start another request.
                Application.DoEvents();
            }
            this.statusStrip1.Items[0].Text = "読み込み終了";
            // Modal. Forms shown with ShowDialog are not disposed on close, so Dispose follows it.
            formhist.ShowDialog();
            formhist.Dispose();
            this.statusStrip1.Items[0].Text = "";
            btn_Connect.Enabled = true;
            btn_ShowHist.Enabled = true;
            btn_Check.Enabled = true;
            btnChkPaid.Enabled = true;
        }

        //料金所コードを名称に変換
        private string GateCode2Name(int group, int number)
        {
            string name;
            // The values are quoted because the CSV loader creates untyped string columns. The
            // gate file must have 区分, 番号, 道路名 and 料金所名 headers for the lookup to match. If a code
            // pair matches several rows, only the first row is used. A table that failed to load has
            // no columns, and every code is shown as it is.
            DataRow[] drs = new DataRow[0];
            if (dt_gatedb.Columns.Count != 0)
                drs = dt_gatedb.Select("[区分] = '" + group.ToString() + "' and [番号] = '" + number.ToString() + "'");
            // With a match the name is road plus gate. Without one, group 1 and number 23, for
            // example, become "1-23".
            if (drs.Length != 0)
                name = drs[0]["道路名"].ToString() + " " + drs[0]["料金所名"].ToString();
            else
                name = group.ToString() + "-" + number.ToString();
            return name;
        }

        private void btn_Check_Click(object sender, EventArgs e)
        {
            // The outcome of the call is not examined here.
            metc.CardCheck();
        }

        private void btnChkPaid_Click(object sender, EventArgs e)
        {
            // As in the history list, the connect button is disabled too so the port stays open.
            btn_Connect.Enabled = false;
            btn_ShowHist.Enabled = false;
            btn_Check.Enabled = false;
            btnChkPaid.Enabled = false;
            // 履歴読込
            METC.ETCStatus ret = metc.ReadHistory();
            // Only the first record read is used, and ReadNext is never called here.
            switch (ret)
            {
                case METC.ETCStatus.History:
                    break;
                case METC.ETCStatus.HistAvail:
                    // As in the history list, this result is kept, so only a History reply at the
                    // check below fills the route labels.
                    ret = metc.ReadHistory();
                    break;
                case METC.ETCStatus.NoHist:
                    this.statusStrip1.Items[0].Text = "履歴がありません";
                    btn_Connect.Enabled = true;
                    btn_ShowHist.Enabled = true;
                    btn_Check.Enabled = true;
                    btnChkPaid.Enabled = true;
                    return;
                default:
                    this.statusStrip1.Items[0].Text = "読み込みエラー";
                    btn_Connect.Enabled = true;
                    btn_ShowHist.Enabled = true;
                    btn_Check.Enabled = true;
                    btnChkPaid.Enabled = true;
                    return;
            }
            // If a record was read, the route and cost fill the panel, e.g. cost 850 shows "850円".
            // Any other result just re-enables the buttons with no message.
            if (ret == METC.ETCStatus.History)
            {// 履歴ありの場合
                this.lbFrom.Text = "自\u3000\u3000" + GateCode2Name(metc.HistoryData.inGateGroup, metc.HistoryData.inGateNumber);
                this.lbTo.Text = "至\u3000\u3000" + GateCode2Name(metc.HistoryData.outGateGroup, metc.HistoryData.outGateNumber);
                this.lbDisp.Text = metc.HistoryData.cost.ToString() + "円";
                this.statusStrip1.Items[0].Text = "";
            }
            btn_Connect.Enabled = true;
            btn_ShowHist.Enabled = true;
            btn_Check.Enabled = true;
            btnChkPaid.Enabled = true;
        }

        /// <summary>
        /// Reads a Shift_JIS file whose first line holds the column names. Fields are split at
        /// every comma with no quote handling, and all columns are created as strings.
        /// </summary>
        public static DataTable ConvertCSVtoDataTable(string strFilePath)
        {
            DataTable dt = new DataTable();
            using (StreamReader sr = new StreamReader(strFilePath, Encoding.GetEncoding("Shift_JIS")))
            {
                //1行目を列名として取得する
                string[] colData = sr.ReadLine().Split(new char[] { ',' });
                foreach (string col in colData)
                {
                    dt.Columns.Add(col);
                }

                while (!sr.EndOfStream)
                {
                    string[] rowData = sr.ReadLine().Split(new char[] { ',' });
                    DataRow dr = dt.NewRow();
                    // Lines whose field count differs from the header are skipped. With four
                    // header columns, for example, a five-field line is dropped.
                    if (rowData.Length == colData.Length)
                    {
                        for (int i = 0; i < colData.Length; i++)
                        {
                            dr[i] = rowData[i];
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }
            return dt;
        }

    }
}
