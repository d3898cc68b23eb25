/*
 * Base trigger that fires its main Triggerable, each additional one and the onTriggered event,
 * gated by a frequency rule and by every nested condition. Subclasses call TriggerUsed, and
 * isCurrentlyDisabled decides whether the call does anything. Entered calls also record the use
 * the frequency relies on: a per-load flag, a global flag or a TriggerDatabase entry keyed by the
 * serialized _triggerID.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trigger : MonoBehaviour {
	public Triggerable triggerable;

	public List<Triggerable> additionalTriggerables = new List<Triggerable>();

	public TriggerFrequency triggerFrequency = TriggerFrequency.OnceUntilDone;

	[GlobalVariableBool]
	[UnityEngine.Serialization.FormerlySerializedAs("onceForeverVariable")]
	public string conditionalFlag = "";

	public List<NestedTriggerCondition> conditions = new List<NestedTriggerCondition>();

	public delegate void TriggerDelegate(TriggerState state);

	public event TriggerDelegate onTriggered;

	public virtual Color handleColor
	{
		get { return new Color(0.25f, 0.25f, 0.8f, 0.75f); }
	}

	bool _wasTriggeredThisLoad = false;

	public bool isCurrentlyDisabled
	{
		get
		{
			bool disabled = false;
			// IfNotFlagSet fires while the flag is false, and TriggerUsed then sets the flag so
			// the trigger disables itself; IfNotFlag reads the same flag but never writes it.
			// OncePerSave with no database entry is not disabled by frequency, and any false
			// condition disables every frequency.
			switch (triggerFrequency)
			{
				case TriggerFrequency.Always:
					disabled = false;
					break;
				case TriggerFrequency.OnceUntilDone:
					disabled = (triggerable != null) && triggerable.isBusy;
					break;
				case TriggerFrequency.OncePerLoad:
					disabled = _wasTriggeredThisLoad;
					break;
				case TriggerFrequency.IfNotFlagSet:
				case TriggerFrequency.IfNotFlag:
					disabled = GetFlag(conditionalFlag);
					break;
				case TriggerFrequency.IfFlagSet:
				case TriggerFrequency.IfFlag:
					disabled = !GetFlag(conditionalFlag);
					break;
				case TriggerFrequency.OncePerSave:
					TriggerEntry entry = TriggerDatabase.main.GetEntry(_triggerID);
					if (entry != null)
					{
						disabled = entry.used;
					}
					break;
			}
			return disabled || !conditionsMet;
		}
	}

	public bool conditionsMet
	{
		get
		{
			for (int i = 0; i < conditions.Count; i++)
			{
				if (!conditions[i].isTrue)
				{
					return false;
				}
			}
			return true;
		}
	}

	private Parameter _param;

	private bool GetFlag(string valName)
	{
		// Caches the variable by name; a missing or non-bool variable reads as false.
		if (_param == null || _param.name != valName)
		{
			_param = GlobalVariableManager.main.GetVariable(valName);
			if (_param == null)
			{
				return false;
			}
			if (_param.rawValueType != typeof(bool))
			{
				_param = null;
			}
		}
		return _param != null && (bool)_param.value == true;
	}

	[HideInInspector]
	[SerializeField]
	private string _triggerID = "";

	void OnValidate()
	{
		// Assigns the ID once, registering a new entry named after the active scene and this
		// component's type.
		if (_triggerID == "")
		{
			TriggerEntry entry = new TriggerEntry() { name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_" + GetType() };
			TriggerDatabase.main.Add(entry);
			_triggerID = entry.id;
		}
	}
	
	void Start()
	{
		// A trigger that is already disabled at start calls PreTrigger on its targets instead of
		// firing them.
		if(isCurrentlyDisabled)
		{
			if(triggerable != null)
			{
				triggerable.PreTrigger();
			}
			foreach(Triggerable t in additionalTriggerables)
			{
				if(t != null)
				{
					t.PreTrigger();
				}
			}
		}
	}


	protected void TriggerUsed (TriggerState state)
	{
		if (!isCurrentlyDisabled)
		{
			// Use is recorded before the targets run, and only for Entered; other states pass
			// straight through.
			if (state == TriggerState.Entered)
			{
				_wasTriggeredThisLoad = true;

				if (triggerFrequency == TriggerFrequency.IfNotFlagSet)
				{
					GlobalVariableManager.main.SetFlag(conditionalFlag, true);
				}
				else if (triggerFrequency == TriggerFrequency.IfFlagSet)
				{
					GlobalVariableManager.main.SetFlag(conditionalFlag, false);
				}
				else if (triggerFrequency == TriggerFrequency.OncePerSave && TriggerDatabase.main.GetEntry(_triggerID) != null)
				{
					TriggerDatabase.main.GetEntry(_triggerID).SetUsed();
				}
			}

			if (triggerable != null)
			{
				triggerable.Trigger(state);
			}
			foreach(Triggerable t in additionalTriggerables)
			{
				if(t != null)
				{
					t.Trigger(state);
				}
			}

			if (onTriggered != null)
			{
				onTriggered(state);
			}
		}
	}

	public void Reset()
	{
		_wasTriggeredThisLoad = false;
		OnReset();
	}

	public virtual void OnReset()
	{ }

	public void EditorTrigger(TriggerState state)
	{
		TriggerUsed(state);
	}
}
