/*
 * Shows a text panel by activating its game object and setting its text; hiding deactivates it.
 */
using UnityEngine;
using SELTEZA;
using UnityEngine.UI;

public class DialogueBox : MonoBehaviour {

    public Text text;

    public void Show(string str) {
        this.gameObject.SetActive(true);
        this.text.text = str;
    }

    public void Hide() {
        this.gameObject.SetActive(false);
    }

}
