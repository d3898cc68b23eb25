/// <summary>
/// Each name is also the ButtonName of the matching on-screen SimpleButton.
/// </summary>
public enum TouchInputControlType
{
	Pause,
	ToggleRadio,
	ToggleMap
}
