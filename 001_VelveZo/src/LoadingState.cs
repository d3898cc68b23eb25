/// <summary>
/// None is the default of a package that was never loaded.
/// </summary>
public enum LoadingState
{
	None,
	Loading,
	Loaded,
	Unloading
}
