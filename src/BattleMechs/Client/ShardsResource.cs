/*
 * Sells shards by posting an IdWithLong to shard/sell and lists shard info from shard/list,
 * passing the replies to the callbacks through the base DoPost and DoGet.
 */
using System;
using BattleMechs.Client.Message;
using Game.Core;

namespace BattleMechs.Client
{
    public class ShardsResource : AbstractResource
    {
		public ShardsResource()
			: base("shard")
		{
		}

        public Holder SellShards(IdWithLong input, Action<SellResponse> onSuccess, ErrorCallback onError)
        {
            return DoPost("sell", input, onSuccess, onError);
        }

        public Holder GetInfos(Action<ShardsInfoMessage> onSuccess, ErrorCallback onError)
        {
            return DoGet("list", onSuccess, onError);
        }

    }
}
