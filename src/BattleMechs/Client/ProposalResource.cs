/*
 * Client calls for proposals: one fetches the active set and the other all of them, and both
 * deliver the same AllProposalsMessage type.
 */
using System;
using Game.Core;
using BattleMechs.Client.Message;

namespace BattleMechs.Client
{
	public class ProposalResource : AbstractResource
	{
		public ProposalResource() : base("proposal")
		{
			
		}

		public Holder Active(Action<AllProposalsMessage> action, ErrorCallback onError)
		{
			return DoGet("active", action, onError);
		}

		public Holder All(Action<AllProposalsMessage> action, ErrorCallback onError)
		{
			return DoGet("all", action, onError);
		}
	}
}
