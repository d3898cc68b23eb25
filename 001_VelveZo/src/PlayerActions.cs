using InControl;

/// <summary>
/// The player's input actions. Bindings are added by the owner (PlayerCharacter, Map, MapZoom,
/// FinalePhotoCamera); the composite actions read the directional actions they are built from.
/// </summary>
public class PlayerActions : PlayerActionSet
{
    public PlayerAction moveLeft;
    public PlayerAction moveRight;
    public PlayerAction moveForward;
    public PlayerAction moveBackward;
    public PlayerTwoAxisAction move;

    public PlayerAction tuneLeft;
    public PlayerAction tuneRight;
    public PlayerAction tuneUp;
    public PlayerAction tuneDown;
    public PlayerAction tuneScrollUp;
    public PlayerAction tuneScrollDown;
    public PlayerOneAxisAction tune;
    public PlayerTwoAxisAction tapePlayerDir;

    public PlayerAction toggleRadio;
    public PlayerAction toggleMap;

    public PlayerAction chooseLeft;
    public PlayerAction chooseRight;
    public PlayerAction chooseTop;

    public PlayerAction interact;
    public PlayerAction pause;
    public PlayerAction debugFF;

    public PlayerActions()
    {
        moveLeft = CreatePlayerAction("Move Left");
        moveRight = CreatePlayerAction("Move Right");
        moveForward = CreatePlayerAction("Move Forward");
        moveBackward = CreatePlayerAction("Move Backward");
        // Negative then positive per axis: left and right for x, backward and forward for y.
        move = CreateTwoAxisPlayerAction(moveLeft, moveRight, moveBackward, moveForward);

        tuneLeft = CreatePlayerAction("Tune Left");
        tuneRight = CreatePlayerAction("Tune Right");
        tuneUp = CreatePlayerAction("Tune Up");
        tuneDown = CreatePlayerAction("Tune Down");
        tuneScrollUp = CreatePlayerAction("Tune Scroll Up");
        tuneScrollDown = CreatePlayerAction("Tune Scroll Down");
        tune = CreateOneAxisPlayerAction(tuneLeft, tuneRight);
        // The tape player is steered with the same directions as the tuning dial.
        tapePlayerDir = CreateTwoAxisPlayerAction(tuneLeft, tuneRight, tuneDown, tuneUp);

        toggleRadio = CreatePlayerAction("Toggle Radio");
        toggleMap = CreatePlayerAction("Toggle Map");

        chooseLeft = CreatePlayerAction("Choose Left");
        chooseRight = CreatePlayerAction("Choose Right");
        chooseTop = CreatePlayerAction("Choose Top");

        interact = CreatePlayerAction("Interact");
        pause = CreatePlayerAction("Pause");
        debugFF = CreatePlayerAction("Debug Fast Forward");
    }
}
