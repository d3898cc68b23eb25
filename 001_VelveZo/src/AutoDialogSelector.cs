/// <summary>
/// After the inherited delay, picks an option on the assigned or sibling TalkSelection: the top
/// option when its button is ready, otherwise the left one.
/// </summary>
public class AutoDialogSelector : AutoExecutor
{
	public TalkSelection Target;

	protected override void Execute()
	{
		if (Target == null)
		{
			Target = GetComponent<TalkSelection>();
		}
		if (Target != null)
		{
			if (Target.topButton != null && Target.topButton.isReady)
			{
				Target.SelectTop();
			}
			else
			{
				Target.SelectLeft();
			}
		}
	}
}
