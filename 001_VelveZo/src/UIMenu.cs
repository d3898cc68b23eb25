/*
 * Base for menus that show and hide UIGroup screens with timed fades. Enable and disable requests
 * run as coroutines that join a per-menu queue and wait until they reach its front, so fades run
 * one at a time in request order. While a screen fades in, the event system is off so input cannot
 * reach half-shown items. Static deep-link fields choose the screen and item to show the next time
 * any menu is enabled, and OnEnable consumes and clears them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Oxenfree;

public class UIMenu : MonoBehaviour {
    /// <summary>
    /// Static and shared by every menu: set through SetDeepLink and cleared by the next OnEnable of
    /// any menu.
    /// </summary>
    private static string _currentDeepLinkID = "";
    private static string _currentMessage = "";
    [System.Serializable]
    public class DeepLink {
        public UIGroup group;
        public string id = "";
    }

    public List<DeepLink> deepLinks = new List<DeepLink>();

    private Queue<UIGroup> _fadeQueue = new Queue<UIGroup>();
    private EventSystem _fadeEventSystem;

    public UIGroup defaultScreen;
    void OnEnable() {
		// Falls back to defaultScreen when the link id is empty or matches no entry.
		UIGroup selectedGroup = defaultScreen;
		if(!string.IsNullOrEmpty(_currentDeepLinkID)) {
			foreach(DeepLink link in deepLinks) {
				if(link.id == _currentDeepLinkID) {
					selectedGroup = link.group;
					break;
				}
			}
		}
        
		if(selectedGroup != null ) {
			EnableScreen(selectedGroup);
			if(!string.IsNullOrEmpty(_currentMessage)) {
				// The message names an item to enable inside the chosen group.
				selectedGroup.SetItemEnabled(_currentMessage);
			}
        }
        
		_currentDeepLinkID = "";
		_currentMessage = "";
        ControlModeManager.Init();
    }

    /// <summary>
    /// Turning the menu off stops its fades, so their groups leave the queue and the event system
    /// a fade turned off comes back on.
    /// </summary>
    void OnDisable() {
        _fadeQueue.Clear();
        if(_fadeEventSystem != null) {
            _fadeEventSystem.enabled = true;
            _fadeEventSystem = null;
        }
    }

	/// <summary>
	/// In controller mode the current event system's GraphicRaycaster is turned off; any other mode
	/// turns it back on.
	/// </summary>
	private void OnControlModeChange(ControlMode mode)
	{
		// Disable the mouse if we're in controller mode
        if(EventSystem.current != null && EventSystem.current.GetComponent<GraphicRaycaster>() != null)
        {
		    EventSystem.current.GetComponent<GraphicRaycaster>().enabled = mode != ControlMode.Controller;
        }
	}
    
    public void EnableScreen(UIGroup group) {
        StartCoroutine(_EnableScreen(group));
    }
    
    public void DisableScreen(UIGroup group) {
        StartCoroutine(_DisableScreen(group));
    }

	public static void SetDeepLink(string groupID, string message = "") {
		_currentDeepLinkID = groupID;
		_currentMessage = message;
    }

	public static void ClearDeepLink() {
		_currentDeepLinkID = "";
		_currentMessage = "";
	}

    private IEnumerator _EnableScreen(UIGroup group) {
        if(group == null) yield break;
        
        // Each request joins the queue and polls every frame until it reaches the front.
        _fadeQueue.Enqueue(group);
        
        while(_fadeQueue.Peek() != group) {
            yield return null;
        }

        // Covers a group destroyed while waiting: the request leaves the queue so later requests
        // can run.
        if(group == null) { _fadeQueue.Dequeue(); yield break; }

        EventSystem evSysRef = EventSystem.current;
        if(evSysRef == null)
        {
            // Creates an event system when the scene has none, so there is one to switch off and
            // on.
            var go = new GameObject();
            evSysRef = go.AddComponent<UnityEngine.EventSystems.EventSystem>();
            go.AddComponent<InControl.InControlInputModule>();

            Debug.Log("Had to create a new EventSystem...");
        }

        evSysRef.enabled = false;
        // Remembered so OnDisable can turn the event system back on if the menu is disabled
        // mid-fade.
        _fadeEventSystem = evSysRef;
        group.Enable(true);
        // Unscaled time lets the fade finish even when Time.timeScale is 0.
        yield return WaitForUnscaledSeconds.Wait(group.enableTime);

        evSysRef.enabled = true;
        _fadeEventSystem = null;
        // The default item is selected only after input is back on, and one more frame passes
        // before the queue moves on.
        group.SetDefaultItem();
        yield return null;
        
        // Dequeuing releases the next waiting request.
        _fadeQueue.Dequeue();
    }
    
    private IEnumerator _DisableScreen(UIGroup group) {
        if(group == null) yield break;
        
        _fadeQueue.Enqueue(group);
        
        while(_fadeQueue.Peek() != group) {
            yield return null;
        }

        if(group == null) { _fadeQueue.Dequeue(); yield break; }

        EventSystem evSysRef = EventSystem.current;
        if(evSysRef == null)
        {
            var go = new GameObject();
            evSysRef = go.AddComponent<UnityEngine.EventSystems.EventSystem>();
            go.AddComponent<InControl.InControlInputModule>();

            Debug.Log("Had to create a new EventSystem...");
        }

        // Hiding does not switch the event system off, but it is switched on after the wait.
        group.Enable(false);
        yield return WaitForUnscaledSeconds.Wait(group.disableTime);
        evSysRef.enabled = true;
        
        _fadeQueue.Dequeue();
    }
}
