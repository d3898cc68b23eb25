/*
 * Writes the build's full version name into the attached Text on each enable. Unless versionOnly
 * is set, it adds the scheme name and one line per custom define.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour {
	public bool versionOnly;

	void OnEnable () {
		GetComponent<Text> ().text = BuildManager.main.fullVersionName;
		if (!versionOnly) {
			GetComponent<Text> ().text += "\nSCHEME: " + BuildManager.main.schemeName;
			GetComponent<Text> ().text += "\nOPTIONS: \n";
			foreach (string t in BuildManager.main.customDefines) {
				GetComponent<Text> ().text += t + "\n";
			}
		}
	}
}
