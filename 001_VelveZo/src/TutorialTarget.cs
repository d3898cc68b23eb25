/*
 * Registers each instance by its _idTarget in a static table, so it can be found by that id.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialTarget : MonoBehaviour
{
    public static Dictionary<string, TutorialTarget> Targets = new Dictionary<string, TutorialTarget>();
    
    public string _idTarget;
    public Transform Object;

    public bool IsScreenObject;
    public bool BlockHightShift;

    private void Awake()
    {
        if (Object == null)
        {
            Object = transform;
        }

        // A later instance with the same id replaces the earlier entry.
        Targets[_idTarget] = this;
    }

    private void OnDestroy()
    {
        // Removes the entry only if it still points to this instance, which keeps a newer
        // duplicate registered.
        if (Targets.TryGetValue(_idTarget, out var target) && target == this)
            Targets.Remove(_idTarget);
    }
}
