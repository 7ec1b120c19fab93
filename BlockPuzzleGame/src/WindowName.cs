/// <summary>
/// UI windows and panels, numbered from LevelMapPanel at 0 to DailyQuestPanel at 7.
/// </summary>
public enum WindowName
{
	LevelMapPanel = 0,
	LeveRewardPopup,
	UnpackingPanel,
	ShopPanel,
	ShopPanelNew,
	SleepRestoreAds,
	DailyRewardPanel,
	DailyQuestPanel
}
