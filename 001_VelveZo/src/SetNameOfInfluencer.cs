/*
 * Fills a label with the player name stored for one of three social choices, picked by qNum. It
 * destroys its own game object when there is no usable name.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetNameOfInfluencer : MonoBehaviour
{
    public int qNum;
    public Text nameText; 

    void Start()
    {
        SocialDBTable.SocialChoice choice = null;
        // A qNum other than 1, 2 or 3 leaves choice null, which leads to the destroy branch.
        switch(qNum)
        {
            case 1:
                choice = SocialDBTable.instance.choice1;
            break;
            case 2:
                choice = SocialDBTable.instance.choice2;
                break;
            case 3:
                choice = SocialDBTable.instance.choice3;
                break;
        }

        // The name is used only if it is non-empty and the choice is locked.
        if (choice != null && !string.IsNullOrEmpty(choice.playerName) && choice.locked)
        {
            Debug.Log("SET choice " + qNum + ".");
            nameText.text = choice.playerName;
        }
        else
        {
            Debug.Log("Could not set choice " + qNum + ". choice==null? " + (choice == null) + ((choice == null) ? "" : " name: " + choice.playerName + " locked: " + choice.locked));
            Destroy(gameObject);
        }
    }
}
