/*
 * An EventSystem input module that drives UI selection from named axes and buttons. Each Process
 * call first sends a move event to the selected Selectable, then sends submit or cancel to the
 * selected object on button presses. A stick push fires one move, and the stick must come back
 * inside the dead zone before the next move can fire.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Oxenfree;

[RequireComponent(typeof(EventSystem))]
public class UIInputModule : BaseInputModule
{
    private const float DEAD_ZONE = 0.4f;

    bool _axisReadyForInput = true;

    public string horizontalAxis = "";
    public string verticalAxis = "";
    public string submitButton = "";
    public string cancelButton = "";

    protected override void Awake()
    {
        base.Awake();
    }

    public override void ActivateModule()
    {
        base.ActivateModule();

        // Outside touch mode, selection starts on the EventSystem's first selected object, so
        // keyboard or controller input has a target.
        if(ControlModeManager.main.controlMode != ControlMode.Touch)
        {
            eventSystem.SetSelectedGameObject(eventSystem.firstSelectedGameObject);

            Debug.Log("BAD");
        }
    }

    public override void Process()
    {
        ProcessUIMovement();
        ProcessConfirmAndCancel();
    }

    private void ProcessUIMovement()
    {
        if (eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.GetComponent<Selectable>() != null)
        {
            Vector2 stickVal = new Vector2(Input.GetAxis(horizontalAxis), Input.GetAxis(verticalAxis));

            if(_axisReadyForInput) {

                // A move fires when the stick length exceeds 0.5, and input rearms only once it
                // drops below 0.4. For example, (0.6, 0) fires once, and the stick must fall under
                // 0.4 before it can fire again.
                if(stickVal.sqrMagnitude > 0.25f) {

                    // The 0.1 dead zone here only decides the move direction from the larger axis.
                    AxisEventData data = GetAxisEventData(stickVal.x, stickVal.y, 0.1f);
                    ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.moveHandler);
                    _axisReadyForInput = false;
                }
            }
            else {
                if(stickVal.sqrMagnitude < DEAD_ZONE * DEAD_ZONE) {
                    _axisReadyForInput = true;
                }
            }

           
        }
    }

    private void ProcessConfirmAndCancel()
    {
        // Submit and cancel are checked separately, so both fire if both are pressed in the same
        // frame.
        if (Input.GetButtonDown(submitButton))
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);

        if (Input.GetButtonDown(cancelButton))
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.cancelHandler);
    }
}
