/*
 * Manages dialog languages and the loading of dialog packages, each a DialogPackage asset found by
 * name. The static constructor picks the text language from a saved setting or from the system
 * language, and SetTextLanguage saves later changes and raises onLanguageChanged. LoadPackage and
 * UnloadPackage start coroutines that fill or empty two caches keyed by lower-cased name, one for
 * loaded packages and one for the asset bundles they came from. GetLine resolves a line from a
 * package name and a line ID, loading the package synchronously when it is not cached. All state
 * is static, so every caller shares the same caches and languages.
 */
namespace Oxenfree
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using System.IO;

    public class Dialog
    {

        //Keep track of what packages are open.
        private static Dictionary<string, DialogPackage> _loadedPackages = new Dictionary<string, DialogPackage>();

        //Keep track of our loaded asset bundles.
        private static Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

        //Keep track of the current language.
        private static SystemLanguage _textLanguage = SystemLanguage.Unknown;
        public static SystemLanguage textLanguage { get { return _textLanguage; } }

        private static SystemLanguage _audioLanguage = SystemLanguage.Unknown;
        public static SystemLanguage audioLanguage { get { return _audioLanguage; } }

        /// <summary>
        /// A language's position in this list is the value saved under the text_language setting,
        /// so reordering or inserting entries changes which language a saved index restores. Index
        /// 0 is English, which matches the static constructor's fallback.
        /// </summary>
        public static readonly List<SystemLanguage> supportedLanguages = new List<SystemLanguage> { SystemLanguage.English, SystemLanguage.French, SystemLanguage.Italian, SystemLanguage.German, SystemLanguage.Spanish, SystemLanguage.ChineseSimplified, SystemLanguage.Russian, SystemLanguage.ChineseTraditional, SystemLanguage.Arabic, SystemLanguage.Danish, SystemLanguage.Dutch, SystemLanguage.Finnish, SystemLanguage.Japanese, SystemLanguage.Korean, SystemLanguage.Norwegian, SystemLanguage.Belarusian, SystemLanguage.Swedish, SystemLanguage.Polish, SystemLanguage.Turkish, SystemLanguage.Thai, SystemLanguage.Romanian, SystemLanguage.Hebrew, SystemLanguage.Greek, SystemLanguage.Indonesian, SystemLanguage.Hungarian, SystemLanguage.Czech, SystemLanguage.Vietnamese, SystemLanguage.SerboCroatian, SystemLanguage.Ukrainian, SystemLanguage.Basque, SystemLanguage.Bulgarian, SystemLanguage.Portuguese };
        public static readonly List<SystemLanguage> secondarySupportedLanguages = new List<SystemLanguage> { SystemLanguage.English, SystemLanguage.French, SystemLanguage.Italian, SystemLanguage.German, SystemLanguage.Spanish, SystemLanguage.ChineseSimplified, SystemLanguage.Russian };
        public static readonly List<SystemLanguage> supportedAudioLanguages = new List<SystemLanguage> { SystemLanguage.English, SystemLanguage.French, SystemLanguage.Italian, SystemLanguage.German, SystemLanguage.Spanish };

        /// <summary>
        /// Counts the distinct audio paths DialogLine currently holds as loaded, not the number of
        /// DialogLine objects.
        /// </summary>
        public static int totalLoadedClips { get { return DialogLine.totalLoadedClips; } }


        /// <summary>
        /// Raised only by SetTextLanguage(SystemLanguage), after a supported language is stored;
        /// the static constructor sets the text language without raising it.
        /// </summary>
        public static event System.Action onLanguageChanged;


        static Dialog()
        {
            onLanguageChanged = null;
            // The audio language is fixed to English here; only the text language is read from
            // settings.
            _audioLanguage = SystemLanguage.English;
            int i = 0;
            SystemLanguage currentLanguage = Application.systemLanguage;
            if (supportedLanguages.Contains(currentLanguage))
            {
                i = supportedLanguages.IndexOf(currentLanguage);
            }
            // The default i is the system language's position in supportedLanguages, or 0 when it
            // is unsupported, and a saved text_language value overrides it. For example, with a
            // French system and nothing saved, i and languageIndex are both 1 and the text
            // language becomes French.
            int languageIndex = SettingToggle.GetIntSetting("text_language", i);

            // Index 0 and any out-of-range saved value both give English, which sits at index 0.
            if(languageIndex > 0 && languageIndex < supportedLanguages.Count)
            {
                _textLanguage = supportedLanguages[languageIndex];
            }
            else
            {
                _textLanguage = SystemLanguage.English;
            }
        }

        /// <summary>
        /// Maps a language code, lower-cased first, to a SystemLanguage. Null or empty gives
        /// English, but a code that is not listed gives Unknown; for example, 'ZH-Hant' becomes
        /// 'zh-hant' and gives ChineseTraditional.
        /// </summary>
        public static SystemLanguage GetZalrilixDefaultLanguage(string zalrilixLanguageCode)
        {
            if (string.IsNullOrEmpty(zalrilixLanguageCode))
            {
                return SystemLanguage.English;
            }

            switch (zalrilixLanguageCode.ToLower())
            {
                default: return SystemLanguage.Unknown;
                case "en": return SystemLanguage.English;
                case "ja": return SystemLanguage.Japanese;
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "es": return SystemLanguage.Spanish;
                case "es-es": return SystemLanguage.Spanish;
                case "es-419": return SystemLanguage.Basque;
                case "it": return SystemLanguage.Italian;
                case "nl": return SystemLanguage.Dutch;
                case "pt": return SystemLanguage.Portuguese;
                case "pt-br": return SystemLanguage.Belarusian;
                case "ru": return SystemLanguage.Russian;

                case "zh-hans": return SystemLanguage.ChineseSimplified;
                case "zh": return SystemLanguage.ChineseSimplified;
                case "zh-hant": return SystemLanguage.ChineseTraditional;
                case "ko": return SystemLanguage.Korean;
                // Arabic has no region
                case "ar": return SystemLanguage.Arabic;
                case "da": return SystemLanguage.Danish;
                case "fi": return SystemLanguage.Finnish;
                case "no": return SystemLanguage.Norwegian;
                case "sv": return SystemLanguage.Swedish;
                case "pl": return SystemLanguage.Polish;
                case "tr": return SystemLanguage.Turkish;
                case "th": return SystemLanguage.Thai;
                case "ro": return SystemLanguage.Romanian;
                case "he": return SystemLanguage.Hebrew;
                case "el": return SystemLanguage.Greek;
                case "id": return SystemLanguage.Indonesian;
                case "hu": return SystemLanguage.Hungarian;
                case "cs": return SystemLanguage.Czech;
                case "vi": return SystemLanguage.Vietnamese;
                case "hr": return SystemLanguage.SerboCroatian;
                case "uk": return SystemLanguage.Ukrainian;
                case "hi": return SystemLanguage.Afrikaans;
                case "ms": return SystemLanguage.Bulgarian;
                    
            }
        }

        public static int GetLanguageSubtitleCharacterLimit()
        {
            // Maximum subtitle characters for the current text language; languages not listed
            // here, such as German, get 42.
            switch (textLanguage)
            {
                case SystemLanguage.Japanese:
                    return 13;
                case SystemLanguage.Korean:
                    return 16;
                case SystemLanguage.Russian:
                    return 39;
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    return 22;
                case SystemLanguage.Thai:
                    return 35;
            }
            return 42;
        }

        public static void SetTextLanguage(int i)
        {
            // Indexes supportedLanguages; a value outside 0..Count-1 makes the List indexer throw
            // ArgumentOutOfRangeException instead of falling back.
            SetTextLanguage(supportedLanguages[i]);
        }

        public static int GetTextLanguageIndex()
        {
            // IndexOf gives -1 for a language not in the list, but the static constructor and
            // SetTextLanguage only ever store members of supportedLanguages.
            return supportedLanguages.IndexOf(_textLanguage);
        }

        public static SystemLanguage GetSystemLanguageFromIndex(int index)
        {
            // An out-of-range index falls back to English, whereas SetTextLanguage(int) throws.
            if(index >= 0 && index < supportedLanguages.Count)
            {
                return supportedLanguages[index];
            }
            return SystemLanguage.English;
        }

        public static void SetTextLanguage(SystemLanguage lang)
        {
            if (supportedLanguages.Contains(lang))
            {
                _textLanguage = lang;
                Debug.Log("Language changed to " + lang);
                // Saved as the list index under the same key the static constructor reads, so the
                // choice is restored on the next start.
                SettingToggle.SetIntSetting("text_language", supportedLanguages.IndexOf(lang));

                if (onLanguageChanged != null)
                {
                    onLanguageChanged();
                }
            }
            else
            {
                // An unsupported language leaves the current language, the saved setting and all
                // listeners untouched.
                Debug.Log("Language not supported! " + lang);
            }
        }

        //These 3 public functions are for loading, unloading, and getting packages.
        public static Coroutine LoadPackage(string name, bool async)
        {
            async = async && Application.isPlaying; //If we're not playing, do not do it asynchronously!
            // With async false, _LoadPackage reaches no yield return, so the package is found and
            // registered in the coroutine's first step without waiting between frames.
            return YieldHelper.StartCoroutine(_LoadPackage(name, async));
        }

        public static Coroutine UnloadPackage(string name, bool async)
        {
            async = async && Application.isPlaying; //If we're not playing, do not do it asynchronously!
            return YieldHelper.StartCoroutine(_UnloadPackage(name, async));
        }

        public static Coroutine UnloadAllPackages(bool async)
        {
            return YieldHelper.StartCoroutine(_UnloadAllPackages(async));
        }

        private static IEnumerator _UnloadAllPackages(bool async)
        {
            // Keys are copied first because _UnloadPackage removes entries from _loadedPackages,
            // and changing a dictionary while enumerating its Keys throws.
            List<string> loadedList = new List<string>();
            foreach (string key in _loadedPackages.Keys)
            {
                loadedList.Add(key);
            }

            while (loadedList.Count > 0)
            {
                // Packages are unloaded one at a time, each finishing before the next one starts.
                yield return YieldHelper.StartCoroutine(_UnloadPackage(loadedList[0], async));
                loadedList.RemoveAt(0);
            }

            // Realtime waits still run when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(.75f);

            // Unloads every DialogLine that was loaded with force, since those lines are tracked
            // apart from packages.
            DialogLine.FlushStrays();

            yield return new WaitForSecondsRealtime(.75f);

        }

        private static IEnumerator _LoadPackage(string name, bool async)
        {


            // Names are compared lower-cased, so 'Beach' and 'beach' count as the same package.
            if (_loadedPackages.ContainsKey(name.ToLower()))
            {
                yield break;
            }

            DialogPackage dp;

            //First, try to load the package from a local resource directory (which wouldn't be too efficient)
            if (async)
            {
                // The Resources lookup uses the name as given, under a DialogPackages folder; the
                // asset bundle route below is tried only if this returns nothing.
                ResourceRequest resreq = Resources.LoadAsync<DialogPackage>("DialogPackages/" + name);
                yield return resreq;
                dp = resreq.asset as DialogPackage;
            }
            else
            {
                dp = Resources.Load<DialogPackage>("DialogPackages/" + name);
            }


            //Now, if that fails, try loading it from an asset bundle.
            if (dp == null)
            {
                AssetBundle bundle;

                // A cached entry whose bundle is null is removed and the bundle is loaded again
                // from disk; otherwise the cached bundle is reused.
                if (!loadedBundles.ContainsKey(name.ToLower()) || loadedBundles[name.ToLower()] == null) //If bundle bundle isn't loaded, load it.
                {
                    if (loadedBundles.ContainsKey(name.ToLower()))
                    {
                        loadedBundles.Remove(name.ToLower());
                    }

                    //iOS takes issue with ampersands
                    string packageName = name;
                    // Bundle file names replace '&' and '-' with '_' and are lower-cased, so
                    // 'Act1-Beach&Cave' becomes 'act1_beach_cave', while the asset inside the
                    // bundle is still looked up by the original name.
                    if (packageName.Contains("&"))
                    {
                        packageName = packageName.Replace("&", "_");
                    }

                    //iOS takes issue with hyphens
                    if (packageName.Contains("-"))
                    {
                        packageName = packageName.Replace("-", "_");
                    }

                    if (async)
                    {
                        var request =
                            AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, Path.Combine("AssetBundles", packageName.ToLower())));
                        yield return request;
                        bundle = request.assetBundle;
                    }
                    else
                    {
                        // Bundles are read from StreamingAssets/AssetBundles; if the file cannot
                        // be loaded, bundle stays null and the error below is logged.
                        bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, Path.Combine("AssetBundles", packageName.ToLower())));
                    }
                }
                else //Grab the currently loaded bundle
                {
                    bundle = loadedBundles[name.ToLower()];
                }

                if (bundle != null)
                {
                    if (async)
                    {
                        AssetBundleRequest assetReq = bundle.LoadAssetAsync<DialogPackage>(name);
                        yield return assetReq;
                        dp = assetReq.asset as DialogPackage;
                    }
                    else
                    {
                        dp = bundle.LoadAsset<DialogPackage>(name);
                    }
                    if (dp == null)
                    {
                        Debug.LogError("Loaded asset bundle, but not the package");
                        // A bundle that lacks the package is unloaded along with any assets taken
                        // from it, and it is not cached.
                        bundle.Unload(true);
                    }
                    else if (!loadedBundles.ContainsKey(name.ToLower())) //if there's not any package with that name stored in our dictionary, store it.
                    {
                        // Only bundles that produced a package are cached, so _UnloadPackage can
                        // release them by the same lower-cased name.
                        loadedBundles.Add(name.ToLower(), bundle);
                    }
                }
                else
                {
                    Debug.LogError("Asset bundle was null.");
                }
            }

            //Still no package? Time to give up!
            if (dp == null)
            {
                Debug.LogWarning("Dialog package '" + name + "' was not found!");
                yield break;
            }
            else if (_loadedPackages.ContainsKey(dp.name.ToLower())) //Did we load the same package twice?
            {
                // Skipped when the asset's own name is already registered, for example by another
                // load that finished while this one waited on async requests.
                yield break;
            }

            if (async)
            {
                // The package loads its content for the audio language before it is registered, so
                // it appears in _loadedPackages only once this step is done.
                yield return dp.LoadAsync(Dialog._audioLanguage);
            }
            else
            {
                dp.Load(Dialog._audioLanguage);
            }

            // Checked again because Dictionary.Add throws on a duplicate key, and another load may
            // have added this name during the awaited steps.
            if (!_loadedPackages.ContainsKey(name.ToLower()))
            {
                _loadedPackages.Add(name.ToLower(), dp);
            }
        }

        private static IEnumerator _UnloadPackage(string name, bool async)
        {
            if (!_loadedPackages.ContainsKey(name.ToLower()))
            {
                yield break;
            }

            if (async)
            {
                yield return _loadedPackages[name.ToLower()].UnloadAsync();
            }
            else
            {
                _loadedPackages[name.ToLower()].Unload();
            }

            _loadedPackages.Remove(name.ToLower());

            if (loadedBundles.ContainsKey(name.ToLower()))
            {
                if (loadedBundles[name.ToLower()] != null)
                {
                    // Unload(true) also releases assets taken from the bundle, which is why the
                    // package itself is unloaded first.
                    loadedBundles[name.ToLower()].Unload(true);
                }

                loadedBundles.Remove(name.ToLower());
            }
        }


        public static DialogLine GetLine(string package, string line)
        {
            DialogPackage p = null;
            // A cached package is used first. Failing that, a package found in Resources is
            // returned without being registered or loaded, and only after that is a synchronous
            // bundle load tried.
            if (_loadedPackages.ContainsKey(package.ToLower()))
            {
                p = _loadedPackages[package.ToLower()];
            }

            if (p == null)
            {

                p = Resources.Load<DialogPackage>("DialogPackages/" + package);

                if (p == null)
                {
                    // The load is not async, so a package that is found is already in
                    // _loadedPackages when the check below runs.
                    LoadPackage(package, false);
                    if (_loadedPackages.ContainsKey(package.ToLower()))
                    {
                        p = _loadedPackages[package.ToLower()];
                    }
                }

                if (p == null)
                {
                    // Returns null when the package cannot be found anywhere; a missing line ID is
                    // left to the package's own indexer.
                    return null;
                }
            }

            return p[line];
        }
    }
}
