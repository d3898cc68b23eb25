using System.Collections.Generic;

/// <summary>
/// A condition with sub-conditions: its own test and every nested one, combined with And or Or.
/// </summary>
[System.Serializable]
public class NestedTriggerCondition : TriggerCondition
{
	public enum Combination
	{
		And,
		Or
	}

	public Combination combination = Combination.And;

	public List<TriggerCondition> nestedConditions = new List<TriggerCondition>();

	public override bool isTrue
	{
		get
		{
			bool truth = base.isTrue;
			foreach (TriggerCondition nested in nestedConditions)
			{
				if (combination == Combination.And)
				{
					truth = truth && nested.isTrue;
				}
				else
				{
					truth = truth || nested.isTrue;
				}
			}
			return truth;
		}
	}
}
