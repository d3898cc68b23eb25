/*
 * Adapts CnControls touch input into InControl binding sources. The base class treats a named
 * CnControls button as pressed on the frame the button is released. The joystick subclass treats
 * one direction of the virtual stick's axes as pressed. GetValue turns either kind of state into 1
 * or 0. Equality and hashing compare only the Control string. Load and Save read and write
 * nothing.
 */
using System.IO;
using UnityEngine;
using InControl;
using CnControls;


public class TouchInputCnSource : BindingSource
{
    public string Control { get; protected set; }

    /// <summary>
    /// Leaves Control unset. The joystick subclass sets it to its ControlVector's name.
    /// </summary>
    internal TouchInputCnSource()
    {
    }

    public TouchInputCnSource(string keyName)
    {
        Control = keyName;
    }

    public override float GetValue(InputDevice inputDevice)
    {
        // Because this calls the virtual GetState, the joystick override also drives the value. A
        // Vertical axis of -0.3 on LeftStickDown gives 1.0, so tilt strength is lost.
        return GetState(inputDevice) ? 1.0f : 0.0f;
    }

    public override bool GetState(InputDevice inputDevice)
    {
        // GetButtonUp is true only on the release frame, not while the button is held.
        return CnInputManager.GetButtonUp(Control);
    }

    public override string Name { get { return Control; } }

    public override string DeviceName { get { return "TouchScreen"; } }

    public override InputDeviceClass DeviceClass { get; }
    public override InputDeviceStyle DeviceStyle { get; }

    public override bool Equals(BindingSource other)
    {
        if (other == null)
            return false;
        var source = other as TouchInputCnSource;
        // A joystick source passes this cast, so a button source and a joystick source with the
        // same Control string compare equal.
        return source != null && Control == source.Control;
    }

    public override bool Equals(object other)
    {
        if (other == null)
            return false;
        var source = other as TouchInputCnSource;
        return source != null && Control == source.Control;
    }

    public override int GetHashCode()
    {
        return Control.GetHashCode();
    }

    public override BindingSourceType BindingSourceType
    {
        get { return BindingSourceType.UnknownDeviceBindingSource; }
    }

    public override void Load(BinaryReader reader, ushort dataFormatVersion)
    {
    }

    public override void Save(BinaryWriter writer)
    {
    }
}

public class TouchJoystickCnSource : TouchInputCnSource
{
    public TouchJoystickControlType ControlVector { get; protected set; }

    

    public TouchJoystickCnSource(TouchJoystickControlType AxisName) : base()
    {
        ControlVector = AxisName;
        // The enum name becomes Control, so Name, equality and hashing all work from the direction
        // name.
        Control = AxisName.ToString();

    }

    public override bool GetState(InputDevice inputDevice)
    {
        switch (ControlVector)
        {
            case TouchJoystickControlType.LeftStickDown:
                    // The comparisons are strict, so an axis of exactly 0 makes both directions on
                    // that axis false.
                    return CnInputManager.GetAxis("Vertical") < 0;
            case TouchJoystickControlType.LeftStickUp:
                    return CnInputManager.GetAxis("Vertical") > 0;
            case TouchJoystickControlType.LeftStickLeft:
                    return CnInputManager.GetAxis("Horizontal") < 0;
            case TouchJoystickControlType.LeftStickRight:
                    return CnInputManager.GetAxis("Horizontal") > 0;
            default: return false;
        }
    }

}
