/*
 * Base for components that run one Execute action a set number of seconds after Start, three by
 * default.
 */
using System.Collections;
using UnityEngine;

public abstract class AutoExecutor : MonoBehaviour
{
	public float SecondsOffset = 3f;

	protected abstract void Execute();

	public IEnumerator Start()
	{
		yield return new WaitForSeconds(SecondsOffset);
		Execute();
	}
}
