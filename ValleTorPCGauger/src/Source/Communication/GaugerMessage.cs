using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using ValleTor.PCGauger.Config;
using ValleTor.PCGauger.Source.Enums;
using ValleTor.PCGauger.Source.GaugerEventArgs;
using ValleTor.PCGauger.Source.Tools;

namespace ValleTor.PCGauger.Source.Communication
{
    /// <summary>
    /// Static, process-wide access to one shared serial port. Send polls lastResponse, which
    /// port_DataReceived fills on the serial port's receive thread.
    /// </summary>
    public static class GaugerMessage
    {
        private const int headerSize = 8;
        private const int bufferSize = 32;
        #region Fields

        /// <summary>
        /// Send waits up to 3 seconds for a matching reply.
        /// </summary>
        private static readonly TimeSpan timeout = new TimeSpan(0, 0, 0, 3);
        /// <summary>
        /// These 27 bytes of 0xFF are sent before every frame. They are not part of the CRC or the
        /// byte count.
        /// </summary>
        private static readonly byte[] messagePrefix = {
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            0xff};
        private static readonly byte[] messageSync = { 0xa5, 0xa5 };
        private static SerialPort port;
        private static byte[] inputData = new byte[0];
        private static byte[] outputData = new byte[0];
        private static GaugerResponse lastResponse;
        /// <summary>
        /// Received bytes that make no whole frame yet; the rest of the frame is appended to them.
        /// </summary>
        private static readonly List<byte> receivedData = new List<byte>();

        //exceptions of this class are thrown 
        // in the PortOpenThread and PortDisposeAndOpenThread methods,
        // the threads are dynamically created and also
        // dynamically destroyed, therfore i need 
        // a dynamically expandable place 
        // to store exceptions, no matter which thread
        //
        //please see the OpenPort() method for further informations
        private static Dictionary<int, Exception> portOpenExceptions =
            new Dictionary<int, Exception>();

        #endregion
        #region Constructors

        static GaugerMessage()
        {
            // The PortName setter creates the port from the stored setting and tries to open it.
            PortName = Settings.Get("PortName").ToUpper();
        }

        #endregion
        #region Functions

        public static bool SearchForAvailablePort()
        {
            GaugerResponse response;

            // The configured port is tried first. If it answers with a firmware version, the
            // search stops there.
            if (PortName != string.Empty)
            {
                if (GaugerTools.CheckPortExists(PortName))
                {
                    // Forced, because the connection state may still be Disconnected while
                    // searching.
                    response = Send(OpCodes.BL_GET_SW_VER_CMD, null, true);
                    var version = response == null ? string.Empty : response.ToString();
                    if (version.Contains("\0"))
                        version = version.Replace("\0", " ");

                    GaugerTools.FWVersion = version;
                }
               
                if(GaugerTools.FWVersion != string.Empty)
                    return true;
            }
            // Setting PortName replaces and reopens the port. On success the first port that
            // answers stays selected.
            foreach (string port in GaugerTools.AvailablePorts)
            {
                PortName = port;
                if (GaugerTools.CheckPortExists(PortName))
                {
                    response = Send(OpCodes.BL_GET_SW_VER_CMD, null, true);
                    GaugerTools.FWVersion = response == null ? string.Empty : response.ToString();
                }
                if (GaugerTools.FWVersion != string.Empty)
                    return true;
            }

            return false;
        }

        public static void ResetPort()
        {
            try
            {
                port.Close();
                port.Dispose();
            }
            catch
            {

            }

            GC.ReRegisterForFinalize(port);
        }
        /// <summary>
        /// Close comes before Open because SerialPort.Open throws on an already open port. The
        /// exception is stored rather than thrown, since an unhandled exception on this thread
        /// would end the process.
        /// </summary>
        public static void PortOpenThread()
        {
            // An entry left by a timed-out thread whose id this thread now reuses is stale.
            lock (portOpenExceptions) portOpenExceptions.Remove(Thread.CurrentThread.ManagedThreadId);
            try
            {
                port.Close();
                port.Open();
            }
            catch (Exception ex)
            {
                lock (portOpenExceptions)
                    portOpenExceptions[Thread.CurrentThread.ManagedThreadId] = ex;
            }
        }
        private static void PortDisposeAndOpenThread()
        {
            lock (portOpenExceptions) portOpenExceptions.Remove(Thread.CurrentThread.ManagedThreadId);
            try
            {
                port.Dispose();
                port.Close();
                port.Open();
            }
            catch (Exception ex)
            {
                lock (portOpenExceptions)
                    portOpenExceptions[Thread.CurrentThread.ManagedThreadId] = ex;
            }
        }
        /// <summary>
        /// Each open attempt gets 500 ms, so a hanging port costs about one second before "Could
        /// not open port" is thrown.
        /// </summary>
        internal static void OpenPort()
        {
            //opening the port runs in a thread,
            //so we can use the Join function with a timeout,
            //bevor we do anything with the port again
            Thread openPortThread = new Thread(PortOpenThread);
            openPortThread.Start();

            //wait for thread to finish
            bool joinResult = openPortThread.Join(500);

            //if opening the port did not finish in time,
            //we dispose it an reopen
            if (!joinResult)
            {
                openPortThread = new Thread(PortDisposeAndOpenThread);
                openPortThread.Start();
                joinResult = openPortThread.Join(500);
            }
            //if dispose and reopen also returns false, trow an exception
            if (!joinResult)
            {
                throw new Exception("Could not open port");
            }
            //check if exceptions for thread with id 'ThreadId' exists,
            //if yes throw it, we maybe catch it in the try/catch
            //where the OpenPort() call was
            lock (portOpenExceptions)
                if (portOpenExceptions.ContainsKey(openPortThread.ManagedThreadId))
                {
                    //get the exception
                    Exception exception =
                        portOpenExceptions[openPortThread.ManagedThreadId];
                    //remove exception from dictionary
                    portOpenExceptions.Remove(openPortThread.ManagedThreadId);

                    throw exception;
                }
        }
        #endregion
        #region Properties

        /// <summary>
        /// This is the Port on which the communication posts. 
        /// </summary>
        public static string PortName
        {
            get
            {
                // Falls back to the stored setting when no port has been created yet.
                try
                {
                    return port.PortName;
                }
                catch
                {
                    return Settings.Get("PortName").ToUpper();
                }
            }
            set
            {
                // The old port is closed and disposed before a new instance replaces it. Handlers
                // are attached to each new instance.
                if (port != null)
                {
                    port.Close();
                    port.Dispose();
                }

                // 8 data bits, no parity, one stop bit, at the configured baud rate.
                port = new SerialPort(value, Settings.Get<int>("BaudRate"));
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;
                port.ErrorReceived += new SerialErrorReceivedEventHandler(port_ErrorReceived);
                port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
                try
                {
                    // An open failure is ignored here. OpenPort reopens the port before every
                    // send.
                    port.Open();
                }
                catch
                {
                    
                }

            }
        }

        /// <summary>
        /// Neither getter ever returns null.
        /// </summary>
        public static byte[] OutputData { get { return outputData ?? new byte[0]; } set { outputData = value; } }
        public static byte[] InputData { get { return inputData ?? new byte[0]; } }

        #endregion
        #region Events

        public static event EventHandler<MessageResponseEventArgs> MessageResponse;
        #endregion
        #region Methods

        /// <summary>
        /// Frame layout: A5 A5, opcode, byte count (8 + payload), CRC, payload, with the 0xFF
        /// prefix in front. For example, a 4-byte payload gives a count of 12 and 39 bytes written.
        /// </summary>
        private static byte[] BuildOutputData(OpCodes opCode, byte[] data)
        {
            if (data == null)
                data = new byte[0];

            List<byte> outputData = new List<byte>();

            outputData.AddRange(messageSync);
            outputData.AddRange(BitConverter.GetBytes((ushort)opCode));
            outputData.AddRange(BitConverter.GetBytes((UInt16)(headerSize + data.Length)));

            // The CRC is computed with these two bytes still zero, then stored low byte first at
            // offsets 6 and 7.
            outputData.AddRange(new byte[2]);
            outputData.AddRange(data);

            var checksum = CRCTools.GetCrc16(outputData.ToArray(), 0);

            //update checksum in array
            outputData[6] = (byte)(checksum & 0xFF);
            outputData[7] = (byte)((checksum & 0xFF00) >> 8);

            // The prefix is inserted only after the CRC, so it stays outside the checksum.
            outputData.InsertRange(0, messagePrefix);

            Trace.WriteLine("---------------------- MESSAGE ---------------------");
            Trace.WriteLine("data length: " + data.Length);
            Trace.WriteLine("data content: " + BitConverter.ToString(data));
            Trace.WriteLine("data ByteCount: " + outputData.Count);
            Trace.WriteLine("data OpCode: " + opCode);
            Trace.WriteLine("---------------------- MESSAGE ---------------------");

            return outputData.ToArray();
        }

        /// <summary>
        /// Begins a command with OpCode
        /// </summary>
        public static void BeginSend(OpCodes opCode)
        {
            BeginSend(opCode, null);
        }

        public static void BeginSend(OpCodes opCode, byte[] data)
        {
            BeginSend(opCode, data, false);
        }

        /// <summary>
        /// Returns silently when disconnected without force, or when the port cannot be opened.
        /// ResumePing is called only once a response arrives.
        /// </summary>
        public static void BeginSend(OpCodes opCode, byte[] data, bool force)
        {
            if (GaugerTools.GaugerConnectionState == GaugerConnectionState.Disconnected && force == false)
            {
                Trace.WriteLine("Cant send command while not connected: " + opCode);
                return;
            }

            //just to be sure it will not be triggered while we send
            GaugerTools.PausePing();

            byte[] message = BuildOutputData(opCode, data);
            // A reply to an earlier send is no answer to this one.
            lastResponse = null;

            try
            {
                OpenPort();
            }
            catch (Exception)
            {
                return;
            }

            // Stale bytes in the driver buffers and in receivedData are dropped, so only data
            // arriving after this write is read.
            port.DiscardInBuffer();
            port.DiscardOutBuffer();
            receivedData.Clear();

            port.Write(message, 0, message.Length);
        }

        /// <summary>
        /// Sends the command to the module and waits for the answer. This can time out if the module does not respond.
        /// Use the BeginSend-Command to send data without waiting.
        /// </summary>
        public static GaugerResponse Send(OpCodes opCode)
        {
            return Send(opCode, null);
        }

        /// <summary>
        /// Sends the command to the module and waits for the answer. This can time out if the module does not respond.
        /// Use the BeginSend-Command to send data without waiting.
        /// </summary>
        public static GaugerResponse Send(OpCodes opCode, object data)
        {
            return Send(opCode, data, false);
        }

        /// <summary>
        /// Sends the command to the module and waits for the answer. This can time out if the module does not respond.
        /// Use the BeginSend-Command to send data without waiting.
        /// </summary>
        public static GaugerResponse Send(OpCodes opCode, object data, bool force)
        {
            if (GaugerTools.GaugerConnectionState == GaugerConnectionState.Disconnected && force == false)
            {
                Trace.WriteLine("Cant send command while not connected: " + opCode);
                return null;
            }

            // Throws for unsupported payload types before anything is sent.
            byte[] buffer = ObjectToBytes(data);

            BeginSend(opCode, buffer, force);

            // Polls every 10 ms until the deadline. A non-matching response stays in lastResponse
            // until a later one or the next send replaces it.
            DateTime deadline = DateTime.Now.Add(timeout);

            while (DateTime.Now < deadline)
            {
                // Mono's SerialPort never raises DataReceived on Linux, so waiting bytes are read here.
                if (Environment.OSVersion.Platform == PlatformID.Unix && port.IsOpen && port.BytesToRead > 0)
                    port_DataReceived(port, null);
                if (lastResponse != null && lastResponse.IsResponse(opCode))
                {
                    GaugerResponse response = lastResponse;
                    lastResponse = null;
                    return response;
                }
                Thread.Sleep(10);
            }

            return null;
        }

        /// <summary>
        /// Null gives an empty array, and arrays are flattened element by element. Enums use their
        /// underlying type. Byte order is BitConverter's, so on x86 (UInt16)0x1234 gives 34 12.
        /// Other types, such as string or decimal, throw.
        /// </summary>
        public static byte[] ObjectToBytes(object data)
        {
            if (data == null)
                return new byte[0];

            if (data is Array)
            {
                var bytes = new List<byte>();
                foreach (var element in (Array)data)
                    bytes.AddRange(ObjectToBytes(element));

                return bytes.ToArray();
            }
            
            var type = data.GetType();
            var fullName = type.FullName;
            // This holds exactly for enum types.
            if (type.BaseType == typeof(Enum))
                fullName = Enum.GetUnderlyingType(type).FullName;

            switch (fullName)
            {
                case "System.Int16":
                    return BitConverter.GetBytes((Int16)data);
                case "System.Int32":
                    return BitConverter.GetBytes((Int32)data);
                case "System.Int64":
                    return BitConverter.GetBytes((Int64)data);
                case "System.UInt16":
                    return BitConverter.GetBytes((UInt16)data);
                case "System.UInt32":
                    return BitConverter.GetBytes((UInt32)data);
                case "System.UInt64":
                    return BitConverter.GetBytes((UInt64)data);
                case "System.Boolean":
                    return BitConverter.GetBytes((bool)data);
                case "System.Char":
                    return BitConverter.GetBytes((char)data);
                case "System.Double":
                    return BitConverter.GetBytes((double)data);
                case "System.Single":
                    return BitConverter.GetBytes((float)data);

                case "System.Byte":
                    return new Byte[] { (Byte)data };
            }

            throw new Exception("Problem converting " + fullName + " to byte[]");
        }

        private static void port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
        }
        /// <summary>
        /// Raised on a thread other than the UI thread. Reads in 32-byte chunks and parses after
        /// each chunk while the driver still holds bytes; a partial frame waits in receivedData.
        /// </summary>
        private static void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                bool repeat;
                do
                {
                    byte[] data = new byte[bufferSize];
                    var read = port.Read(data, 0, bufferSize);
                    Trace.WriteLine("Read from port buffer: " + BitConverter.ToString(data, 0, read));
                    receivedData.AddRange(data);
                    // Trims the unused tail of the chunk. For example, read = 10 removes the last
                    // 22 bytes.
                    if (read < bufferSize)        
                    {
                        //remove zeros at the end 
                        var removeCount = bufferSize - read;
                        receivedData.RemoveRange(receivedData.Count - removeCount, removeCount);
                    }

                    //parse received data to see if we could create a response out of it;
                    //the response gets deleted from the received data and the rest still resists there
                    
                    GaugerResponse response = GaugerResponse.BuildResponse(receivedData);

                    // Several frames within one chunk are dispatched in arrival order.
                    while (response != null)
                    {
                        OnMessageResponse(response);
                        response = GaugerResponse.BuildResponse(receivedData);
                    }

                    // Stops on a zero-byte read or an empty driver buffer.
                    repeat = read > 0 && port.BytesToRead > 0;
                    //this parsing has to be done if we have data in the port buffer and we still try to parse last data package 

                    //if we had done much work in the pc we could get "Operation has been attempted on an invalid object (port closed)"
                } while (repeat);
            }
            catch
            {
            }
        }
        #endregion
        #region Triggers

        /// <summary>
        /// Runs on the receive thread, so handlers touching Windows Forms controls must marshal to
        /// the UI thread. The event is raised with a null sender.
        /// </summary>
        private static void OnMessageResponse(GaugerResponse response)
        {
            if (response == null)
                throw new Exception("No Response");

            lastResponse = response;

            if (MessageResponse != null)
                MessageResponse(null, new MessageResponseEventArgs(response));

            GaugerTools.ResumePing();
        }
        #endregion
    }
}
