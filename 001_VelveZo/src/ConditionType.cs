/// <summary>
/// Lists condition kinds, from None through truth, equality, ordering and string-equality tests.
/// </summary>
public enum ConditionType
{
	None,
	IfNot,
	If,
	IfEqual,
	IfNotEqual,
	IfLess,
	IfGreater,
	IfStringEqual
}
