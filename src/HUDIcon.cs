/// <summary>
/// Icons the HUD can flash.
/// </summary>
public enum HUDIcon
{
	ExtraInfo
}
