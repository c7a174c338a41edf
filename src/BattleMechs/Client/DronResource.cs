/*
 * Reads the active Dron info with a single GET to "active" and hands the resulting
 * AllDronsInfoMessage to the callback.
 */
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Reports;
using BattleMechs.Client.Messages;
using System;
using Game.Core;


namespace BattleMechs.Client
{
	public class DronResource : AbstractResource
	{
		public DronResource() : base("dron")
		{
		}
		
		public Holder Active(Action<AllDronsInfoMessage> action, ErrorCallback onError) 
		{
			return DoGet("active", action, onError);
		}
	}
}
