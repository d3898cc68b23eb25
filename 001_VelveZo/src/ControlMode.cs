/// <summary>
/// Names the three input schemes: controller, keyboard with mouse, and touch.
/// </summary>
public enum ControlMode
{
	Controller,
	KeyboardMouse,
	Touch
}
