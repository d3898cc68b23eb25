/*
 * A MonoBehaviour with one public method, RestorePurchases, whose body runs no statements.
 */
using UnityEngine;

public class RestorePurchasesButton : MonoBehaviour
{
    public void RestorePurchases()
    {
    }
}
