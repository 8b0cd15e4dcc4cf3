// Stand-in for the vehicle's ETC unit, a device this machine lacks. It sits on the far end of a
// socat line and answers each frame that METC sends with the byte values of METC.cs's tables.
// Usage: mono ETCUnit.exe <port> <unit file>. The unit file holds the machine ID (16 hex digits),
// the class ID, the model name, the setup date (yyyyMMdd, or an empty line for none), then a line
// a trip record, newest first: entry gate group and number, exit gate group and number,
// yyyyMMddHHmmss, vehicle type 0 to 5, cost. A line typed on standard input sends one of the
// unit's own messages: insert, remove, carderror, error05, gatein, gateout, paid N, or send and
// hex bytes. Every frame received and sent is printed in hex.
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace ETCUnit
{
    static class Program
    {
        const string CommOpen = "FA", Ack = "02C04330", CheckCard = "01C6473044", ReadHist = "01C64C3132",
            ReadNext = "01C64D3133", MachineID = "01C6423038", ClassID = "01C64A3130", ModelName = "01C64B3131",
            SetUpDate = "01C6433039", GetPaidInfo = "01C6334639";
        const string CmdError = "02C1324633", HistAvail = "02C1374638", NoHist = "02C1354636", NoMore = "02C1384639",
            CardOK = "02CD014345", CardNG = "02CD004344";

        static SerialPort port = new SerialPort { ReadTimeout = 500 };
        static string[] unit;
        static string[] records;
        static bool cardIn;
        static bool histAvailSent;
        static int nextRecord;
        static int lastPaid;

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ETCUnit <port> <unit file>");
                return 2;
            }
            unit = File.ReadAllLines(args[1]);
            records = unit.Skip(4).Where(record => record.Trim() != "").ToArray();
            nextRecord = records.Length;
            port.PortName = args[0];
            port.DataReceived += Receive;
            port.Open();
            Console.WriteLine("ETC unit on " + args[0]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                switch (words[0])
                {
                    case "insert": cardIn = true; Send("01C2443036"); break;
                    case "remove": cardIn = false; Send("01C2453037"); break;
                    case "carderror": Send("01C2334635"); break;
                    case "error05": Send("01C2354637"); break;
                    case "gatein": Send("01C7613238"); break;
                    case "gateout": Send("01C7413038"); break;
                    case "paid":
                        lastPaid = int.Parse(words[1]);
                        Send("01C5" + Hex(lastPaid.ToString("D6")));
                        break;
                    case "send": Send(string.Concat(words.Skip(1))); break;
                    default: Console.WriteLine("unknown: " + line); break;
                }
            }
            port.Close();
            return 0;
        }

        static void Receive(object sender, SerialDataReceivedEventArgs e)
        {
            while (port.BytesToRead > 0)
            {
                StringBuilder frame = new StringBuilder();
                int d;
                try
                {
                    while ((d = port.ReadByte()) != 0x0D) frame.Append(d.ToString("X2"));
                }
                catch (TimeoutException) { Console.WriteLine("<- " + Spaced(frame.ToString()) + " (no 0D)"); return; }
                Console.WriteLine("<- " + Spaced(frame + "0D"));
                Answer(frame.ToString());
            }
        }

        static void Answer(string frame)
        {
            bool afterHistAvail = histAvailSent;
            histAvailSent = false;
            switch (frame)
            {
                case Ack: break;
                case CommOpen: Send("F0"); Send("01C2304632"); break;
                case MachineID: Send("02CB" + unit[0]); break;
                case ClassID: Send("02E1" + Hex(unit[1])); break;
                case ModelName: Send("02E2" + Hex(unit[2])); break;
                case SetUpDate: Send(unit[3].Trim() == "" ? CmdError : "02CC" + unit[3] + "00000000"); break;
                case CheckCard: Send(cardIn ? CardOK : CardNG); break;
                case ReadHist:
                    if (!cardIn || records.Length == 0) Send(NoHist);
                    else if (afterHistAvail) { SendRecord(0); nextRecord = 1; }
                    else { Send(HistAvail); histAvailSent = true; }
                    break;
                case ReadNext:
                    if (nextRecord < records.Length) SendRecord(nextRecord++);
                    else Send(NoMore);
                    break;
                case GetPaidInfo: Send("02C5" + Hex(lastPaid.ToString("D6"))); break;
                default: Send(CmdError); break;
            }
        }

        /// <summary>
        /// A History frame: 46 characters, '0' but for the fields at the offsets METC reads.
        /// </summary>
        static void SendRecord(int index)
        {
            string[] fields = records[index].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            char[] hist = new string('0', 46).ToCharArray();
            Put(hist, 4, int.Parse(fields[0]).ToString("D2"));
            Put(hist, 6, int.Parse(fields[1]).ToString("D3"));
            Put(hist, 13, int.Parse(fields[2]).ToString("D2"));
            Put(hist, 15, int.Parse(fields[3]).ToString("D3"));
            Put(hist, 18, fields[4]);
            Put(hist, 32, int.Parse(fields[5]).ToString("D3"));
            Put(hist, 35, int.Parse(fields[6]).ToString("D6"));
            Send("02E5" + Hex(new string(hist)));
        }

        static void Put(char[] hist, int offset, string field)
        {
            field.CopyTo(0, hist, offset, field.Length);
        }

        static string Hex(string ascii)
        {
            return string.Concat(Encoding.ASCII.GetBytes(ascii).Select(b => b.ToString("X2")));
        }

        static string Spaced(string hex)
        {
            return string.Join(" ", Enumerable.Range(0, hex.Length / 2).Select(i => hex.Substring(2 * i, 2)));
        }

        static void Send(string hex)
        {
            byte[] frame = new byte[hex.Length / 2 + 1];
            for (int i = 0; i < frame.Length - 1; i++) frame[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            frame[frame.Length - 1] = 0x0D;
            lock (port)
            {
                port.Write(frame, 0, frame.Length);
                Console.WriteLine("-> " + Spaced(hex + "0D"));
            }
        }
    }
}
