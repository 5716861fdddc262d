/*
 * Event argument classes whose values are set in their constructors and only read afterwards. They
 * carry a ping result with the connection state and firmware version, a new connection status, or
 * a parsed gauge reply.
 */
using System;
using ValleTor.PCGauger.Source.Communication;
using ValleTor.PCGauger.Source.Enums;

namespace ValleTor.PCGauger.Source.GaugerEventArgs
{
	/// <summary>
	/// Passes both the state found by a ping and the firmware version text reported alongside it.
	/// </summary>
	public class PingResultEventArgs : EventArgs
	{
		private GaugerConnectionState state;
		private string fwVersion;

		public PingResultEventArgs(GaugerConnectionState state, string fwVersion)
		{
			this.state = state;
            this.fwVersion = fwVersion;
		}

		public GaugerConnectionState State { get { return state; } }
        public string FWVersion { get { return fwVersion; } }
    }

	/// <summary>
	/// Holds only the state the connection has changed to.
	/// </summary>
	public class ConnectionStatusChangedEventArgs : EventArgs
	{
		private GaugerConnectionState newStatus;

		public ConnectionStatusChangedEventArgs(GaugerConnectionState newStatus)
		{
			this.newStatus = newStatus;
		}

		public GaugerConnectionState NewStatus { get { return newStatus; } }
	}

	/// <summary>
	/// Carries a parsed reply of the gauge, fixed at construction.
	/// </summary>
	public class MessageResponseEventArgs : EventArgs
	{
		private GaugerResponse response;

		public MessageResponseEventArgs(GaugerResponse response)
		{
			this.response = response;
		}

		public GaugerResponse Response { get { return response; } }
	}
}
