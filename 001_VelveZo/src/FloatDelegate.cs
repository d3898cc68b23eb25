/// <summary>
/// Callback signature for handlers that take one float and return nothing.
/// </summary>
public delegate void FloatDelegate(float value);
