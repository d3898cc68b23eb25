/*
 * Drives the main menu screen on top of UIMenu. Start creates the main canvas, disables help when
 * there is no local social user, syncs the language dropdown and checks audio sources. Button
 * handlers start play after a delay, change language, open links, pulse the controller and wipe
 * the save. Wiping deletes the current profile and reloads the default save with the menu shown.
 * The static _isRestarting flag, shared with PauseMenu, guards the wipe and is cleared once
 * loading finishes.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;
using System.Collections.Generic;
using Oxenfree;

public class MainMenu : UIMenu {
    [SerializeField]
    private List<string> _keyMovie = new List<string>();
    [SerializeField]
    private List<string> _urlMovie = new List<string>();
    public Button helpButton;
    public UIGroup mainScreen;
    public UIGroup iapScreen;
    public Dropdown langDropdown;
    /// <summary>
    /// Set by either menu while a save wipe is in flight and reset after the reload, so a second
    /// wipe started before then returns at once.
    /// </summary>
    public static bool _isRestarting;
    
    void Start() {
        MainCanvas.Create();
        
        if(Social.Active.localUser == null) {
            if(helpButton != null) {
                helpButton.interactable = false;
            }
        }
        
        langDropdown.value = Dialog.GetTextLanguageIndex();
        
        MasterVolumeManager.main.CheckAndProcessAudioSources();
    }
    
    void Update() {
        // Every 801st frame, unloads unused assets, forces a garbage collection and records the
        // time on PlayerCharacter.
        if(Time.frameCount % 801 == 0) {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            PlayerCharacter.lastTimeUnloadedAssets = Time.time;
        }
    }

    public void OnPlay(float delay = 0f) {
        // Invoke finds the method by name, so the string must stay "_OnPlay"; delay is in seconds
        // of scaled time.
        Invoke("_OnPlay", delay);
    }

    void _OnPlay() {
        LevelLoader.main.BeginScene();
        // The menu removes itself once the scene has been started.
        Destroy(gameObject);
    }
    
    /// <summary>
    /// True only when no game has started and the "ngp_avail" setting is off; otherwise false.
    /// </summary>
    static bool WillStartNewGame() {
        if(!GlobalVariableManager.main.GetFlag("global_gamestarted") && SettingToggle.GetAlwaysUserSpecificSettingStatic("ngp_avail", false)) {
            return false;
        }

        if(GlobalVariableManager.main.GetFlag("global_gamestarted")) {
            return false;
        }

        return true;
    }
    
    public void RestorePurchase() {
    }
    
    public void AttemptPurchase() {
    }
    
    public void OpenPurchaseScreenOrMain() {
        // Always enables the main screen.
        EnableScreen(mainScreen);
    }
    
    public void SignInGoG() {
    }

    public void LaunchAchievementsUI() {
        Social.ShowAchievementsUI();
    }

    public void SetLanguage(int index) {
        Dialog.SetTextLanguage(index);
    }

    public void ChangeUser() {
    }
    
    public void InitiateHelp() {
    }
    
    public void ShowSupport() {
    }
    
    public void Pulse() {
        StaticScriptCommands.ControllerPulse(1f, 0.2f, 0f, 1f, 1f, 0, 0f);
    }
    
    public void StopPulse() {
        StaticScriptCommands.ControllerVibrate(0f, 1f, 1f, 0, 0);
    }

    public void OnGoToSkybound() {
        OpenURL("https://accounts.skybound.com/web/register/register.php?site=oxenfree");
    }

    /// <summary>
    /// Static so PauseMenu can reuse it.
    /// </summary>
    public static void OpenURL(string url) {
        Application.OpenURL(url);
    }

    public void OnGoToVideo(string levelName) {
        // _keyMovie and _urlMovie are parallel lists: the URL at a level name's index in _keyMovie
        // is opened, so levelName must be in _keyMovie.
        OpenURL(_urlMovie[_keyMovie.IndexOf(levelName)]);
    }

    public void OnQuit() {
        Application.Quit();
    }

    public void DestroySavePlus() {
        // Turns new game plus off before wiping the save.
        StaticScriptCommands.SetNewGamePlus(false);
        DestroySaveData();
    }
    
    public void DestroySaveData() {
        // Prevents the operation from bieng run multiple times a frame.
        if(_isRestarting) return;

        _isRestarting = true;
        
        // Order matters: the profile is deleted first, then the loader is told to stop at the menu
        // instead of starting a scene, and only then is the default save loaded.
        SaveUtility.DeleteProfile(SaveUtility.currentProfile);
        LevelLoader.main.beginSceneOnLoad = false;
        LevelLoader.main.showMenuOnLoad = true;
        
        SaveUtility.LoadGame(GlobalValueManager.main.defaultSaveKey);
        
        LevelLoader.ExecuteAfterLoad(() => _isRestarting = false);
    }
    
    public void UpdateLowPerformanceSetting(bool on) {
        // On mobile the low-performance mode is always on, whatever the toggle says.
        DisableOnLowPerformance.UpdateAll(StaticScriptCommands.IsMobilePlatform() ? true : on);
    }

    public void SaveSettingsForZalrilixCloud() {
    }
}
