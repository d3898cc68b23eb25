/*
 * Activates or deactivates this object once, at Awake, according to whether its nested condition
 * is true.
 */
using UnityEngine;

public class ConditionalTriggerGroup : MonoBehaviour
{
    public enum TestMode
    {
        None = 0,
        ForceOn = 1,
        ForceOff = 2
    }

    public NestedTriggerCondition condition;

    public TestMode testMode;

    private void Awake()
    {
        gameObject.SetActive(condition.isTrue);
    }
}
