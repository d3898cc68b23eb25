/*
 * Maps images to languages in a database of entries. Each ImageLocalizationEntry holds language
 * and sprite pairs searched in order. The ImageLocalizationReference singleton adds entries keyed
 * by their English sprite, and Translate turns an entry id into the sprite for a language, falling
 * back to English.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class ImageTranslation {
	public SystemLanguage language;
	public Sprite image;

	public ImageTranslation(SystemLanguage lang, Sprite img) {
		language = lang;
		image = img;
	}
}

[Serializable]
public class ImageLocalizationEntry : DatabaseEntry {
	public List<ImageTranslation> translations = new List<ImageTranslation>();

	public bool HasLanguage(SystemLanguage lang) {
		return this[lang] != null;
	}
	
	/// <summary>
	/// The getter returns the first matching sprite or null. The setter replaces an existing
	/// language's sprite or appends a new pair, so setting never duplicates a language.
	/// </summary>
	public Sprite this[SystemLanguage lang] {
		get {
			for(int i=0; i<translations.Count; i++) {
				if(lang == translations[i].language) {
					return translations[i].image;
				}
			}
			return null;
		}
		set {
			for(int i=0; i<translations.Count; i++) {
				if(lang == translations[i].language) {
					translations[i].image = value;
					return;
				}
			}
			translations.Add( new ImageTranslation(lang, value) );
		}
	}
};

public class ImageLocalizationReference : SingletonDatabase<ImageLocalizationEntry> {
	private static ImageLocalizationReference _main;
	public static ImageLocalizationReference main {
		get {
			return getMain<ImageLocalizationReference>(ref _main);
		}
	}
	
	/// <summary>
	/// Sprites are compared by reference. A null img matches the first entry that lacks that
	/// language, because the indexer returns null for it.
	/// </summary>
	public ImageLocalizationEntry FindLocalizationWithText(SystemLanguage lang, Sprite img) {
		foreach(ImageLocalizationEntry entry in _entries) {
			if(entry[lang] == img) {
				return entry;
			}
		}
		return null;
	}
	
	/// <summary>
	/// If an entry with the same English sprite exists, its id is returned and name is ignored, so
	/// adding the same sprite twice yields one entry.
	/// </summary>
	public string AddLocalizationEntry(string name, Sprite english) {
		ImageLocalizationEntry entry = this.FindLocalizationWithText(SystemLanguage.English, english);
		if( entry == null) {
			entry = new ImageLocalizationEntry();
			entry.name = name;
			
			entry[SystemLanguage.English] = english;
			this.Add(entry);
		}
		
		return entry.id;
	}
	
	public bool HasEntry(string id, SystemLanguage language) {
		return GetEntry(id) != null && GetEntry(id).HasLanguage(language);
	}
	
	public Sprite Translate(string id, SystemLanguage lang) {
		ImageLocalizationEntry entry = GetEntry(id);
		// An unknown id gives null.
		if(entry == null) return null;
		
		// A missing language falls back to English, and null comes back when English is missing
		// too.
		if(!entry.HasLanguage(lang)) {
			if(!entry.HasLanguage(SystemLanguage.English)) {
				return null;
			} else {
				return entry[SystemLanguage.English];
			}
		} else {
			return entry[lang];
		}
	}
}
