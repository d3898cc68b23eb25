/*
 * Base load hooks. LevelLoader runs OnPreLoad, OnStartLoad, OnFinishLoad and OnPostLoad in that
 * order, and each is empty here.
 */
using System.Collections;
using UnityEngine;

public class LevelLoadSequence
	{
	virtual public string				stagingLevel { get { return GlobalValueManager.main.loadingScene; } }
	
	virtual public IEnumerator			OnPreLoad()
		{
		yield break;
		}
	
	virtual public IEnumerator			OnStartLoad()
		{
		yield break;
		}
	
	virtual public IEnumerator			OnFinishLoad()
		{
		yield break;
		}
	
	virtual public IEnumerator			OnPostLoad()
		{
		yield break;
		}
	}
