/*
 * Signal carrying the shard info, purchase source and completion callback.
 */
namespace MVCS.Controller {
	using System;
	using strange.extensions.signal.impl;
	using Game.Shards;

	public class CollectShardedEntitySignal : Signal<ShardEntityMapInfo, string, Action> {
	}
}
