/// <summary>
/// Explicit values leave 2–3, 10 and 24–26 unused; each other value is one more than the previous.
/// </summary>
public enum UISounds
{
	Click,
	BuyInventory,
	Upgrade = 4,
	WarehouseStore,
	Equip,
	Change,
	Unequip,
	Noop,
	StartBattle = 11,
	Radar,
	Cancel,
	MenuButtons,
	SettingsAndQuestions,
	ChangeRobot,
	UpgradeMenu,
	Close,
	UpgradeSkip,
	UpgradeSkipSound,
	UpgradeSkipResult,
	WarehouseModules,
	WarehouseModulesSwitch,
	/// <summary>
	/// Pinned to 27, so later values keep their numbers.
	/// </summary>
	BuyResearchSilver = 27,
	BuyResearchGold,
	ResearchProgress,
	ResearchCheckpoint,
	ResearchLevelUp,	
	InactiveTap,
    MonopolyChangeLap,
    MonopolyDiceRoll,
    MonopolyChipMove,
    MonopolyNewMonopolyStart,
    MonopolyLapReward,
    MonopolyFieldReward,
	MonopolyResetField,
	LotteryBannerClick,
	RewardCommon,
	RewardRare,
	LevelUp,
	PromoPopupShow,
	LotteryCardOpened,
	LotteryCardShuffle,
	RewardGacha,
	StartSpinGacha,
	TickSpinGacha,

}
