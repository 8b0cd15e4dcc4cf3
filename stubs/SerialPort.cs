// Stand-in for System.IO.Ports.SerialPort, for Linux: Mono's SerialPort cannot open a
// pseudo-terminal and never raises DataReceived. It opens PortName as a file, a pseudo-terminal
// made by socat, and holds only the members that METC and the ETC unit stand-in call. The line
// settings are kept and do not reach the device.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.IO.Ports
{
    public class SerialPort
    {
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake Handshake { get; set; }
        public Parity Parity { get; set; }
        public string NewLine { get; set; }
        public int ReadTimeout { get; set; }
        public string PortName { get; set; }

        /// <summary>
        /// Raised on a thread of its own, one call at a time, while received bytes wait to be read.
        /// </summary>
        public event SerialDataReceivedEventHandler DataReceived;

        volatile FileStream stream;
        readonly Queue<byte> received = new Queue<byte>();

        public bool IsOpen { get { return stream != null; } }

        public void Open()
        {
            FileStream opened = new FileStream(PortName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            lock (received) received.Clear();
            stream = opened;
            new Thread(Receive) { IsBackground = true }.Start(opened);
            new Thread(Raise) { IsBackground = true }.Start(opened);
        }

        /// <summary>
        /// Returns at once: the receiving thread closes the file when it sees that its stream is no
        /// longer the open one, so Close never waits for a DataReceived handler.
        /// </summary>
        public void Close()
        {
            stream = null;
            lock (received) Monitor.PulseAll(received);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
            stream.Flush();
        }

        public int BytesToRead
        {
            get { lock (received) return received.Count; }
        }

        public int ReadByte()
        {
            lock (received)
            {
                DateTime end = DateTime.Now.AddMilliseconds(ReadTimeout);
                while (received.Count == 0)
                {
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero) throw new TimeoutException();
                    Monitor.Wait(received, left);
                }
                return received.Dequeue();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        static extern int poll(ref PollFd fds, uint nfds, int timeout);

        /// <summary>
        /// Waits for input with poll(2), a tenth of a second at a time, so that a closed port stops
        /// reading before the next Open: a blocking read would take the next connection's bytes.
        /// </summary>
        void Receive(object state)
        {
            FileStream own = (FileStream)state;
            PollFd pollfd = new PollFd { fd = own.SafeFileHandle.DangerousGetHandle().ToInt32(), events = 1 };
            byte[] buffer = new byte[256];
            try
            {
                while (stream == own)
                {
                    if (poll(ref pollfd, 1, 100) <= 0 || stream != own) continue;
                    int n = own.Read(buffer, 0, buffer.Length);
                    if (n <= 0) break;
                    lock (received)
                    {
                        for (int i = 0; i < n; i++) received.Enqueue(buffer[i]);
                        Monitor.PulseAll(received);
                    }
                }
            }
            catch (IOException) { }
            own.Close();
        }

        void Raise(object state)
        {
            while (stream == state)
            {
                lock (received)
                {
                    if (received.Count == 0) Monitor.Wait(received, 100);
                    if (received.Count == 0) continue;
                }
                SerialDataReceivedEventHandler handler = DataReceived;
                if (handler != null) handler(this, null);
            }
        }
    }
}
