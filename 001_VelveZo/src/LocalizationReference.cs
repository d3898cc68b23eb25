/*
 * Stores translated text per language, mirroring the image table. LocalizationEntry keeps language
 * and text pairs. LocalizationReference keeps one database per instance name in a static
 * dictionary, finds or adds entries by their English text, and Translate returns text for an id,
 * falling back to English and then to the input itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StringTranslation {
    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field name still load into the renamed
    /// field.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("language")]
    public SystemLanguage lng;
    [TextArea]
	public string text;
	
	public StringTranslation(SystemLanguage lang, string txt) {
		lng = lang;
		text = txt;
	}
}

[Serializable]
public class LocalizationEntry : DatabaseEntry {
    [UnityEngine.Serialization.FormerlySerializedAs("translations")]
    public List<StringTranslation> trns = new List<StringTranslation>();

	public bool HasLanguage(SystemLanguage lang) {
		return this[lang] != null;
	}
	
	public string this[SystemLanguage lang] {
		get {
			for(int i=0; i<trns.Count; i++) {
				if(lang == trns[i].lng) {
					return trns[i].text;
				}
			}
			return null;
		}
		set {
			for(int i=0; i<trns.Count; i++) {
				if(lang == trns[i].lng) {
					trns[i].text = value;
					return;
				}
			}
			trns.Add( new StringTranslation(lang, value) );
		}
	}
};

public class LocalizationReference : SingletonDatabase<LocalizationEntry> {
    /// <summary>
    /// Caches one database per instance name; a null value means it has not been resolved yet.
    /// </summary>
    private static Dictionary<string, LocalizationReference> _instances = new Dictionary<string, LocalizationReference>();

    public static LocalizationReference GetMain(string instance)
    {
        if(!_instances.ContainsKey(instance))
        {
            // A null placeholder is stored first so the lookup below always finds a key.
            _instances.Add(instance, null);
        }

        LocalizationReference main = _instances[instance];

        if(main == null)
        {

            // getMain fills main for this name and the result is cached; if it stays null, the
            // next call tries again.
            getMain(ref main, instance);
            _instances[instance] = main;
        }
        return main;
    }

	public LocalizationEntry FindLocalizationWithText(SystemLanguage lang, string text) {
		foreach(LocalizationEntry entry in _entries) {
			// Trimmed comparison: English text " Hello " matches "Hello".
			if(entry[lang] != null && entry[lang].Trim() == text.Trim()) {
				return entry;
			}

			if(entry[lang] == text) {
				return entry;
			}
		}
		return null;
	}

    public string AddLocalizationEntry(string name, string english) {
		// Because the lookup trims, adding text that differs only in surrounding spaces returns
		// the existing entry's id.
		LocalizationEntry entry = this.FindLocalizationWithText(SystemLanguage.English, english);
		if( entry == null) {
			entry = new LocalizationEntry();
			entry.name = name;
			entry[SystemLanguage.English] = english;
			this.Add(entry);
		}
		
		return entry.id;
	}

	public string Translate(string textOrID, SystemLanguage lang) {
		LocalizationEntry entry = GetEntry(textOrID);

        // An unknown id comes back unchanged, so raw text passes through. Example:
        // Translate("Hello", French) with no entry "Hello" returns "Hello".
        if (entry == null) {
            return textOrID;
        }

		if(!entry.HasLanguage(lang)) {
			if(!entry.HasLanguage(SystemLanguage.English)) {
                return textOrID;
			} else {
				return entry[SystemLanguage.English];
			}
		} else {
			return entry[lang];
		}
	}
}
