/*
 * Runs the in-game pause menu on top of UIMenu. Resume is signalled through the onResume event.
 * Quitting reloads the default save with the menu shown. Other buttons change language, play a
 * movie level, open a link, report or clear achievements, show a test message and wipe the save.
 * The wipe shares MainMenu's static _isRestarting guard, so one wipe from either menu runs at a
 * time until loading completes.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;
using System.Collections.Generic;
using Oxenfree;

public class PauseMenu : UIMenu {
    [SerializeField]
    private List<string> _keyMovie = new List<string>();
    [SerializeField]
    private List<string> _urlMovie = new List<string>();
    public Button helpButton;

    public Dropdown langDropdown;
    /// <summary>
    /// Set by the first OnQuit and not reset in this class, so later quits from the same instance
    /// do nothing.
    /// </summary>
    private bool _quitting;
    public event MessageDelegate onResume;
    
    public void OnQuit() {
        if(!_quitting) {
            // These flags make the reload stop at the main menu rather than starting a scene.
            LevelLoader.main.beginSceneOnLoad = false;
            LevelLoader.main.showMenuOnLoad = true;
            SaveUtility.LoadGame(GlobalValueManager.main.defaultSaveKey);
            _quitting = true;
        }
    }
    
    public void OnQuitGame() {
        Application.Quit();
    }
    
    public void RestorePurchase() {
    }
    
    public void AttemptPurchase() {
    }

    private void PurchaseSuccess() {
    }
    
    public void OnResume() {
        // Null when nothing has subscribed.
        if(onResume != null) {
            onResume();
        }
    }

    public void Start() {
        if(Social.Active.localUser == null) {
            if(helpButton != null) {
                helpButton.interactable = false;
            }
        }

        // The dropdown is optional on this menu.
        if(langDropdown != null) {
            langDropdown.value = Dialog.GetTextLanguageIndex();
        }
    }

    public void LaunchAchievementsUI() {
        Social.ShowAchievementsUI();
    }
    
    public void SetLanguage(int index) {
        Dialog.SetTextLanguage(index);
    }
    
    public void TestAchievement() {
        // Reports full progress on the story achievement and ignores whether the report succeeded.
        Social.ReportProgress("STORY_COMPLETE", 100.0, delegate (bool success) {});
    }
    
    public void DestroySavePlus() {
        StaticScriptCommands.SetNewGamePlus(false);
        DestroySaveData();
    }

    public void OnGoToVideo(string levelName) {
        // Loads the level directly with autosave off and the scene starting at once, after
        // clearing the current polaroid.
        LevelLoader.main.autosaveEnabled = false;
        LevelLoader.main.beginSceneOnLoad = true;
        LevelLoader.main.showMenuOnLoad = false;
        PolaroidManager.currentPolaroid = "";
        LevelLoader.main.LoadLevel(levelName);
    }

    public void OnGoToSkybound() {
        MainMenu.OpenURL("https://accounts.skybound.com/web/register/register.php?site=oxenfree");
    }

    public void DestroySaveData() {
        // Fixes an issue where it could be run multiple times a frame
		if(MainMenu._isRestarting) return;

        MainMenu._isRestarting = true;

        // The profile is deleted before the loader flags are set and the default save is loaded,
        // the same order as MainMenu.DestroySaveData.
        SaveUtility.DeleteProfile(SaveUtility.currentProfile);
        LevelLoader.main.beginSceneOnLoad = false;
        LevelLoader.main.showMenuOnLoad = true;
		
        SaveUtility.LoadGame(GlobalValueManager.main.defaultSaveKey);

        LevelLoader.ExecuteAfterLoad(() => MainMenu._isRestarting = false);
    }
    
    public void SaveSettingsForZalrilixCloud() {
    }
    
    public void TestGalaxyStat() {
    }
    
    public void ChangeUser() {
    }

    public void InitiateHelp() {
    }
    
    public void TestMessageScreen() {
        
        // The OK callback logs and returns true.
        MessageScreen.ShowOKScreen(
			GlobalValueManager.main.okMessage,
			"Test", 
			"This is a test",
			"OK", 
			()=> {Debug.Log("OK"); return true;}
			);
        
    }
    
    public void SimulateUserChange() {
        SplashScreens.UserChanged();
    }
    
    public void UpdateLowPerformanceSetting(bool on) {
        // Mobile platforms always use the low-performance mode.
        DisableOnLowPerformance.UpdateAll(StaticScriptCommands.IsMobilePlatform() ? true : on);
    }

    public void ClearAchievements() {
        // Stats are cleared only in debug builds.
        if(Debug.isDebugBuild) {
            UnityEngine.SocialPlatforms.Steamworks.Steamworks s = (UnityEngine.SocialPlatforms.Steamworks.Steamworks)Social.Active;
            if(s != null) {
                s.ClearAllStats();
            }
        }
    }
}
