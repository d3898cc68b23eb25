using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Class to handle playing full screen video in Unity
/// </summary>
public class PS4MoviePlayback : MonoBehaviour
{	
	public float length = 5.0f; // The length of our video
    public RawImage renderTarget;

	/// <summary>
	/// Entry point; receives the path of the movie to play.
	/// </summary>
	public void InitAndPlay(string moviePath)
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void OnPreRender()
	{	
	}

	public void End()
	{
        
	}

}
