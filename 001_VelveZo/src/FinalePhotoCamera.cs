/*
 * Drives a scripted camera tour over a photo. After fading in and loading a dialogue package, it
 * runs an opening script. For each entry it then glides to the photo target whose blurbID matches
 * the entry key, starts the entry's talk script on approach, and shows a pie chart of shared
 * choice totals, alternating sides. Next it opens a three-way choice UI over the "alex" target,
 * reads presses in Update until one is picked, then plays the matching script and the end script
 * while drifting to the end target and zooming out. The camera's z position doubles as its
 * orthographic size, so moving in z is how it zooms.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using InControl;
using Oxenfree;

/// <summary>
/// throwaway camera script for this level
/// </summary>
public class FinalePhotoCamera : MonoBehaviour
{
	/// <summary>
	/// Searched once for FinalePhotoTarget children; their blurbIDs are what entries and the final
	/// choice placement are matched against.
	/// </summary>
	public GameObject photoRoot;
	public PieChart pieChartLeft;
	public PieChart pieChartRight;

	/// <summary>
	/// One stop on the tour. key must equal a target's blurbID for the entry to be visited at all,
	/// and is also the choice-total key for the first pie slice; netChoiceKey2 to netChoiceKey5
	/// feed slices 1 to 4, and empty keys count as zero. text is the fallback caption when locID
	/// translates to blank, and is a format string whose {0} receives the first slice's whole
	/// percentage.
	/// </summary>
	[System.Serializable]
	public class FinaleEntry
	{
		public Script talkScript;
		public string key = "";
		public string text = "";
		public string locID = "";
		public string netChoiceKey2 = "";
		public string netChoiceKey3 = "";
		public string netChoiceKey4 = "";
		public string netChoiceKey5 = "";
		public bool show = true;
		public bool showPieChart = true;
		public bool submitData = true;
		
	}

	public string dialoguePackage = "";
	public List<FinaleEntry> entries = new List<FinaleEntry>();
	public FinalePhotoTarget endTarget;
	/// <summary>
	/// Played before moving through the photo
	/// </summary>
	public Script firstScript;

	public Script leftChoice;
	public Script rightChoice;
	public Script topChoice;
	public Script idleScript;
	/// <summary>
	/// To play after selecting the choice
	/// </summary>
	public Script endScript;

	/// <summary>
	/// Shared by the tour loop and GoToEndPos, so the end move starts from whatever velocity the
	/// last stop left.
	/// </summary>
	Vector3 _velocity = Vector3.zero;
	public float acceleration = 20f;
	public float maxSpeed = 12f;
	public float zoomOutTarget = 40f;
	/// <summary>
	/// Speed is capped at remaining distance divided by this value, so smaller values arrive
	/// faster; at 0.25 and 2 units away the cap is 8 units per second.
	/// </summary>
	public float closeDamping = 0.25f;
	/// <summary>
	/// The entry's talk script starts once the camera is nearer than this to its stop.
	/// </summary>
	public float startLineAtDistance = 3f;
	public float waitTime = 3f;
	/// <summary>
	/// Each stop is shifted this far left of its target when the left chart is next, or right when
	/// the right chart is next, plus 4 units down.
	/// </summary>
	public float pieChartOffset = 50f;

	public string leftLocID = "";
	public string rightLocID = "";
	public string topLocID = "";

	/// <summary>
	/// Null until every entry has finished; Update ignores choice input while it is null.
	/// </summary>
	TalkSelection _currentSelection = null;

	PlayerActions _playerActions;

	// Use this for initialization
	void Start()
	{
		Begin();
	}

	/// <summary>
	/// Binds left to Action3, right to Action2 and top to Action4, and requests choice totals up
	/// front for InitPieChart to read later. Adds an SFX audio source only if none exists, resets
	/// both charts, then starts the sequence.
	/// </summary>
	public void Begin()
	{
		_playerActions = new PlayerActions();
		_playerActions.chooseLeft.AddDefaultBinding(InputControlType.Action3);
		_playerActions.chooseRight.AddDefaultBinding(InputControlType.Action2);
		_playerActions.chooseTop.AddDefaultBinding(InputControlType.Action4);
		_playerActions.debugFF.AddDefaultBinding(Key.RightBracket);

		SocialDBTable.instance.DownloadChoiceTotals();

		if (GetComponent<AudioSource>() == null) MasterVolumeManager.main.AttachAudioSource(gameObject, MasterVolumeManager.main.masterSfxMixer);

		pieChartLeft.ResetAnimation();
		pieChartRight.ResetAnimation();
		StartCoroutine(_Begin());
	}

	IEnumerator _Begin()
	{
		ColorCard.FadeToBlack(0f);
		ColorCard.FadeToPicture(3f);

		// The opening script runs only after this load and a further three seconds, which also
		// spans the three-second fade to picture.
		yield return Dialog.LoadPackage(dialoguePackage, true);

		yield return new WaitForSeconds(3f);
		firstScript.Run();
		while (firstScript.isBusy) { yield return null; }

		var targets = photoRoot.GetComponentsInChildren<FinalePhotoTarget>();
		var cam = GetComponentInChildren<Camera>();

		GetComponentInChildren<Animator>().Play("ShakeBig");

		bool useLeft = true;

		var startPos = transform.position;
		// z is set to the current orthographic size, so the first frame's size-from-z assignment
		// keeps the zoom unchanged.
		startPos.z = cam.orthographicSize;
		transform.position = startPos;

		// Each entry scans every target: an entry with no matching target is skipped entirely,
		// including its data submission, and a key shared by two targets is visited and submitted
		// twice.
		foreach (var entry in entries)
		{
			// go to talk
			foreach (var target in targets)
			{
				if (target.blurbID == entry.key)
				{
					if (entry.show)
					{
						// Example: with useLeft true and pieChartOffset 50, a target at (100, 20)
						// gives a stop at (50, 16), with z set to the target's zoom.
						var targetPos = target.transform.position + Vector3.left * (useLeft ? 1 : -1) * pieChartOffset + Vector3.down * 4;
						targetPos.z = target.zoom;

						var lineSaid = false;

						// Arrival needs to be within 0.1 units across all three axes, so reaching
						// the zoom level is part of arriving.
						while ((transform.position - targetPos).magnitude > 0.1f)
						{
							float dist = (targetPos - transform.position).magnitude;
							// Velocity steers toward full speed in the target direction, limited
							// per second by acceleration, then by maxSpeed, then by distance over
							// closeDamping, so it eases in as it nears the stop.
							_velocity = Vector3.MoveTowards(_velocity, (targetPos - transform.position).normalized * maxSpeed, Time.deltaTime * acceleration);
							_velocity = Vector3.ClampMagnitude(_velocity, maxSpeed);
							_velocity = Vector3.ClampMagnitude(_velocity, dist / closeDamping);

							cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, target.zoom + _velocity.magnitude / 9f, Time.deltaTime * 5f);
							transform.position += _velocity * Time.deltaTime;
							// Orthographic size ends each frame equal to z, which the velocity
							// carries toward target.zoom.
							cam.orthographicSize = transform.position.z;

							// lineSaid makes the talk script start only once per stop, while the
							// camera is still moving.
							if (!lineSaid && dist < startLineAtDistance)
							{
								lineSaid = true;

								// don't wait. advance to next before this is done
								if (entry.talkScript != null)
								{
									entry.talkScript.Run();
								}

							}

							yield return null;
						}

						// wait for the talk script
						while (entry.talkScript != null && entry.talkScript.isBusy) { yield return null; }

						// do the pie chart in background
						PieChart chartToUse = null;
						// Sides alternate only for entries that show a chart. The chart stays up
						// for waitTime seconds only when InitPieChart found data, and a
						// half-second gap follows either way.
						if (entry.showPieChart)
						{
							chartToUse = useLeft ? pieChartLeft : pieChartRight;

							var shouldWaitOn = InitPieChart(chartToUse, entry);
							if (shouldWaitOn)
							{
								yield return new WaitForSeconds(waitTime);
								chartToUse.AnimateOut();
							}
							yield return new WaitForSeconds(0.5f);

							useLeft = !useLeft;

						}

						chartToUse = null;
					}

					// Submission happens even when show is false, as long as a target matched.
					if (entry.submitData)
					{
						SocialDBTable.instance.IncrementChoiceTotals(entry.key);
					}
				}
			}
		}

		// Created only after all entries finish, which is also what turns on choice input in
		// Update.
		_currentSelection = Instantiate(GlobalValueManager.main.defaultChoiceUI);
		_currentSelection.transform.localScale = new Vector3(0.125f,0.125f,0.125f);

		//blank
		_currentSelection.Disperse();

		// A missing entry or language falls back to the literal "[missing text]".
		var leftStr = (LocalizationReference.GetMain("Choices").GetEntry(leftLocID)?[Dialog.textLanguage]) ?? "[missing text]";
		var rightStr = (LocalizationReference.GetMain("Choices").GetEntry(rightLocID)?[Dialog.textLanguage]) ?? "[missing text]";
		var topStr = (LocalizationReference.GetMain("Choices").GetEntry(topLocID)?[Dialog.textLanguage]) ?? "[missing text]";

		_currentSelection.InitiateChoice(leftStr, rightStr, topStr, -1f);

		// The UI sits one unit toward negative z from the "alex" target; if none matches it keeps
		// its instantiated position.
		foreach (var target in targets)
		{
			if (target.blurbID == "alex")
			{
				_currentSelection.transform.position = target.transform.position - Vector3.forward;
			}
		}

		idleScript.Run();

		while (_currentSelection.selected == SelectedChoice.None) { yield return null; }

		// Stays null for any selection other than the three sides, in which case no choice script
		// plays.
		Script choiceScript = null;
		switch (_currentSelection.selected)
		{
			case SelectedChoice.Left:
				choiceScript = leftChoice;
				break;
			case SelectedChoice.Right:
				choiceScript = rightChoice;
				break;
			case SelectedChoice.Top:
				choiceScript = topChoice;
				break;
		}

		// stop idle
		idleScript.Stop(true);
		// The idle script has to finish stopping before the choice script starts.
		while (idleScript.isBusy) { yield return null; }

		// play
		if (choiceScript != null)
		{
			choiceScript.Run();
			while (choiceScript.isBusy) { yield return null; }
		}
		_currentSelection.End();

		// Runs alongside the end script, with half the acceleration and double the damping, so
		// this last move is slower and softer.
		StartCoroutine(GoToEndPos(cam));

		yield return new WaitForSeconds(1f);

		endScript.Run();

		// orthoSpeed climbs to 0.25 units per second over two seconds (0.125 per second), widening
		// the view until it is capped at 80.
		float orthoSpeed = 0f;
		while (endScript.isBusy)
		{
			yield return null;
			orthoSpeed = Mathf.MoveTowards(orthoSpeed, 0.25f, Time.deltaTime * 0.125f);
			cam.orthographicSize += Time.deltaTime * orthoSpeed;
			if (cam.orthographicSize > 80f)
			{
				cam.orthographicSize = 80f;
			}
		}

		// uload
		Dialog.UnloadAllPackages(false);
		yield return null;

		// If the New Game Plus flag is already set, the player goes to the post-credits spot;
		// otherwise the flag is set now and the credits load, so a second finish takes the other
		// path.
		if(StaticScriptCommands.CheckNewGamePlus())
		{
			LevelLoader.main.LoadLevel("ParkingLot", "postcredits", null);
		}
		else
		{
			StaticScriptCommands.SetNewGamePlus(true);
			SceneManager.LoadScene("Credits");
		}
	}

	/// <summary>
	/// Unlike the tour stops, the end target is approached with no side or downward offset.
	/// </summary>
	IEnumerator GoToEndPos(Camera cam)
	{
		var target = endTarget;

		var targetPos = target.transform.position;
		targetPos.z = target.zoom;

		while ((transform.position - targetPos).magnitude > 0.1f)
		{
			float dist = (targetPos - transform.position).magnitude;
			_velocity = Vector3.MoveTowards(_velocity, (targetPos - transform.position).normalized * maxSpeed, Time.deltaTime * acceleration / 2f);
			_velocity = Vector3.ClampMagnitude(_velocity, maxSpeed);
			_velocity = Vector3.ClampMagnitude(_velocity, dist / (closeDamping * 2f));

			cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, target.zoom + _velocity.magnitude / 9f, Time.deltaTime * 5f);
			transform.position += _velocity * Time.deltaTime;
			cam.orthographicSize = transform.position.z;

			yield return null;
		}
	}

	void Update()
	{
		// Several buttons pressed in one frame each call their Select method, in the order left,
		// right, top.
		if (_currentSelection != null)
		{
			if (_playerActions.chooseLeft.WasPressed)
			{
				Debug.Log("pressed left");
				_currentSelection.SelectLeft();
			}
			if (_playerActions.chooseRight.WasPressed)
			{
				Debug.Log("pressed right");
				_currentSelection.SelectRight();
			}
			if (_playerActions.chooseTop.WasPressed)
			{
				Debug.Log("pressed top");
				_currentSelection.SelectTop();
			}
		}
	}


	/// <summary>
	/// Returns true if any of the choices has some data
	/// </summary>
	private bool InitPieChart(PieChart chart, FinaleEntry entry)
	{
		// Each slice is the count GetChoiceTotals returns for its key. Example: counts 3, 1, 0, 0,
		// 0 give a total of 4, fills of 0.75 and 0.25, and a caption whose {0} becomes 75.
		int leftAmount = string.IsNullOrEmpty(entry.key) ? 0 : SocialDBTable.instance.GetChoiceTotals(entry.key).Count;
		int rightAmount = string.IsNullOrEmpty(entry.netChoiceKey2) ? 0 : SocialDBTable.instance.GetChoiceTotals(entry.netChoiceKey2).Count;
		int thirdAmount = string.IsNullOrEmpty(entry.netChoiceKey3) ? 0 : SocialDBTable.instance.GetChoiceTotals(entry.netChoiceKey3).Count;
		int fourthAmount = string.IsNullOrEmpty(entry.netChoiceKey4) ? 0 : SocialDBTable.instance.GetChoiceTotals(entry.netChoiceKey4).Count;
		int fifthAmount = string.IsNullOrEmpty(entry.netChoiceKey5) ? 0 : SocialDBTable.instance.GetChoiceTotals(entry.netChoiceKey5).Count;

		var total = leftAmount + rightAmount + thirdAmount + fourthAmount + fifthAmount;
		if (total > 0)
		{
			var leftPct = leftAmount / (float)total;
			var rightPct = rightAmount / (float)total;
			var thirdPct = thirdAmount / (float)total;
			var fourthPct = fourthAmount / (float)total;
			var fifthPct = fifthAmount / (float)total;

			var txt = LocalizationReference.GetMain("PieCharts").Translate(entry.locID, Dialog.textLanguage);
			// A blank or whitespace-only translation falls back to the entry's own text.
			if (string.IsNullOrEmpty(txt.Trim()))
			{
				txt = entry.text;
			}
			Subtitle.SetFixedLanguageText(chart.descriptionText, string.Format(txt, (int)(leftPct * 100f)), true, false);

			chart.SetFill(0, leftPct);
			chart.SetFill(1, rightPct);
			chart.SetFill(2, thirdPct);
			chart.SetFill(3, fourthPct);
			chart.SetFill(4, fifthPct);
			// The fill animation restarts here because each chart is reused for every other entry.
			chart.ResetAnimation();
			chart.AnimateFills(1f);

			return true;
		}
		else
		{
			// With no data the chart is only reset, and the caller skips the waitTime display.
			chart.ResetAnimation();
		}

		return false;
	}

}
