using System;
using System.IO.Ports;
using System.Threading;

namespace TELNOVO.PaymentTransactionEngine
{
	/// <summary>
	/// This implementation provides a comms mechanism for a 'Bluetooth' Serial Port device
	/// </summary>
	class DeviceCommsBluetooth : DeviceCommsBase, IDeviceComms
	{
		private SerialLink _outgoingCommPort;
		private SerialLink _incomingCommPort;

		/// <summary>
		/// Constructor
		/// </summary>
		public DeviceCommsBluetooth()
		{
		}

		/// <summary>
		/// Dispose of any resources allocated out-of-band, which is no-longer required
		/// </summary>
		public override void Dispose()
		{
			if (_incomingCommPort != null) _incomingCommPort.Dispose();
			if (_outgoingCommPort != null) _outgoingCommPort.Dispose();

			base.Dispose();
		}

		#region IDeviceComms Members

		/// <summary>
		/// Open the comms link for 'Bluetooth'.  
		/// A separate serial port exists for outgoing and incoming data.
		/// </summary>
		/// <param name="openParameters">The parameters required to open the comms link</param>
		public void Open(params object[] openParameters)
		{
			// Expected order: [0] outgoing port name, [1] incoming port name, [2] baud rate, [3]
			// data bits, [4] parity. All five are needed because the casts below index them
			// directly.
			if (openParameters == null || openParameters.Length < 5)
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.NO_COMM_PORT_SELECTED));

			//incoming
			_incomingCommPort = new SerialLink();
			// Attach a method to be called when there is data waiting in the port's buffer
			_incomingCommPort.DataReceived += this.CommPortReceiveDataEventHandler;
			// Attach a method to be called when an error occurs
			_incomingCommPort.ErrorReceived += this.CommPortErrorReceivedEventHandler;
			// Open the port for communications
			_incomingCommPort.PortName = (string)openParameters[1];
			// Both ports use the same baud rate, data bits and parity; only the port names differ.
			_incomingCommPort.BaudRate = (int)openParameters[2];
			_incomingCommPort.DataBits = (int)openParameters[3];
			_incomingCommPort.Parity = (Parity)openParameters[4];

			_incomingCommPort.Open();

			// The incoming port is opened and checked first; if it fails, the outgoing port is
			// never created.
			_isOpen = _incomingCommPort.IsOpen;
			if (!_isOpen)
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.COULD_NOT_OPEN_COMM_PORT));

			//outgoing
			_outgoingCommPort = new SerialLink();
			// Attach a method to be called when there is data waiting in the port's buffer
			_outgoingCommPort.DataReceived += this.CommPortReceiveDataEventHandler;
			// Attach a method to be called when an error occurs
			_outgoingCommPort.ErrorReceived += this.CommPortErrorReceivedEventHandler;
			// Open the port for communications
			_outgoingCommPort.PortName = (string)openParameters[0];
			_outgoingCommPort.BaudRate = (int)openParameters[2];
			_outgoingCommPort.DataBits = (int)openParameters[3];
			_outgoingCommPort.Parity = (Parity)openParameters[4];

			_outgoingCommPort.Open();

			// _isOpen ends up reflecting the outgoing port, and is only true when both ports
			// opened.
			_isOpen = _outgoingCommPort.IsOpen;
			if (!_isOpen)
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.COULD_NOT_OPEN_COMM_PORT));

			OnTraceEvent(TraceEventArgs.Mode.Hidden, "{Open}");
			Console.WriteLine(DateTime.Now.TimeOfDay + " DeviceCommsBluetooth: Open");

		}

		/// <summary>
		/// Close the comms link
		/// </summary>
		public void Close()
		{
			// Errors while closing are written to the console and not rethrown, so Close can be
			// called during cleanup without throwing.
			try
			{
				// Each port is checked for null and open state separately, so Close works after a
				// partial Open or when called twice.
				if (_incomingCommPort != null && _incomingCommPort.IsOpen)
				{
					// Clear the serial port buffer
					_incomingCommPort.DiscardInBuffer();
					_incomingCommPort.DiscardOutBuffer();

					//Detach the Comm Port event handlers
					_incomingCommPort.DataReceived -= this.CommPortReceiveDataEventHandler;
					_incomingCommPort.ErrorReceived -= this.CommPortErrorReceivedEventHandler;

					// Close the serial port
					_incomingCommPort.Close();
				}

				if (_outgoingCommPort != null && _outgoingCommPort.IsOpen)
				{
					// Clear the serial port buffer
					_outgoingCommPort.DiscardInBuffer();
					_outgoingCommPort.DiscardOutBuffer();

					//Detach the Comm Port event handlers
					_outgoingCommPort.DataReceived -= this.CommPortReceiveDataEventHandler;
					_outgoingCommPort.ErrorReceived -= this.CommPortErrorReceivedEventHandler;

					// Close the serial port
					_outgoingCommPort.Close();
				}

				// This is only reached if neither port threw while closing.
				_isOpen = false;
				OnTraceEvent(TraceEventArgs.Mode.Hidden, "{Close}");
			}
			catch (Exception ex)
			{
				Console.WriteLine("SERIAL PORT CLOSE EXCEPTION: " + ex.Message);
			}
			Console.WriteLine(DateTime.Now.TimeOfDay + " DeviceCommsBluetooth: Close");
		}

		/// <summary>
		/// Cancel an on-going receive operation
		/// </summary>
		public void Cancel()
		{
			// This only signals the event; the waiting Receive call sees it and throws
			// ReceiveCancelledException.
			_deviceCommEvents[(int)WaitEvent.ReceiveCancelled].Set();
		}

		/// <summary>
		/// Send Data to an port attacthed device
		/// </summary>
		/// <param name="data">Byte array containing data to send</param>
		/// <param name="length">Length of data to send</param>
		/// <param name="traceLabel">Sting to describe data in diagnostic trace</param>
		public int Send(byte[] data, int length, string traceLabel)
		{
			OnTraceEvent(TraceEventArgs.Mode.Send, traceLabel);
			// Writes go only to the outgoing port; Open must have succeeded first or
			// _outgoingCommPort is null.
			_outgoingCommPort.Write(data, 0, length);
			OnTraceEvent(TraceEventArgs.Mode.Send, data, length);

			Console.WriteLine(DateTime.Now.TimeOfDay + " DeviceCommsBluetooth: Send - " + length);
			// The requested length is returned as given; Write either sends it all or throws.
			return length;
		}

		/// <summary>
		/// Receive data from a port attached device.
		/// This methods blocks until data is sourced from the device, or the specified timeout occurs.
		/// </summary>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public byte[] Receive(double timeout)
		{
			// Any timer left from an earlier receive is stopped first so it cannot signal a
			// timeout into this wait.
			StopReceiveTimer();

			// Start Receive timer for charge success time out (where relevant)
			// note that a timeout value of zero is used to keep the receive 
			// open in the event of a tardy response
			if (timeout > 0)
				this.StartReceiveTimer(timeout);

			// WaitAny returns the lowest index among signalled events, so the order of WaitEvent
			// values decides which outcome wins when several are set at once.
			switch (WaitHandle.WaitAny(_deviceCommEvents, GetSystemTimeoutValue()))
			{
				// Data received from device
				case (int)WaitEvent.ReceiveCompleted:
					StopReceiveTimer();
					// The caller gets a copy of exactly the bytes received, so a later ClearBuffer
					// or receive does not change what was returned.
					byte[] rxdata = new byte[_receiveBufferLength];
					Array.Copy(_receiveBuffer, rxdata, _receiveBufferLength);
					return rxdata;

				// Timeout occured
				case (int)WaitEvent.ReceiveTimeout:
					StopReceiveTimer();
					throw new DeviceCommsBase.CommandTimeoutException();

				// Cancel Event triggered
				case (int)WaitEvent.ReceiveCancelled:
					StopReceiveTimer();
					throw new DeviceCommsBase.ReceiveCancelledException();

				// Error occured
				case (int)WaitEvent.ErrorReceived:
					StopReceiveTimer();
					throw new DeviceCommsBase.GeneralErrorException("DeviceCommsBluetooth Exception", _storedException);

				// System timeout triggered
				case WaitHandle.WaitTimeout:
					StopReceiveTimer();
					throw new DeviceCommsBase.SystemTimeoutException();

				// Default case - this should not happen
				default:
					StopReceiveTimer();
					throw new DeviceCommsBase.GeneralErrorException("DeviceCommsBluetooth Unhandled Condition");
			}
		}

		/// <summary>
		/// Clear any incoming data buffered from a device.
		/// </summary>
		public void ClearBuffer()
		{
			// Clear the port's buffer
			_incomingCommPort.DiscardInBuffer();

			// Clear the cached receive buffer
			Array.Clear(_receiveBuffer, 0, _receiveBuffer.Length);
			// Resetting the length makes the next data event fill the buffer from the start.
			_receiveBufferLength = 0;
		}

		#endregion

		// This delegate enables asynchronous error handling by the SerialPort Component.
		private void CommPortErrorReceivedEventHandler(object sender, SerialErrorReceivedEventArgs e)
		{
			Console.WriteLine(DateTime.Now.TimeOfDay + " DeviceCommsBluetooth: CommPortErrorReceivedEventHandler  - " + sender.ToString() + e.ToString());
			// The error is stored before the event is set so Receive can attach it to the
			// exception it throws.
			_storedException = new PTxCoreException("CommPortErrorReceivedEventHandler  - " + sender.ToString() + " - " + e.ToString());
			_deviceCommEvents[(int)WaitEvent.ErrorReceived].Set();
		}

		// This delegate enables asynchronous reception of data by the SerialPort Component.
		private void CommPortReceiveDataEventHandler(object sender, SerialDataReceivedEventArgs e)
		{
			// Both ports share this handler, so only character data from the incoming port is
			// collected; anything raised by the outgoing port is ignored.
			if (((SerialPort)sender == this._incomingCommPort) && _incomingCommPort.IsOpen && e.EventType == SerialData.Chars)
			{
				lock (_commsLock)
				{
					while(_incomingCommPort.IsOpen && _incomingCommPort.BytesToRead > 0)
					{
						// A full buffer is reported as an error rather than overwritten; bytes
						// still in the port stay unread.
						if (_receiveBufferLength >= ReceiveBufferMax)
						{
							Console.WriteLine(DateTime.Now.TimeOfDay + " DeviceCommsBluetooth: CommPortReceiveDataEventHandler - Buffer Overrun Condition");
							_storedException = new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.RECEIVE_BUFFER_OVERRUN));
							_deviceCommEvents[(int)WaitEvent.ErrorReceived].Set();
							break;
						}

						// Read data into temporary byte array
						_receiveBufferLength += _incomingCommPort.Read(_receiveBuffer, _receiveBufferLength, ReceiveBufferMax - _receiveBufferLength);
						Console.WriteLine(DateTime.Now.TimeOfDay + " DeviceCommsBluetooth: CommPortReceiveDataEventHandler - " + _receiveBufferLength);
						// The 75 ms pause lets more of a reply arrive before BytesToRead is
						// checked again, so a message split across several events is gathered into
						// one buffer before ReceiveCompleted is signalled.
						System.Threading.Thread.Sleep(75);
					}
					
					// Signal that a message has been received if any data is buffered
					if (_receiveBufferLength > 0)
						_deviceCommEvents[(int)WaitEvent.ReceiveCompleted].Set();
				}
			}
		}
	}
}
