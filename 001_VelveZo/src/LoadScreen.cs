/*
 * Base for the load screen found in the staging scene. LevelLoader calls Setup, then OnPreLoad,
 * and OnPostLoad later.
 */
using UnityEngine;
using System.Collections;

public abstract class LoadScreen : MonoBehaviour
	{	
	abstract public IEnumerator			OnPreLoad();
	abstract public IEnumerator			OnPostLoad();
	
	public void							Setup(string loadingScene)
		{
		_currentLoadingScene = loadingScene;
		}
	
	protected string					_currentLoadingScene = "";
	}
