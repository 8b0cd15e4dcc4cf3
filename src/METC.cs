/*
 * Talks to an ETC unit over a serial port using fixed byte frames, and lists the machine's serial
 * ports through WMI. Caller-facing METC methods write a command and then poll, pumping UI
 * messages, until one of two things happens: the receive handler on the serial thread sorts a
 * reply into the shared LastReceivedFrame field, or a one-second timer counts the shared timeout
 * field down to zero. OpenPort must succeed first: it opens the log and the port, waits for the
 * link, then reads machine ID, class ID, model name and setup date in that order. Received frames
 * also fill public fields, HistoryData and LastCost, and raise Event. COMPortInfo uses
 * ProcessConnection to build the WMI scope for its port query.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;
using System.IO;

/// <summary>
/// Only one request can be waited on at a time, because every wait watches the single
/// LastReceivedFrame field and the single timeout counter.
/// </summary>
public class METC
{
    /// <summary>
    /// Serves as the return value of the request methods, the status passed to Event and the kind
    /// of the last frame classified; TimeOut covers both an expired wait and a failed serial read.
    /// </summary>
    public enum ETCStatus
    {
        HeartBeat,
        CommOK,
        Permit,
        CmdError,
        CardError,
        Error05,
        CardInsert,
        CardRemove,
        GateOut,
        GateIn,
        GateErr,
        Antenna,
        Error01,
        Alive,
        HistAvail,
        NoMore,
        NoCard,
        OnCard,
        MachineID,
        ClassID,
        ModelName,
        SetupDate,
        History,
        HistoryAsync,
        PaidInfo,
        PaidInfoNA,
        NoHist,
        FrameError,
        TimeOut,
        UnKnownMessage,
        /// <summary>
        /// Marks that no frame has been classified since a request was sent; OpenPort also returns
        /// it on success.
        /// </summary>
        Null
    }

    /// <summary>
    /// val is LastCost for PaidInfo and PaidInfoNA, the frame's second and third bytes combined for
    /// UnKnownMessage, and 0 otherwise.
    /// </summary>
    public delegate void METCEventHandler(object sender, ETCStatus status, int val);
    /// <summary>
    /// Raised both from the serial receive thread and from OpenPort on the caller's thread, so a
    /// handler that touches UI controls must marshal its calls.
    /// </summary>
    public event METCEventHandler Event;

    /// <summary>
    /// These four strings are filled by the receive handler when the matching reply arrives and
    /// stay null until then.
    /// </summary>
    public string machineID;
    public string classID;
    public string modelName;
    public string setupDate;

    /// <summary>
    /// Holds the cost parsed from the last paid-info frame, or 0 when its digits did not parse.
    /// </summary>
    public int LastCost;

    /// <summary>
    /// One instance is overwritten in place by each history frame, so a caller must copy the values
    /// before asking for the next record.
    /// </summary>
    public ETCHistoryData HistoryData;

    SerialPort serial;
    /// <summary>
    /// Set only after a frame starting with 0x01 has been handled and acknowledged; ClosePort
    /// clears it.
    /// </summary>
    volatile bool LinkUP = false;
    /// <summary>
    /// Counts seconds through timer_Elapsed; a value of 3 gives a wait of about two to three
    /// seconds, since the first tick can fall anywhere in the first second.
    /// </summary>
    volatile int timeout = 0;
    /// <summary>
    /// Written by the serial thread and read by the waiting loops, hence volatile.
    /// </summary>
    volatile ETCStatus LastReceivedFrame;
    System.Timers.Timer timer;
    StreamWriter logfile;

    // ETC<->HOST

    byte[] bt_RES_HeartBeat = { 0x55, 0x0D };

    // HOST->ETC
    byte[] bt_CMD_CommOpen = { 0xFA, 0x0D };

    // ETC->HOST
    byte[] bt_RES_CommOK = { 0xF0, 0x0D };

    // ETC[MES]->HOST
    byte[] bt_MES_Permit = { 0x01, 0xC2, 0x30, 0x46, 0x32, 0x0D };
    byte[] bt_MES_CardError = { 0x01, 0xC2, 0x33, 0x46, 0x35, 0x0D };
    byte[] bt_MES_Error05 = { 0x01, 0xC2, 0x35, 0x46, 0x37, 0x0D };
    byte[] bt_MES_CardInsert = { 0x01, 0xC2, 0x44, 0x30, 0x36, 0x0D };
    byte[] bt_MES_CardRemove = { 0x01, 0xC2, 0x45, 0x30, 0x37, 0x0D };
    byte[] bt_MES_GateOut = { 0x01, 0xC7, 0x41, 0x30, 0x38, 0x0D };
    byte[] bt_MES_GateIn = { 0x01, 0xC7, 0x61, 0x32, 0x38, 0x0D };
    /// <summary>
    /// The FRMH arrays are headers matched on two bytes only. The fixed message arrays are matched
    /// on five bytes, which is everything but the closing 0x0D.
    /// </summary>
    byte[] bt_FRMH_PaidInfo = { 0x01, 0xc5 };

    // HOST->ETC[ACK]
    byte[] bt_CMD_ACK = { 0x02, 0xC0, 0x43, 0x30, 0x0D };

    // HOST[MES]->ETC
    byte[] bt_CMD_Alive = { 0x01, 0xC6, 0x31, 0x46, 0x37, 0x0D };

    // ETC[ALIVE]->HOST
    byte[] bt_RES_Alive = { 0x02, 0xC2, 0x30, 0x46, 0x32, 0x0D };

    // HOST->ETC
    byte[] bt_CMD_CheckCard = { 0x01, 0xC6, 0x47, 0x30, 0x44, 0x0D };

    // ETC->Host
    byte[] bt_RES_CardNG = { 0x02, 0xCD, 0x00, 0x43, 0x44, 0x0D };
    byte[] bt_RES_CardOK = { 0x02, 0xCD, 0x01, 0x43, 0x45, 0x0D };

    // HOST->ETC
    byte[] bt_CMD_ReadHist = { 0x01, 0xC6, 0x4C, 0x31, 0x32, 0x0D };

    // ETC->HOST
    byte[] bt_RES_HistAvail = { 0x02, 0xC1, 0x37, 0x46, 0x38, 0x0D };
    byte[] bt_RES_NoHist = { 0x02, 0xC1, 0x35, 0x46, 0x36, 0x0D };
    byte[] bt_MES_CmdError = { 0x02, 0xC1, 0x32, 0x46, 0x33, 0x0D };

    // HOST->ETC
    byte[] bt_CMD_ReadNext = { 0x01, 0xC6, 0x4D, 0x31, 0x33, 0x0D };

    // ETC->HOST
    byte[] bt_RES_NoMore = { 0x02, 0xC1, 0x38, 0x46, 0x39, 0x0D };

    // ETC->HOST
    byte[] bt_FRMH_History = { 0x02, 0xE5 };

    // HOST->ETC
    byte[] bt_CMD_MachineID = { 0x01, 0xC6, 0x42, 0x30, 0x38, 0x0D };

    // ETC->HOST
    byte[] bt_FRMH_MachineID = { 0x02, 0xCB };

    // HOST->ETC
    byte[] bt_CMD_ClassID = { 0x01, 0xC6, 0x4A, 0x31, 0x30, 0x0D };

    // ETC->HOST
    byte[] bt_FRMH_ClassID = { 0x02, 0xE1 };

    // HOST->ETC
    byte[] bt_CMD_ModelName = { 0x01, 0xC6, 0x4B, 0x31, 0x31, 0x0D };

    // ETC->HOST
    byte[] bt_FRMH_ModelName = { 0x02, 0xE2 };

    // HOST->ETC
    byte[] bt_CMD_SetUpDate = { 0x01, 0xC6, 0x43, 0x30, 0x39, 0x0D };

    // ETC->HOST
    byte[] bt_FRMH_SetUpDate = { 0x02, 0xCC };

    // HOST[MES]->ETC
    byte[] bt_CMD_GetPaidInfo = {0x01,0xc6,0x33,0x46,0x39,0x0D};

    // ETC->HOST
    byte[] bt_FRMH_PaidInfoNA = {0x02,0xc5};
    byte[] bt_FRMH_History2 = {0x01, 0xc4 };

    enum VehicleType
    {
        UnKnown,
        Standard,
        Large,
        SuperLarge,
        Midium,
        Small
    }

    /// <summary>
    /// The port settings must match the unit: 19200 baud, 8 data bits, even parity, one stop bit,
    /// no handshake. ReadTimeout bounds each byte wait in the receive loop. The timer is created
    /// here but first started by OpenPort.
    /// </summary>
    public METC()
    {
        HistoryData = new ETCHistoryData();
        serial = new SerialPort();
        serial.BaudRate = 19200;
        serial.DataBits = 8;
        serial.StopBits = StopBits.One;
        serial.Handshake = Handshake.None;
        serial.Parity = Parity.Even;
        serial.NewLine = "\r";
        serial.ReadTimeout = 500;
        serial.DataReceived += new SerialDataReceivedEventHandler(serial_DataReceived);

        timer = new System.Timers.Timer(1000);
        timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
    }

    public bool IsOpen { get { return serial.IsOpen; } }

    /// <summary>
    /// Must run on the UI thread, because it pumps messages with DoEvents while it polls. Returns
    /// Null on success and TimeOut for any failure, including a port that will not open. The log
    /// file is opened before the port, so it is open even when the method fails. Each line reaches
    /// the file as it is written, so a window closed while connected keeps its log.
    /// </summary>
    public ETCStatus OpenPort(string port)
    {
        // The log is opened in append mode, so earlier sessions stay in the file.
        logfile = new StreamWriter("METCMonitor.log", true);
        logfile.AutoFlush = true;
        serial.PortName = port;
        try { serial.Open(); }
        catch { return ETCStatus.TimeOut; }
        // Send CommOpen
        serial.Write(bt_CMD_CommOpen, 0, bt_CMD_CommOpen.Length);
        // Start 1-sec timer
        timer.Enabled = true;
        // The countdown is set after the timer starts, and each stage below resets it, so each
        // reply gets its own window.
        timeout = 3;

        // ETC signals LinkUP
        while (!LinkUP)
        {
            // LinkUP comes only from a 0x01 frame, so a CommOK reply by itself does not end this
            // wait.
            if (timeout == 0) return ETCStatus.TimeOut;
            System.Windows.Forms.Application.DoEvents(); 
        }

        // Send machineID request
        serial.Write(bt_CMD_MachineID, 0, bt_CMD_MachineID.Length);
        timeout = 3;
        
        // Wait for machineID
        while (LastReceivedFrame != ETCStatus.MachineID)
        {
            if (timeout == 0) return ETCStatus.TimeOut;
            System.Windows.Forms.Application.DoEvents(); 
        }
        if ( Event != null ) Event(this, ETCStatus.MachineID, 0);

        // Send ClassID request
        serial.Write(bt_CMD_ClassID, 0, bt_CMD_ClassID.Length);
        timeout = 3;
        // Wait for classID
        while (LastReceivedFrame != ETCStatus.ClassID)
        {
            if (timeout == 0) return ETCStatus.TimeOut;
            System.Windows.Forms.Application.DoEvents(); 
        }
        if ( Event != null ) Event(this, ETCStatus.ClassID, 0);

        // Send ModelName request
        serial.Write(bt_CMD_ModelName, 0, bt_CMD_ModelName.Length);
        timeout = 3;
        
        // Wait for modelName
        while (LastReceivedFrame != ETCStatus.ModelName)
        {
            if (timeout == 0) return ETCStatus.TimeOut;
            System.Windows.Forms.Application.DoEvents();
        }
        if ( Event != null ) Event(this, ETCStatus.ModelName, 0);

        // Send Setup date.
        serial.Write(bt_CMD_SetUpDate, 0, bt_CMD_SetUpDate.Length);
        timeout = 3;

        // Wait for date with timeout.
        while ((LastReceivedFrame != ETCStatus.SetupDate) && (LastReceivedFrame != ETCStatus.CmdError))
        {
            // This stage also ends on CmdError. The event then reports CmdError, yet the method
            // still returns Null.
            if (timeout == 0) return ETCStatus.TimeOut;
            System.Windows.Forms.Application.DoEvents(); 
        }
        if ( Event != null ) Event(this, LastReceivedFrame, 0);

        return ETCStatus.Null;
    }

    public void ClosePort()
    {
        serial.Close();
        // Clearing LinkUP makes the next OpenPort wait for a fresh link frame.
        LinkUP = false;
        timer.Enabled = true;
        logfile.Close();
    }

    private void timer_Elapsed(object sender, EventArgs e)
    {
        // Runs on a thread-pool thread and stops at 0, so a waiting loop keeps seeing 0 until a
        // request resets it.
        if ( timeout > 0 ) timeout--;
    }

    private void serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        // SerialPort raises this on a secondary thread. The outer loop handles every complete
        // frame already buffered, so several frames can be processed in one call.
        SerialPort port = (SerialPort)sender;
        // The buffer is reused for each frame in this call, so bytes not overwritten by a shorter
        // frame keep earlier values.
        byte[] bytestr = new byte[64];

        while ( port.BytesToRead > 0 )
        {
            int d;
            int p = 0;

            // Any exception from ReadByte, such as the 500 ms read timeout in the middle of a
            // frame, raises TimeOut and ends the whole call. The bytes read so far are dropped and
            // not logged.
            try
            {
                while ((d = port.ReadByte()) != 0x0d)
                {
                    bytestr[p++] = (byte)d;
                    // After 64 bytes with no 0x0D, writing restarts at index 0 and the frame is
                    // read on until its terminator. The later bytes overwrite the start of the
                    // buffer.
                    if (p >= bytestr.Length) { p = 0; if ( Event != null ) Event( this, ETCStatus.FrameError, 0); }
                }
            }
            catch { if (  Event != null ) Event(this, ETCStatus.TimeOut, 0); return; }

            // The terminator is put back so patterns that end in 0x0D can match and the log shows
            // the whole frame. p is at most 63 here, so it fits.
            bytestr[p++] = 0x0d;

            // For debug.
            string hex = "";
            string tag = "";
            // Builds lowercase hex for the log; the bytes 0x55 0x0D give "55 0d ".
            for (int i = 0; i < p; i++) hex += bytestr[i].ToString("x2") + " ";

            // Frames starting with 0x01 are messages from the unit. Each one, matched or not, is
            // acknowledged and marks the link up.
            if (bytestr[0] == 0x01)  // 64 FRAME
            {
                // Permit only updates LastReceivedFrame and raises no event.
                if (ByteComp(bytestr, bt_MES_Permit, 5))
                {   // Permit
                    LastReceivedFrame = ETCStatus.Permit;
                    tag = "[PRMT]";

                }
                else if (ByteComp(bytestr, bt_MES_CardError, 5))
                {   // Wrong card
                    LastReceivedFrame = ETCStatus.CardError;
                    tag = "[CERR]";
                    if ( Event != null ) Event(this, LastReceivedFrame, 0);
                }
                else if (ByteComp(bytestr, bt_MES_Error05, 5))
                {   // error 05
                    LastReceivedFrame = ETCStatus.Error05;
                    tag = "[ERR5]";
                    if ( Event != null ) Event(this, LastReceivedFrame, 0);
                }
                else if (ByteComp(bytestr, bt_MES_CardInsert, 5))
                {   // Card Insert
                    LastReceivedFrame = ETCStatus.CardInsert;
                    tag = "[CINS]";
                    if ( Event != null ) Event(this, LastReceivedFrame, 0);
                }
                else if (ByteComp(bytestr, bt_MES_CardRemove, 5))
                {   // Card Removed
                    LastReceivedFrame = ETCStatus.CardRemove;
                    tag = "[CREM]";
                    if ( Event != null ) Event(this, LastReceivedFrame, 0);
                }
                else if (ByteComp(bytestr, bt_MES_GateOut, 5))
                {   // Gate Out
                    LastReceivedFrame = ETCStatus.GateOut;
                    tag = "[GOUT]";
                    if ( Event != null ) Event(this, LastReceivedFrame, 0);
                }
                else if (ByteComp(bytestr, bt_MES_GateIn, 5))
                {   // Gate In
                    LastReceivedFrame = ETCStatus.GateIn;
                    tag = "[GTIN]";
                    if ( Event != null ) Event(this, LastReceivedFrame,0);
                }
                else if (ByteComp(bytestr, bt_FRMH_PaidInfo, 2))
                {   // Cost info after gate-out
                    // The cost is six ASCII digits in bytes 2..7. For example, "001250" gives
                    // 1250. Data that is not a number gives PaidInfoNA and a LastCost of 0.
                    string str = Encoding.ASCII.GetString(bytestr, 2, 6);
                    if (int.TryParse(str, out LastCost)) LastReceivedFrame = ETCStatus.PaidInfo;
                    else LastReceivedFrame = ETCStatus.PaidInfoNA;
                    tag = "[PAID]";
                    if ( Event != null ) Event(this, LastReceivedFrame, LastCost);
                }
                else
                {   // Others
                    LastReceivedFrame = ETCStatus.UnKnownMessage;
                    tag = "[????]";
                    // For a frame starting 01 C9 41, val is (0xC9 << 8) + 0x41 = 51456 + 65 =
                    // 51521.
                    if ( Event != null ) Event(this, LastReceivedFrame, (bytestr[1] << 8) + bytestr[2]);
                }
                // The ACK goes out from the serial thread right after classification, before the
                // log line is written.
                port.Write(bt_CMD_ACK, 0, bt_CMD_ACK.Length);
                LinkUP = true;
            }
            else if (bytestr[0] == 0x02) // 128 FRAME
            {
                // Frames starting with 0x02 are not acknowledged. One that matches no pattern
                // leaves LastReceivedFrame unchanged, so a waiting request keeps waiting.
                if (ByteComp(bytestr, bt_FRMH_MachineID, 2))
                {   // MachineID
                    string mid = "";
                    for (int i = 2; i < 10; i++) mid += bytestr[i].ToString("X2");
                    // Bytes 2 to 9 become 16 hex digits grouped 4-7-5. For example, digits
                    // 0123456789ABCDEF give 0123-456789A-BCDEF.
                    machineID = mid.Substring(0, 4) + "-" + mid.Substring(4, 7) + "-" + mid.Substring(11, 5);
                    LastReceivedFrame = ETCStatus.MachineID;
                    tag = "[MAID]";
                }
                else if (ByteComp(bytestr, bt_FRMH_ClassID, 2))
                {   // ClassID
                    classID = "";
                    // Each byte becomes one char by its numeric value, with no text decoding.
                    for (int i = 2; i < 6; i++) classID += (char)bytestr[i];
                    LastReceivedFrame = ETCStatus.ClassID;
                    tag = "[CLID]";
                }
                else if (ByteComp(bytestr, bt_FRMH_ModelName, 2))
                {   // ModelName
                    modelName = "";
                    for (int i = 2; i < 10; i++) modelName += (char)bytestr[i];
                    LastReceivedFrame = ETCStatus.ModelName;
                    tag = "[NAME]";
                }
                else if (ByteComp(bytestr, bt_FRMH_SetUpDate, 2))
                {   // Setup date
                    string sid = "";
                    for (int i = 2; i < 10; i++) sid += bytestr[i].ToString("X2");
                    // Each byte prints as two hex digits, so decimal-coded bytes read as decimal
                    // digits (0x12 gives "12"). Only the first eight digits are used, as
                    // four-two-two digits joined with slashes.
                    setupDate = sid.Substring(0, 4) + "/" + sid.Substring(4, 2) + "/" + sid.Substring(6, 2);
                    LastReceivedFrame = ETCStatus.SetupDate;
                    tag = "[SDTE]";
                }
                else if (ByteComp(bytestr, bt_FRMH_History, 2))
                {   // Log
                    string hist = "";
                    // The string holds 46 chars, and hist index i is frame byte i + 2.
                    for (int i = 2; i < 48; i++) hist += (char)bytestr[i];
                    // Fields are decimal digits at fixed positions. A non-digit throws
                    // FormatException, which nothing in this handler catches, so HistoryData is
                    // left partly updated and LastReceivedFrame is unchanged.
                    HistoryData.inGateGroup = Convert.ToInt32(hist.Substring(4,2));
                    HistoryData.inGateNumber = Convert.ToInt32(hist.Substring(6,3));
                    HistoryData.outGateGroup = Convert.ToInt32(hist.Substring(13,2));
                    HistoryData.outGateNumber = Convert.ToInt32(hist.Substring(15,3));
                    // 2014 06 11 07 21 23
                    HistoryData.HistoryDate = Convert.ToDateTime(hist.Substring(18, 4) + "/" + hist.Substring(22, 2) + "/" + hist.Substring(24, 2) + " " + hist.Substring(26, 2) + ":" + hist.Substring(28, 2) + ":" + hist.Substring(30, 2));
                    // A three-digit code is cast straight to the enum. Codes 0 to 5 map in
                    // declared order; any other number stays an unnamed enum value.
                    HistoryData.VehicleType = (ETCHistoryData.ETCVehicleType)Convert.ToInt32(hist.Substring(32, 3));
                    HistoryData.cost = Convert.ToInt32(hist.Substring(35, 6));
                    // No event is raised for a history record; ReadHistory or ReadNext returns
                    // History to the caller.
                    LastReceivedFrame = ETCStatus.History;
                    tag = "[HIST]";
                }
                else if (ByteComp(bytestr, bt_RES_HistAvail, 5))
                {   // History Available
                    LastReceivedFrame = ETCStatus.HistAvail;
                    tag = "[HAVL]";
                }
                else if (ByteComp(bytestr, bt_RES_NoMore, 5))
                {   // No more history
                    LastReceivedFrame = ETCStatus.NoMore;
                    tag = "[NOMO]";
                }
                else if (ByteComp(bytestr, bt_RES_NoHist, 5))
                {   // No history
                    LastReceivedFrame = ETCStatus.NoHist;
                    tag = "[NHIS]";
                }
                else if (ByteComp(bytestr, bt_RES_CardNG, 5))
                {   // No card on gate
                    LastReceivedFrame = ETCStatus.NoCard;
                    tag = "[NOCD]";
                    if ( Event != null ) Event(this, LastReceivedFrame, 0);
                }
                else if (ByteComp(bytestr, bt_RES_CardOK, 5))
                {   // Card on gate
                    LastReceivedFrame = ETCStatus.OnCard;
                    tag = "[ONCD]";
                    if ( Event != null ) Event(this, LastReceivedFrame, 0);
                }
                else if (ByteComp(bytestr, bt_MES_CmdError, 5))
                {   // Command error
                    LastReceivedFrame = ETCStatus.CmdError;
                    tag = "[UNKN]";
                    if ( Event != null ) Event(this, LastReceivedFrame, 0);
                }
                else if (ByteComp(bytestr, bt_FRMH_PaidInfoNA, 2))
                {
                    // This 0x02 form is parsed the same way as the 0x01 form.
                    string str = Encoding.ASCII.GetString(bytestr, 2, 6);
                    if (int.TryParse(str, out LastCost)) LastReceivedFrame = ETCStatus.PaidInfo;
                    else LastReceivedFrame = ETCStatus.PaidInfoNA;
                    tag = "[PAID]";
                    if ( Event != null ) Event(this, LastReceivedFrame, LastCost);

                }
            }
            else
            {   // A5, ACK for 64 bytes
                // These patterns include the 0x0D, so only one-byte frames match. Any other frame
                // is still logged, with an empty tag, and leaves LastReceivedFrame unchanged.
                if (ByteComp(bytestr, bt_RES_HeartBeat, 2))
                {   // Heart Beat "U"
                    LastReceivedFrame = ETCStatus.HeartBeat;
                    tag = "[HART]";
                }
                else if (ByteComp(bytestr, bt_RES_CommOK, 2))
                {   // Comm Ok
                    LastReceivedFrame = ETCStatus.CommOK;
                    tag = "[COOK]";
                }
            }
            // Every complete frame is logged, whether or not it was recognised.
            logfile.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + tag + " " + hex);
        }
    }

    /// <summary>
    /// Returns true when the first l bytes of both arrays are equal. l must not exceed either
    /// length; l of 0 gives true.
    /// </summary>
    private bool ByteComp(byte[] a, byte[] b, int l)
    {
        for (int i = 0; i < l; i++) if (a[i] != b[i]) return false;
        return true;
    }

    /// <summary>
    /// Returns the first frame the handler classifies after the command goes out. This can be
    /// HistAvail, NoHist or History, but also a heartbeat or any message the unit sends unasked.
    /// </summary>
    public ETCStatus ReadHistory()
    {
        // Resetting first is needed; otherwise a value left from an earlier frame would end the
        // wait at once.
        LastReceivedFrame = ETCStatus.Null;
        serial.Write(bt_CMD_ReadHist, 0, bt_CMD_ReadHist.Length);
        timeout = 3;

        while (LastReceivedFrame == ETCStatus.Null)
        {
            if (timeout == 0) return ETCStatus.TimeOut;
            System.Windows.Forms.Application.DoEvents(); 
        }
        return LastReceivedFrame;
    }

    /// <summary>
    /// Asks whether a card is in the unit and normally receives OnCard or NoCard; any earlier
    /// classified frame wins the same way as in ReadHistory.
    /// </summary>
    public ETCStatus CardCheck()
    {
        LastReceivedFrame = ETCStatus.Null;
        serial.Write(bt_CMD_CheckCard, 0, bt_CMD_CheckCard.Length);
        timeout = 3;
        while (LastReceivedFrame == ETCStatus.Null)
        {
            if (timeout == 0) return ETCStatus.TimeOut;
            System.Windows.Forms.Application.DoEvents(); 
        }
        return LastReceivedFrame;
    }

    /// <summary>
    /// Requests the next history record; the reply shows up as History, which fills HistoryData, or
    /// NoMore.
    /// </summary>
    public ETCStatus ReadNext()
    {
        LastReceivedFrame = ETCStatus.Null;
        serial.Write(bt_CMD_ReadNext, 0, bt_CMD_ReadNext.Length);
        timeout = 3;
        while (LastReceivedFrame == ETCStatus.Null)
        {
            if (timeout == 0) return ETCStatus.TimeOut;
            System.Windows.Forms.Application.DoEvents(); 
        }
        return LastReceivedFrame;
    }

    /// <summary>
    /// Requests the paid amount; a reply sets LastCost and ends the wait as PaidInfo or PaidInfoNA.
    /// </summary>
    public ETCStatus GetPaidInfo()
    {
        LastReceivedFrame = ETCStatus.Null;
        serial.Write(bt_CMD_GetPaidInfo, 0, bt_CMD_GetPaidInfo.Length);
        timeout = 3;
        while (LastReceivedFrame == ETCStatus.Null)
        {
            if (timeout == 0) return ETCStatus.TimeOut;
            System.Windows.Forms.Application.DoEvents(); 
        }
        return LastReceivedFrame;
    }
}

/// <summary>
/// Holds one history record as decoded by METC's receive handler; the defaults stand until a frame
/// has been parsed.
/// </summary>
public class ETCHistoryData
{
    /// <summary>
    /// The declared order gives the numeric codes 0 to 5 that the vehicle field of a history frame
    /// is cast to.
    /// </summary>
    public enum ETCVehicleType
    {
        UnKnown,
        Standard,
        Large,
        SuperLarge,
        Midium,
        Small
    }

    public DateTime HistoryDate;
    public int inGateGroup = 0;
    public int inGateNumber = 0;
    public int outGateGroup = 0;
    public int outGateNumber = 0;
    public ETCVehicleType VehicleType = ETCVehicleType.UnKnown;
    public int cost = 0;
}

class ProcessConnection
{
    public static ConnectionOptions ProcessConnectionOptions()
    {
        ConnectionOptions options = new ConnectionOptions();
        // Impersonate with privileges enabled lets the query run under the caller's own identity
        // and rights.
        options.Impersonation = ImpersonationLevel.Impersonate;
        options.Authentication = AuthenticationLevel.Default;
        options.EnablePrivileges = true;
        return options;
    }

    public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path)
    {
        ManagementScope connectScope = new ManagementScope();
        // For machine PC1 and path \root\cimv2, the scope path becomes \\PC1\root\cimv2.
        connectScope.Path = new ManagementPath(@"\\" + machineName + path);
        connectScope.Options = options;
        // Connect throws if the namespace cannot be reached, so the scope is returned only when
        // connected.
        connectScope.Connect();
        return connectScope;
    }
}

/// <summary>
/// One serial port as WMI's Win32_SerialPort lists it: Name is its DeviceID and Description its
/// Caption.
/// </summary>
public class COMPortInfo
{
    public string Name { get; set; }
    public string Description { get; set; }

    /// <summary>
    /// Queries the local machine only and returns an empty list when no serial port is reported.
    /// </summary>
    public static List<COMPortInfo> GetCOMPortsInfo()
    {
        List<COMPortInfo> comPortInfoList = new List<COMPortInfo>();
        ConnectionOptions options = ProcessConnection.ProcessConnectionOptions();
        ManagementScope connectionScope = ProcessConnection.ConnectionScope(Environment.MachineName, options, @"\root\cimv2");
        ManagementObjectSearcher comPortSearcher = new ManagementObjectSearcher(connectionScope, new ObjectQuery("SELECT * FROM Win32_SerialPort"));
        foreach (ManagementObject obj in comPortSearcher.Get())
        {
            COMPortInfo comPortInfo = new COMPortInfo();
            comPortInfo.Name = obj["DeviceID"].ToString();
            comPortInfo.Description = obj["Caption"].ToString();
            comPortInfoList.Add(comPortInfo);
        }
        return comPortInfoList;
    }
}
