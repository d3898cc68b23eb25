/*
 * Each time it is enabled, shows found secrets over the fixed total, for example 3 and /12. The
 * root object is hidden while none are found.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetTextToSecretCount : MonoBehaviour
{
    public GameObject rootSecretsObject;
    public Text totalSecretsText;
    public Text secretsText;

    private void OnEnable()
    {
        if (SecretManager.main.GetUnlockedSecretCount() == 0)
        {
            rootSecretsObject.SetActive(false);
        }
        else
        {
            rootSecretsObject.SetActive(true);
        }

        secretsText.text = SecretManager.main.GetUnlockedSecretCount().ToString();
        totalSecretsText.text = "/" + SecretManager.TOTAL_SECRETS_COUNT.ToString();
    }
}
