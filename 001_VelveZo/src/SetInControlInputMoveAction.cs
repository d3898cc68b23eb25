/*
 * Gives an InControlInputModule on the same object its own InControl menu actions. Start builds
 * the action set and binds arrow keys, d-pad and left stick to four directions, which are combined
 * into a two-axis move action. Return, keypad Enter and Action1 are bound to submit, and Escape
 * and Action2 to cancel. All three actions are handed to the module. Without the module, Start
 * only logs.
 */
using UnityEngine;
using InControl;

public class SetInControlInputMoveAction : MonoBehaviour
{
    private MenuMoveActions _menuMoveActions;

    void Start()
    {
        if (GetComponent<InControlInputModule>() != null)
        {
            Debug.Log("Setting menu input actions");

            _menuMoveActions = new MenuMoveActions();

            _menuMoveActions.moveLeft.AddDefaultBinding(Key.LeftArrow);
            _menuMoveActions.moveLeft.AddDefaultBinding(InputControlType.DPadLeft);
            _menuMoveActions.moveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);

            _menuMoveActions.moveRight.AddDefaultBinding(Key.RightArrow);
            _menuMoveActions.moveRight.AddDefaultBinding(InputControlType.DPadRight);
            _menuMoveActions.moveRight.AddDefaultBinding(InputControlType.LeftStickRight);

            _menuMoveActions.moveUp.AddDefaultBinding(Key.UpArrow);
            _menuMoveActions.moveUp.AddDefaultBinding(InputControlType.DPadUp);
            _menuMoveActions.moveUp.AddDefaultBinding(InputControlType.LeftStickUp);

            _menuMoveActions.moveDown.AddDefaultBinding(Key.DownArrow);
            _menuMoveActions.moveDown.AddDefaultBinding(InputControlType.DPadDown);
            _menuMoveActions.moveDown.AddDefaultBinding(InputControlType.LeftStickDown);

            // The module reads menu movement from the combined two-axis action, not from the four
            // single directions.
            GetComponent<InControlInputModule>().MoveAction = _menuMoveActions.move;

            _menuMoveActions.submit.AddDefaultBinding(Key.Return);
            _menuMoveActions.submit.AddDefaultBinding(Key.PadEnter);

            _menuMoveActions.cancel.AddDefaultBinding(Key.Escape);

            _menuMoveActions.submit.AddDefaultBinding(InputControlType.Action1);
            _menuMoveActions.cancel.AddDefaultBinding(InputControlType.Action2);

            GetComponent<InControlInputModule>().SubmitAction = _menuMoveActions.submit;
            GetComponent<InControlInputModule>().CancelAction = _menuMoveActions.cancel;
        }
        else
        {
            Debug.Log("Menu input actions could not be set.");
        }
    }

    /// <summary>
    /// The constructor only creates the named actions and links them; it adds no bindings, which
    /// Start supplies afterward.
    /// </summary>
    public class MenuMoveActions : PlayerActionSet
    {
        public PlayerAction moveLeft;
        public PlayerAction moveRight;
        public PlayerAction moveUp;
        public PlayerAction moveDown;
        public PlayerTwoAxisAction move;

        public PlayerAction submit;
        public PlayerAction cancel;

        public MenuMoveActions()
        {
            moveLeft = CreatePlayerAction("Menu Left");
            moveRight = CreatePlayerAction("Menu Right");
            moveUp = CreatePlayerAction("Menu Forward");
            moveDown = CreatePlayerAction("Menu Backward");

            // Argument order is negative then positive per axis: left and right for X, down and up
            // for Y, so up reads as positive Y.
            move = CreateTwoAxisPlayerAction(moveLeft, moveRight, moveDown, moveUp);

            submit = CreatePlayerAction("Submit");
            cancel = CreatePlayerAction("Cancel");
        }
    }
}
