/*
 * Binds a Toggle to one character's party membership; after each add or remove, it re-reads Party,
 * so the toggle shows the actual result rather than the requested one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyMemberToggle : MonoBehaviour
{
	[CharacterReference]
	public string characterID = "";

	private void OnEnable()
	{
		GetComponent<Toggle>().isOn = Party.IsInParty(characterID);
	}

	public void OnToggle(bool on)
	{
		if (on)
		{
			Party.AddToParty(characterID);
		}
		else
		{
			Party.RemoveFromParty(characterID);
		}
		GetComponent<Toggle>().isOn = Party.IsInParty(characterID);
	}
}
