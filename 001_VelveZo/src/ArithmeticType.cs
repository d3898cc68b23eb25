/// <summary>
/// Picks between two arithmetic operations, Sum or Difference.
/// </summary>
public enum ArithmeticType
{
	Sum,
	Difference
}
