/*
 * On Awake, shows this object and hides opposite when condition and every extra condition are
 * true, and does the reverse otherwise. An empty extra list leaves the result to condition alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class PolaroidModule : MonoBehaviour {

    public List<NestedTriggerCondition> extraConditions = new List<NestedTriggerCondition>();
    public NestedTriggerCondition condition;
    public GameObject opposite;

    private void Awake()
    {
        bool check = true;

        foreach(NestedTriggerCondition con in extraConditions)
        {
            check = check && con.isTrue;
        }

        if (condition.isTrue & check)
        {
            gameObject.SetActive(true);

            if (opposite != null)
            {
                opposite.SetActive(false);
            }

        }
        else
        {
            gameObject.SetActive(false);

            if (opposite != null)
            {
                opposite.SetActive(true);
            }
        }
    }
		public PolaroidModule() {}

}
