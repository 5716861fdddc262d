using System;
using System.IO.Ports;
using System.Linq;
using System.Timers;
using ValleTor.PCGauger.Source.Communication;
using ValleTor.PCGauger.Source.Enums;
using ValleTor.PCGauger.Source.GaugerEventArgs;

namespace ValleTor.PCGauger.Source.Tools
{
    /// <summary>
    /// Pings the gauge after every quiet second: searches the port, reads the firmware version and
    /// reports the connection state. BeginSend pauses the ping and a reply resumes it.
    /// </summary>
    public static class GaugerTools
    {
        #region Fields

        private static readonly Timer pingTimer = new Timer(1000);
        private static string fwVersion = string.Empty;
        private static GaugerConnectionState gaugerConnectionState = GaugerConnectionState.Disconnected;

        #endregion
        #region Constructors

        static GaugerTools()
        {
            pingTimer.AutoReset = false;
            pingTimer.Elapsed += new ElapsedEventHandler(pingTimer_Elapsed);
        }

        #endregion
        #region Functions

        public static void StartPing()
        {
            pingTimer.Start();
        }

        public static void PausePing()
        {
            pingTimer.Stop();
        }

        public static void ResumePing()
        {
            pingTimer.Start();
        }

        public static bool CheckPortExists(string portName)
        {
            return AvailablePorts.Contains(portName);
        }

        #endregion
        #region Properties

        public static string[] AvailablePorts { get { return SerialPort.GetPortNames(); } }

        public static string FWVersion { get { return fwVersion; } set { fwVersion = value; } }

        /// <summary>
        /// The state of the last ping. A change raises ConnectionStatusChanged.
        /// </summary>
        public static GaugerConnectionState GaugerConnectionState
        {
            get { return gaugerConnectionState; }
            private set
            {
                if (gaugerConnectionState == value)
                    return;

                gaugerConnectionState = value;
                if (ConnectionStatusChanged != null)
                    ConnectionStatusChanged(null, new ConnectionStatusChangedEventArgs(value));
            }
        }

        #endregion
        #region Events

        public static event EventHandler<PingResultEventArgs> PingResult;
        public static event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;

        #endregion
        #region Methods

        private static void pingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // SearchForAvailablePort keeps an old version when the port is gone.
            FWVersion = string.Empty;

            if (!GaugerMessage.SearchForAvailablePort())
                GaugerConnectionState = GaugerConnectionState.Disconnected;
            else if (FWVersion.StartsWith("BL"))
                GaugerConnectionState = GaugerConnectionState.BootLoader;
            else
                GaugerConnectionState = GaugerConnectionState.Connected;

            if (PingResult != null)
                PingResult(null, new PingResultEventArgs(GaugerConnectionState, FWVersion));

            // The ping's own Send paused the timer, and a missing reply would leave it paused.
            pingTimer.Start();
        }

        #endregion
    }
}
