/*
 * Holds project-wide settings in one shared asset reached through the static main. It stores the
 * default spawn point, UI prefabs, the default save key, the loading and default scene names, the
 * player prefab and message screen prefabs.
 */
using UnityEngine;
using UnityEngine.Events;

public class GlobalValueManager : SingletonAsset {
	private static GlobalValueManager _main;
	public static GlobalValueManager main {
		get {
			// The cached _main is passed by reference to getMain, and the result is stored back
			// before it is returned.
			_main = getMain<GlobalValueManager>(ref _main);
			return _main;
		}
	}

	public string defaultSpawnPoint = "";

    [Header("Prefabs")]
    public Subtitle             defaultSubtitle;
    public DialogueBox          defaultDialog;
    public TalkSelection        defaultChoiceUI;
    public MainCanvas           defaultMainCanvas;
    public Letterbox            defaultLetterbox;
    public Animator             defaultSaveCanvas;
    public Animator             defaultLoadCanvas;
    public MainMenu             mainMenu;
    public PauseMenu            pauseMenu;
    public PauseMenu            mobilePauseMenu;

    [Header("Save / Load")]
	public string defaultSaveKey = "default";

    [Header("Scene Swapping")]
    [SceneReference]
    public string loadingScene;
    [SceneReference]
    public string defaultScene;
    public PlayerCharacter playerCharacterPrefab;

	[Header("Other")]
	public Animator photoNotificationPrefab;
	public Sprite whiteSprite;
	public MessageScreen yesNoMessage;
	public MessageScreen okMessage;
	public MessageScreen iapMessage;
    public ReconcileScreen reconcileMessage;
    public DownloadProgressScreen downloadProgressScreen;
}
