/// <summary>
/// The four directions of the left touch stick: up, down, left and right.
/// </summary>
public enum TouchJoystickControlType
{
	LeftStickUp,
	LeftStickDown,
	LeftStickLeft,
	LeftStickRight
}
