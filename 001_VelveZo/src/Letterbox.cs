/*
 * Animator-driven letterbox singleton; Enable and isEnabled write and read the Animator's
 * "Engaged" bool.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class Letterbox : SingletonBehaviour
{
	private static Letterbox _main;

	public static Letterbox main
	{
		get
		{
			getMain(ref _main, GlobalValueManager.main.defaultLetterbox);
			// The position is reset on every access, not only when the letterbox is created.
			_main.transform.position = new Vector3(10000f, 10000f, 0f);
			return _main;
		}
	}

	public static bool isEngaged
	{
		get
		{
			// Reads the field directly, so a query never creates the letterbox; with none yet, it
			// reports false.
			if (_main)
			{
				return _main.isEnabled;
			}
			return false;
		}
	}

	public void Enable(bool enable)
	{
		GetComponent<Animator>().SetBool("Engaged", enable);
	}

	public bool isEnabled
	{
		get
		{
			return GetComponent<Animator>().GetBool("Engaged");
		}
	}
}
