/*
 * Forwards two parameterless public methods to the Helpshift console helper singleton, one showing
 * a conversation and one showing FAQs.
 */
using Helpshift;
using UnityEngine;

public class HelpshiftHelperCaller : MonoBehaviour
{
	public void ShowConversation()
	{
		HelpshiftConsoleHelper.Instance.ShowConversation();
	}

	public void ShowFAQs()
	{
		HelpshiftConsoleHelper.Instance.ShowFAQS();
	}
}
