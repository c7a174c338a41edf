/*
 * Immutable pair naming a gacha container and the happening that holds it. ShowLotteryGachaCommand
 * uses both ids for lookup.
 */
namespace MVCS.Controller {
	public class LotteryContainerQualifiedId {
		public readonly string HappeningId;
		public readonly string GachaContainerId;

		public LotteryContainerQualifiedId(string happeningId, string gachaContainerId) {
			HappeningId = happeningId;
			GachaContainerId = gachaContainerId;
		}
	}
}
