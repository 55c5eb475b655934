/// <summary>
/// Turns each START_MSG into a native dialog through AndroidPlugin: Locked shows an exit message
/// carrying the account id, and the two upgrade kinds show forced or optional upgrade prompts with
/// translated text.
/// </summary>
public class StartMessage
{
	public enum START_MSG
	{
		ForceUpgrade, OptionalUpgrade, Locked
	}

	public static void Show(START_MSG msg)
	{
		switch (msg)
		{
			case START_MSG.Locked:
				{
					AndroidPlugin.ShowExitMessage(GameClient.MainId, GameDic.tr(Dic.account_locked));
				}
				break;
			case START_MSG.OptionalUpgrade:
				{
					AndroidPlugin.ShowOptionalUpgradeMessage(GameDic.tr(Dic.app_upgrade_title), GameDic.tr(Dic.app_upgrade_content));
				}
				break;
			case START_MSG.ForceUpgrade:
				{
					AndroidPlugin.ShowForceUpgradeMessage(GameDic.tr(Dic.app_upgrade_title), GameDic.tr(Dic.app_upgrade_content));
				}
				break;
		}
	}
}
