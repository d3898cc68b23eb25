/*
 * On enable, writes the signed-in social user's name into this object's Text. It clears the text
 * when no user is authenticated or the local user is a SocialDummyLocalUser, and does nothing
 * without a Text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class SetTextToUsername : MonoBehaviour
{
    void OnEnable()
    {
        if (GetComponent<Text>() != null)
        {
            if (Social.Active.localUser.authenticated && Social.Active.localUser.GetType() != typeof(SocialDummyLocalUser))
            {
                Debug.Log("set text!");
                GetComponent<Text>().text = Social.Active.localUser.userName;
            }
            else
            {
                Debug.Log("set text to nothing - " + Social.Active.localUser.authenticated + " " + Social.Active.localUser.GetType());
                GetComponent<Text>().text = "";
            }
        }
    }
}
