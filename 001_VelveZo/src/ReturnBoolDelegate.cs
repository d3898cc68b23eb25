/// <summary>
/// A callback that answers whether it was handled; MessageScreen closes only on true.
/// </summary>
public delegate bool ReturnBoolDelegate();
