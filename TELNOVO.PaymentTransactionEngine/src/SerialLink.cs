/*
 * Wraps SerialPort so the same calls work either through a real port or through a device file
 * opened directly, which Open falls back to on Mono when the port fails to open. In file mode a
 * background thread reads the file into the shared _pending buffer, and Read, BytesToRead and
 * DiscardInBuffer use that buffer under _pendingLock. On Mono the same thread raises DataReceived
 * while bytes wait; otherwise the base event is forwarded. The members hide rather than override,
 * so they apply only through a SerialLink reference.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// A SerialPort that also serves where Mono's System.IO.Ports falls short: Mono raises no
    /// DataReceived, so here a thread raises it when data waits; and Mono cannot open a
    /// pseudo-terminal as a serial port (setting its modem signals fails), so such a port is read
    /// and written as its device file, with the line settings it already has.
    /// </summary>
    internal class SerialLink : SerialPort
    {
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
        /// <summary>
        /// The event arguments have no public constructor, so the poll thread builds them through
        /// reflection.
        /// </summary>
        private static readonly ConstructorInfo DataReceivedArgs = typeof(SerialDataReceivedEventArgs).GetConstructor(
            BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(SerialData) }, null);

        private readonly object _pendingLock = new object();
        private Stream _deviceFile;
        private byte[] _pending = new byte[0];
        private Thread _pollThread;
        /// <summary>
        /// Volatile so the poll thread sees a close request without taking a lock.
        /// </summary>
        private volatile bool _closing;

        public new event SerialDataReceivedEventHandler DataReceived;

        public SerialLink()
        {
            // Forwards the base event so handlers on this class also receive it, with this object
            // as the sender.
            base.DataReceived += (sender, e) => RaiseDataReceived(e);
        }

        public new bool IsOpen { get { return _deviceFile != null || base.IsOpen; } }

        public new int BytesToRead
        {
            get
            {
                if (_deviceFile == null)
                    return base.BytesToRead;
                lock (_pendingLock)
                    return _pending.Length;
            }
        }

        public new void Open()
        {
            // Cleared so a port that was closed can be reopened and polled again.
            _closing = false;
            try
            {
                base.Open();
            }
            catch (IOException) when (IsMono)
            {
                // Only on Mono; on other runtimes the IOException propagates. PortName serves as
                // the file path, and a buffer size of 1 sends each write straight to the device.
                _deviceFile = new FileStream(PortName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1, false);
            }
            if (IsMono)
            {
                _pollThread = new Thread(Poll) { IsBackground = true, Name = "SerialLink " + PortName };
                _pollThread.Start();
            }
        }

        public new void Close()
        {
            // Set first so the poll loop stops and the error from its interrupted read is not
            // logged.
            _closing = true;
            if (_deviceFile != null)
            {
                _deviceFile.Dispose();
                _deviceFile = null;
            }
            else
                base.Close();
            // Waits at most 200 ms, and not at all when Close runs on the poll thread, for example
            // from a DataReceived handler.
            if (_pollThread != null && _pollThread != Thread.CurrentThread)
                _pollThread.Join(200);
        }

        public new int Read(byte[] buffer, int offset, int count)
        {
            // In file mode this never blocks: it returns what is buffered, up to count, and 0 when
            // nothing is. With 5 bytes pending and count 8 it returns 5 and empties the buffer;
            // with count 3 it returns 3 and keeps 2.
            if (_deviceFile == null)
                return base.Read(buffer, offset, count);
            lock (_pendingLock)
            {
                count = Math.Min(count, _pending.Length);
                Array.Copy(_pending, 0, buffer, offset, count);
                byte[] rest = new byte[_pending.Length - count];
                Array.Copy(_pending, count, rest, 0, rest.Length);
                _pending = rest;
                return count;
            }
        }

        public new void Write(byte[] buffer, int offset, int count)
        {
            // Copied once so a Close on another thread cannot set the field to null between the
            // test and the write.
            Stream deviceFile = _deviceFile;
            if (deviceFile == null)
            {
                base.Write(buffer, offset, count);
                return;
            }
            deviceFile.Write(buffer, offset, count);
            deviceFile.Flush();
        }

        public new void DiscardInBuffer()
        {
            if (_deviceFile == null)
                base.DiscardInBuffer();
            else
                lock (_pendingLock)
                    _pending = new byte[0];
        }

        public new void DiscardOutBuffer()
        {
            // In file mode every write is flushed at once, so nothing waits to be discarded.
            if (_deviceFile == null)
                base.DiscardOutBuffer();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _deviceFile != null)
                Close();
            base.Dispose(disposing);
        }

        private void Poll()
        {
            byte[] chunk = new byte[4096];
            try
            {
                while (!_closing)
                {
                    Stream deviceFile = _deviceFile;
                    if (deviceFile != null)
                    {
                        // Blocks until data arrives; a count of zero means the file has ended, and
                        // the thread stops and raises no more events.
                        int count = deviceFile.Read(chunk, 0, chunk.Length);
                        if (count <= 0)
                            return;
                        lock (_pendingLock)
                        {
                            byte[] pending = new byte[_pending.Length + count];
                            Array.Copy(_pending, pending, _pending.Length);
                            Array.Copy(chunk, 0, pending, _pending.Length, count);
                            _pending = pending;
                        }
                    }
                    // Raised on every 10 ms cycle for as long as unread bytes remain; any
                    // exception ends the thread.
                    if (BytesToRead > 0)
                        RaiseDataReceived((SerialDataReceivedEventArgs)DataReceivedArgs.Invoke(new object[] { SerialData.Chars }));
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                if (!_closing)
                    Console.WriteLine(DateTime.Now.TimeOfDay + " SerialLink " + PortName + ": " + ex.Message);
            }
        }

        private void RaiseDataReceived(SerialDataReceivedEventArgs e)
        {
            // Copied so that a handler removed in the meantime cannot leave a null reference to be
            // called.
            SerialDataReceivedEventHandler handler = DataReceived;
            if (handler != null)
                handler(this, e);
        }
    }
}
