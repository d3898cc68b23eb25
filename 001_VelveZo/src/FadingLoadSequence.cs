/*
 * Hides the level swap behind black: the screen fades out before the load, lifts during it and
 * fades out again after it, each fade lasting half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadingLoadSequence : LevelLoadSequence
{
	public override IEnumerator OnPreLoad()
	{
		yield return ColorCard.FadeToBlack(0.5f);
	}

	public override IEnumerator OnStartLoad()
	{
		yield return ColorCard.FadeToPicture(0.5f);
	}

	public override IEnumerator OnFinishLoad()
	{
		yield return ColorCard.FadeToBlack(0.5f);
	}

	public override IEnumerator OnPostLoad()
	{
		// After one frame it fades in over 0.5 seconds for a starting scene or 2 seconds for the
		// menu; otherwise it stays black.
		if(LevelLoader.main.beginSceneOnLoad)
		{
			yield return null;
			yield return ColorCard.FadeToPicture (0.5f);
		}else if(LevelLoader.main.showMenuOnLoad)
		{
			yield return null;
			yield return ColorCard.FadeToPicture (2);
		}
	}
}
