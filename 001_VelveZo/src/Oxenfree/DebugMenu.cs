/*
 * Collects labelled debug entries and turns each one into an on-screen Text object. DebugItem runs
 * an optional callback and then an overridable hook when selected; DebugMenu keeps items in the
 * order they were added, and Build makes one GameObject per item, stacked upward from the
 * bottom-left.
 */
namespace Oxenfree
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	
	
	public class DebugItem
	{
		private string _label = "";
		public string label{get{return _label;}}
		private MessageDelegate onSelect;
		
		public DebugItem(string labelStr, MessageDelegate onSelectCallback = null)
		{
			_label = labelStr;
			onSelect = onSelectCallback;
		}

		/// <summary>
		/// The delegate given to the constructor runs first, then OnSelect, which subclasses can
		/// override to add behaviour.
		/// </summary>
		public void Select()
		{
			if (onSelect != null)
			{
				onSelect();
			}
			OnSelect();
		}

		protected virtual void OnSelect()
		{

		}
	}
	
	
	public class DebugMenu : SingletonBehaviour
	{
		private static DebugMenu _main;
		public static DebugMenu main{get{return getMain<DebugMenu>(ref _main, false, false, false);}}
		
		
		private List<DebugItem> _debugItems = new List<DebugItem>();
		
		public void AddDebugItem(DebugItem item)
		{
			_debugItems.Add(item);
		}
		
		public void Build()
		{
			for (int i = 0; i < _debugItems.Count; i++)
			{
				GameObject g = new GameObject("Debug - " + _debugItems[i].label);
				RectTransform r = g.AddComponent<RectTransform>();
				Text t = g.AddComponent<Text>();
				
				t.text = _debugItems[i].label;
				t.fontSize = 28;
				
				r.anchorMin = Vector2.zero;
				r.anchorMax = Vector2.zero;
				r.pivot = Vector2.zero;
				// Items sit 30 units apart above a 10-unit margin: item 0 at y 10, item 2 at y 70.
				// Each Build call creates new objects for every item in the list.
				r.anchoredPosition = new Vector2(10, 10 + i*30);
			}
		}    
		
	}
}
