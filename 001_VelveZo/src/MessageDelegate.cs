/// <summary>
/// Callback signature for notifications with no arguments and no return value.
/// </summary>
public delegate void MessageDelegate();
