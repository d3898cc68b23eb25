/*
 * Shows a static screen grab as its background. Before a load it unloads every dialogue package,
 * then runs each listed script whose scene matches the scene being loaded, one after another in
 * list order. Nothing happens after the load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Oxenfree;

public class GlitchLoadScreen : LoadScreen
{
	public Image bgImage;

	void Awake()
    {
        // The sprite covers the whole grab, with its pivot at the bottom-left corner.
        Texture2D tex = GlitchLoadSequence.screengrab;
        bgImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
    }

	public override IEnumerator OnPreLoad()
	{
		yield return StartCoroutine(UnloadDialogue());

        foreach(var sfs in scriptsPerScene)
        {
			if (sfs.scene == _currentLoadingScene && sfs.script != null)
            {
				Debug.Log("Running: " + sfs.script.name);
                sfs.script.Run();
                // One frame passes after Run before isBusy is first checked.
                yield return null;
                while (sfs.script.isBusy)
                {
                    yield return null;
                }
            }
        }
    }

	public override IEnumerator OnPostLoad()
	{
		yield break;

	}

	public IEnumerator UnloadDialogue()
	{
		yield return Dialog.UnloadAllPackages(true);
	}

	[System.Serializable]
	public class ScriptForScene
	{
		[SceneReference]
		public string scene;
		public Script script;
	}
	public List<ScriptForScene> scriptsPerScene = new List<ScriptForScene>();
}
