/*
 * Holds one dialog line with its per-language translations and loads that line's audio clip. The
 * language indexer chooses a translation, falling back to English and then to the first entry.
 * Load routes to _LoadAsync or _Load, which share a static reference count per audio path, so
 * lines sharing a path load the clip once. Unload lowers that count and releases the clip from
 * Resources when the count reaches zero. Lines loaded with force are also listed as strays, which
 * FlushStrays unloads.
 */
namespace Oxenfree
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	[System.Serializable]
	public class DialogLine
	{
		private AudioClip _audioClip;
		public AudioClip audioClip{get{return _audioClip;}}

		private bool _isLoaded = false;
		public bool isLoaded{get{return _isLoaded;}}

		public string lineID = "";
		public string character  ="";

		[SerializeField]
		private List<LineTranslation> _translations = new List<LineTranslation>();

		private SystemLanguage _loadedLanguage = SystemLanguage.Unknown;
		public SystemLanguage loadedLanguage{get{return _loadedLanguage;}}
		public int translationCount{get{return _translations.Count;}}

		public string text{get{return this[Dialog.textLanguage].text;}}

		private const int MAX_LINES_LOADED = 100000;

		public DialogLine(string id = "", string chr = "")
		{
			lineID = id;
			character = chr;
		}

		/// <summary>
		/// Returns the exact match, else English, else the first entry; for example, asking for
		/// Thai on a line with only German and English gives English. An empty list makes
		/// _translations[0] throw.
		/// </summary>
		public LineTranslation this[SystemLanguage lang]
		{
			get
			{
				for (int i = 0; i < _translations.Count; i++)
				{
					if (_translations[i].lng == lang)
					{
						return _translations[i];
					}
				}

				for (int i = 0; i < _translations.Count; i++)
				{
					if (_translations[i].lng == SystemLanguage.English)
					{
						return _translations[i];
					}
				}

				return _translations[0];
			}
		}

		public LineTranslation this[int index]
		{
			get
			{
				if (index < 0 || index >= _translations.Count)
				 {
	    	    	throw new System.ArgumentOutOfRangeException();
	    	   	}

    	       	return _translations[index];
			}
		}

		public void CleanTranslations()
		{
			// The i-- after RemoveAt stops the loop from skipping the entry that moves into the
			// removed slot.
			for (int i = 0; i < _translations.Count; i++)
			{
				if (!Dialog.supportedLanguages.Contains(_translations[i].lng))
				{
					_translations.RemoveAt(i);
					i--;
				}
			}
		}

		public void RemoveTranslation(SystemLanguage lang)
		{
			for (int i = 0; i < _translations.Count; i++)
			{
				// Removes only the first translation for the language; any later duplicate stays.
				if (_translations[i].lng == lang)
				{
					_translations.RemoveAt(i);
					return;
				}
			}
		}

		public static int totalLoadedClips{get{return _allLoadedLineStrings.Count;}}

		/// <summary>
		/// Reference count per audio path. For example, with two lines sharing path P, the first
		/// load adds P with 1 and the second raises it to 2. The first Unload drops it to 1 and
		/// clears only that line's fields; the second drops it to 0, removes P and unloads the
		/// clip.
		/// </summary>
		private static Dictionary<string, int> _allLoadedLineStrings = new Dictionary<string, int>();
		private static List<DialogLine> _strayLines = new List<DialogLine>();
		
		//remove all dialog lines that haven't been used.
		public static void FlushStrays()
		{
			foreach(DialogLine dl in _strayLines)
			{
				dl.Unload();
			}
			_strayLines.Clear();
		}

		//Load this line in
		public Coroutine Load(SystemLanguage lang = SystemLanguage.Unknown, bool async = true, bool force = false)
		{
			async = async && Application.isPlaying; //If we're not playing, do not do it asynchronously!

			if (lang == SystemLanguage.Unknown)
			{
				lang = SystemLanguage.English;
			}

			if (_isLoaded)
			{
				// A line holds one language at a time, so asking for a different language releases
				// the current clip first.
				if (lang != _loadedLanguage)
				{
					Unload();
				}
				else
				{
					
					// If we have a persistent version loaded, track this use
					if(!_allLoadedLineStrings.ContainsKey(this[lang].fullAudioPath))
					{
						// Adds the path back with a count of 1 if it left the table while this
						// line stayed loaded, for example after another line sharing the path
						// brought its count to zero.
						_allLoadedLineStrings.Add(this[lang].fullAudioPath, 1);
					}
					
					
					//If we're loaded, we can return right now.
					
					return null;
				}
			}

			// An empty clp ends loading early; a failed load below sets clp to empty, so a missing
			// clip is not searched for again.
			if (this[lang].clp == "") //If we don't have an audio clip
			{
				return null;
			}
			if (async)
			{
				return YieldHelper.StartCoroutine(_LoadAsync(lang, force));
			}
			else
			{
				_Load(lang, force);
				return null;
			}
		}
				
		//Load this line in
		private IEnumerator _LoadAsync(SystemLanguage lang = SystemLanguage.Unknown, bool force = false)
		{
			string myPath = this[lang].fullAudioPath;
			
			//Are we already loaded by someone else?
			if (_allLoadedLineStrings.ContainsKey(myPath) && _allLoadedLineStrings[myPath] > 0)
			{
				// Another line already holds this path, so only the count rises; loading continues
				// so that this line gets its own clip reference.
				_allLoadedLineStrings[myPath] ++;
			}
			//Hard limit on lines loaded:
			else if (_allLoadedLineStrings.Count >= MAX_LINES_LOADED && Application.isPlaying && !force)
			{
				// MAX_LINES_LOADED caps distinct paths, not lines; forced loads and loads outside
				// play mode ignore the cap.
				Debug.Log("Already at max" + _allLoadedLineStrings.Count);
				yield break;
			}
			if (force)
			{
				// A line forced more than once is listed more than once; its later Unload calls
				// from FlushStrays return early because it is no longer loaded.
				_strayLines.Add(this);
			}
			
			//Are we already loaded?
			if (this[lang].eclp != null)
			{
				// A non-null eclp is used as the clip directly, with no Resources request.
				_audioClip = this[lang].eclp;
				_isLoaded = true;
			}
			//Load our path
			else
			{
				ResourceRequest rr = Resources.LoadAsync<AudioClip>(myPath);
				yield return rr;
				_audioClip = rr.asset as AudioClip;
				_isLoaded = _audioClip != null;
			}

			if (_isLoaded)
			{
				_loadedLanguage = lang;
				if (!_allLoadedLineStrings.ContainsKey(myPath))
				{
					_allLoadedLineStrings.Add(myPath, 1);
				}
			}
			else
			{
				Debug.LogWarning("AudioClip at '" + myPath + "' was not found!");
				this[lang].clp = "";
			}
		}
		
		
		private void _Load(SystemLanguage lang = SystemLanguage.Unknown,  bool force = false)
		{
			string myPath = this[lang].fullAudioPath;
			
			//Are we already loaded by someone else?
			if (_allLoadedLineStrings.ContainsKey(myPath) && _allLoadedLineStrings[myPath] > 0)
			{
				_allLoadedLineStrings[myPath] ++;
			}
			//Hard limit on lines loaded:
			else if (_allLoadedLineStrings.Count >= MAX_LINES_LOADED && Application.isPlaying && !force)
			{
				Debug.Log("Already at max " + _allLoadedLineStrings.Count);
				return;
			}
			if (force)
			{
				_strayLines.Add(this);
			}
			
			
			//Are we already loaded?
			if (!_isLoaded)
			{
				//Load us in
				if (this[lang].eclp != null)
				{
					_audioClip = this[lang].eclp;
					_isLoaded = true;
				}
				//Load our ID
				else
				{
					_audioClip = Resources.Load<AudioClip>(myPath);
					_isLoaded = (_audioClip != null);
				}
			}

			if (_isLoaded)
			{
				_loadedLanguage = lang;
				if (!_allLoadedLineStrings.ContainsKey(myPath))
				{
					_allLoadedLineStrings.Add(myPath, 1);
				}
			}
			else
			{
				Debug.LogWarning("AudioClip at '" + myPath + "' was not found!");
				this[lang].clp = "";
			}
		}

		//Unload this line
		public void Unload()
		{
			if (!_isLoaded)
			{
				return;
			}

			string myPath = this[_loadedLanguage].fullAudioPath;

			//If its in the our list of loaded lines, decrement it.
			if (_allLoadedLineStrings.ContainsKey(myPath))
			{
				// The count is lowered before deciding; a line whose path count stays above zero
				// clears only its own fields and leaves the shared clip in memory.
				_allLoadedLineStrings[myPath] --;
				//If you're above 0, you are still being used and cannot unload.

				if (_allLoadedLineStrings[myPath] > 0)
				{

					_isLoaded = false;
					_audioClip = null;
					_loadedLanguage = SystemLanguage.Unknown;
					return;
				}
				else
				{
					_allLoadedLineStrings.Remove(myPath);
				}
			}

			//Unload the audioclip
			if (this[_loadedLanguage].eclp == null)
			{
				// Only clips obtained through Resources are passed to Resources.UnloadAsset; a
				// clip taken from eclp is not unloaded here.
				if (_audioClip != null)
				{
					Resources.UnloadAsset(_audioClip);
					_audioClip = null;
				}
			}

			_isLoaded = false;
			_loadedLanguage = SystemLanguage.Unknown;
		}


	}
}
