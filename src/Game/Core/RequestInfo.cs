/*
 * Holds the state of one hangar request between its creation and its reply or timeout. That state
 * is the number that matches the reply, the action id, the serialized body until it is sent, the
 * callbacks, the sent flag, and a stopwatch that starts on construction. HangarClient reads
 * ElapsedTime to expire requests and resets the watch when a queued request is finally sent.
 */
using System;
using System.Diagnostics;
using BattleMechs.Client;
using ExitGames.Client.Photon;

namespace Game.Core
{
	public class RequestInfo
	{
		public bool RequireSession { get; private set; }

		public int requestNumber{get; private set; }
		public string requestId{get; private set; }
		public Action<OperationResponse> successCallback{get; private set;}
		public ErrorCallback failCallback{get; private set;}

		public byte[] sendData{get; set;}

		public bool isSended{get; set;}

		private Stopwatch _stopwatch;

		public RequestInfo(int requestNumber, string requestId, byte[] sendData, bool requireSession,
			Action<OperationResponse> successCallback, ErrorCallback failCallback)
		{
			this.requestNumber = requestNumber;
			this.requestId = requestId;
			this.sendData = sendData;
			// Null callbacks are replaced with empty lambdas, so invoking them never needs a null
			// check.
			this.successCallback = successCallback ?? (response => { });
			this.failCallback = failCallback ?? ((code, error, message) => { });
			RequireSession = requireSession;

			isSended = false;
			_stopwatch = new Stopwatch();
			_stopwatch.Start();
		}

		/// <summary>
		/// Milliseconds since construction or the last ResetWatch. After StopWatch the value stays
		/// frozen.
		/// </summary>
		public long ElapsedTime()
		{
			return _stopwatch.ElapsedMilliseconds;
		}

		public void StopWatch()
		{
			_stopwatch.Stop();
		}

		public void ResetWatch()
		{
			_stopwatch.Reset();
			_stopwatch.Start();
		}
	}
}
