/*
 * Singleton main UI canvas, created from the default prefab on first use and moved to (10000,
 * 10000, 0). InstantiateUI clones a prefab and, for GameObjects and Components, parents the clone
 * under this canvas.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class MainCanvas : SingletonBehaviour
{
	private static MainCanvas _main;

	public static MainCanvas main
	{
		get
		{
			return getMain(ref _main, GlobalValueManager.main.defaultMainCanvas);
		}
	}

	private void Awake()
	{
		// Claims the singleton slot whenever a canvas wakes, including one placed in a scene.
		_main = this;
		base.transform.position = new Vector3(10000f, 10000f, 0f);
	}

	public static void Create()
	{
		// Reading main forces creation when no canvas exists yet.
		_main = main;
	}

	public Vector2 screenSize
	{
		get
		{
			// Returns the CanvasScaler's reference resolution, not the current pixel size of the
			// screen.
			return GetComponent<CanvasScaler>().referenceResolution;
		}
	}

	public Object InstantiateUI(Object prefab, Vector3 pos, Quaternion rot)
	{
		Object instance = null;
		if (prefab == null)
		{
			return null;
		}
		if (prefab is GameObject)
		{
			// With worldPositionStays false, pos becomes the local position under the canvas; for
			// example, (0, 0, 0) puts the clone at the canvas origin.
			instance = Object.Instantiate(prefab, pos, rot);
			(instance as GameObject).transform.SetParent(base.transform, worldPositionStays: false);
		}
		else if (typeof(Component).IsAssignableFrom(prefab.GetType()))
		{
			instance = Object.Instantiate(prefab, pos, rot);
			(instance as Component).transform.SetParent(base.transform, worldPositionStays: false);
		}
		else
		{
			instance = Object.Instantiate(prefab, pos, rot);
		}
		return instance;
	}

	public Object InstantiateUI(Object prefab)
	{
		Object instance = null;
		if (prefab == null)
		{
			return null;
		}
		if (prefab is GameObject)
		{
			instance = Object.Instantiate(prefab);
			(instance as GameObject).transform.SetParent(base.transform, worldPositionStays: false);
		}
		else if (typeof(Component).IsAssignableFrom(prefab.GetType()))
		{
			instance = Object.Instantiate(prefab);
			(instance as Component).transform.SetParent(base.transform, worldPositionStays: false);
		}
		else
		{
			instance = Object.Instantiate(prefab);
		}
		return instance;
	}
}
