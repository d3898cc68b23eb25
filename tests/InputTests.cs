/*
 * Input tests, each driving the engine through FakeInput and stepping it frame by frame or second
 * by second with EngineLoop. The constructor resets the loop and a static loader flag so that
 * state left by other test classes does not carry over. Set and Make are shared helpers: they fill
 * private or public fields by reflection, and they build components whose setup runs before they
 * wake. The tests cover the switch between control modes and the UI that follows it, menu
 * navigation modules, on-screen touch controls, tutorial placement, mouse hover on colliders, and
 * picking a video by aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CnControls;
using Oxenfree;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Tests.Graphs;
using Object = UnityEngine.Object;

namespace Tests;

public class InputTests
{
    // A load left running by another test class keeps LevelLoader's static block, which hides the touch buttons.
    public InputTests()
    {
        EngineLoop.Reset();
        typeof(LevelLoader).GetField("_blockLoadCalls", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    /// <summary>
    /// Returns the target so calls can nest, as in Set(Set(c, "_rects", ...), "_disableRects",
    /// ...). An unknown field name makes GetField return null and the SetValue call throw.
    /// </summary>
    internal static T Set<T>(T target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
        return target;
    }

    internal static T Make<T>(string name, Action<T> setup) where T : Component
    {
        // The GameObject is inactive while the component is added, so its Awake and OnEnable run
        // only at SetActive(true), after setup has filled its fields.
        var go = new GameObject(name); go.SetActive(false);
        var c = go.AddComponent<T>(); setup(c); go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Finger 0 throughout, so a Began touch followed by a Stationary touch at the same point reads
    /// as one held finger.
    /// </summary>
    static Touch At(Vector2 p, TouchPhase phase = TouchPhase.Began) => new Touch { fingerId = 0, position = p, phase = phase };

    // Controller, keyboard/mouse and touch input each switch the mode once, raising onModeChanged; the hint panel,
    // a button prompt's tap image and a UIGroup's default selection follow.
    [Fact]
    public void ControlModeFollowsTheLastInputAndTheUIFollowsIt()
    {
        ControlModeManager.Init();
        // Records every mode change in order. The handler is removed in the finally block, because
        // the event is static and would otherwise outlive the test.
        var modes = new List<ControlMode>();
        ControlModeManager.ControlModeDelegate log = m => modes.Add(m);
        ControlModeManager.onModeChanged += log;
        try
        {
            var hint = Make<HintUI>("Hint", h => h.hintPanel = new GameObject("Panel"));
            var prompt = Object.Instantiate(Resources.Load<ButtonPrompt>("Prefabs/ButtonPrompt"));
            var tap = prompt.transform.Find("Tap").GetComponent<Image>();
            new GameObject("EventSystem", typeof(EventSystem));
            var button = new GameObject("Default", typeof(Image), typeof(Button));
            var group = Make<UIGroup>("Group", g => g.defaultButton = button);
            group.gameObject.AddComponent<CanvasGroup>();
            button.transform.SetParent(group.transform);
            // The first frame settles on keyboard/mouse, which gives the first of the four logged
            // modes.
            EngineLoop.RunFrame();
            Assert.Equal(ControlMode.KeyboardMouse, ControlModeManager.main.controlMode);
            Assert.False(hint.hintPanel.activeSelf);

            FakeInput.SetPadConnected(true);
            FakeInput.SetPadControl("DPadDown", 1);
            EngineLoop.RunFrames(2);
            Assert.Equal(ControlMode.Controller, ControlModeManager.main.controlMode);
            Assert.True(hint.hintPanel.activeSelf);
            Assert.False(tap.enabled);
            Assert.Same(button, EventSystem.current.currentSelectedGameObject);
            // The DPad is released before the touch, so the pad does not keep pulling the mode
            // back to Controller.
            FakeInput.SetPadControl("DPadDown", 0);
            EngineLoop.RunFrame();

            FakeInput.SetTouches(At(new Vector2(10, 10)));
            EngineLoop.RunFrame();
            Assert.Equal(ControlMode.Touch, ControlModeManager.main.controlMode);
            Assert.True(tap.enabled);
            Assert.False(hint.hintPanel.activeSelf);
            // Touch mode clears the selection that controller mode set on the group's default
            // button.
            Assert.Null(EventSystem.current.currentSelectedGameObject);
            EngineLoop.RunFrames(3);

            // The touch list is emptied before the key press, so the last input seen is the
            // keyboard.
            FakeInput.SetTouches();
            FakeInput.PressKey(KeyCode.Space);
            EngineLoop.RunFrames(2);
            Assert.Equal(ControlMode.KeyboardMouse, ControlModeManager.main.controlMode);
            Assert.Equal(new[] { ControlMode.KeyboardMouse, ControlMode.Controller, ControlMode.Touch, ControlMode.KeyboardMouse }, modes);
        }
        finally { ControlModeManager.onModeChanged -= log; }
    }

    // A hint panel made while the player is on a pad shows at once.
    [Fact]
    public void HintMadeOnAPadShows()
    {
        ControlModeManager.Init();
        FakeInput.SetPadConnected(true);
        FakeInput.SetPadControl("Action1", 1);
        EngineLoop.RunFrame();
        FakeInput.SetPadControl("Action1", 0);
        EngineLoop.RunFrame();
        Assert.Equal(ControlMode.Controller, ControlModeManager.main.controlMode);
        Assert.True(Make<HintUI>("Hint", h => h.hintPanel = new GameObject("Panel")).hintPanel.activeSelf);
    }

    // SetInControlInputMoveAction gives the InControl module its actions: arrows and DPad move,
    // Return and Action1 submit, Escape and Action2 cancel.
    [Fact]
    public void MenuActionsMoveSubmitAndCancel()
    {
        var module = new GameObject("EventSystem", typeof(EventSystem), typeof(InControl.InControlInputModule), typeof(SetInControlInputMoveAction)).GetComponent<InControl.InControlInputModule>();
        EngineLoop.RunFrame();
        (bool, bool, float) State() => (module.SubmitAction.WasPressed, module.CancelAction.WasPressed, module.MoveAction.Value.y);
        // Each helper releases its input and runs a frame, so the next check starts from a neutral
        // state.
        void Key(KeyCode k, (bool, bool, float) expected) { FakeInput.PressKey(k); EngineLoop.RunFrame(); Assert.Equal(expected, State()); FakeInput.ReleaseKey(k); EngineLoop.RunFrame(); }
        void Pad(string c, (bool, bool, float) expected) { FakeInput.SetPadControl(c, 1); EngineLoop.RunFrame(); Assert.Equal(expected, State()); FakeInput.SetPadControl(c, 0); EngineLoop.RunFrame(); }
        Key(KeyCode.DownArrow, (false, false, -1f));
        Key(KeyCode.Return, (true, false, 0f));
        Key(KeyCode.Escape, (false, true, 0f));
        // Pad checks come after the keyboard checks and need the pad marked connected first.
        FakeInput.SetPadConnected(true);
        Pad("Action1", (true, false, 0f));
        Pad("Action2", (false, true, 0f));
        Pad("DPadUp", (false, false, 1f));
    }

    // UIInputModule moves once per push of its named axes (re-armed below the dead zone) and submits
    // from its named button.
    [Fact]
    public void UIInputModuleMovesOncePerPushAndSubmits()
    {
        ControlModeManager.Init();
        EngineLoop.RunFrame();
        var es = new GameObject("EventSystem", typeof(EventSystem));
        var module = es.AddComponent<UIInputModule>();
        module.horizontalAxis = "MenuX"; module.verticalAxis = "MenuY"; module.submitButton = "Submit"; module.cancelButton = "Cancel";
        Button[] items = new Button[3];
        for (int i = 0; i < 3; i++) items[i] = new GameObject("Item" + i, typeof(Image), typeof(Button)).GetComponent<Button>();
        for (int i = 0; i < 3; i++)
            items[i].navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = items[Math.Min(i + 1, 2)], selectOnUp = items[Math.Max(i - 1, 0)] };
        int clicks = 0;
        items[1].onClick.AddListener(() => clicks++);
        es.GetComponent<EventSystem>().firstSelectedGameObject = items[0].gameObject;
        EngineLoop.RunFrame();

        FakeInput.SetAxis("MenuY", -1f);
        // Three frames with the axis held at -1 move only once, from Item0 to Item1 and not on to
        // Item2.
        EngineLoop.RunFrames(3);
        Assert.Same(items[1].gameObject, EventSystem.current.currentSelectedGameObject);
        // -0.45 does not re-arm the axis, so the second push to -1 leaves Item1 selected. Only the
        // drop to 0 re-arms it.
        FakeInput.SetAxis("MenuY", -0.45f); EngineLoop.RunFrame();
        FakeInput.SetAxis("MenuY", -1f); EngineLoop.RunFrame();
        Assert.Same(items[1].gameObject, EventSystem.current.currentSelectedGameObject);
        FakeInput.SetAxis("MenuY", 0f); EngineLoop.RunFrame();
        // Submit clicks the selected Item1, which is the only item with a listener, so clicks
        // reaches 1.
        FakeInput.SetButton("Submit", true); EngineLoop.RunFrames(2);
        Assert.Equal(1, clicks);
    }

    // The on-screen controls: a map button press-and-release opens the map through the player's touch binding (a
    // press dragged off the button is cancelled); TouchEnableController shows the radio and pause buttons in touch
    // mode and hides them while the map is up; ScaleRectOnMobile leaves a desktop rect alone.
    [Fact]
    public void TouchButtonsOpenTheMapAndFollowThePlayer()
    {
        NavScene.Floor(); NavScene.MainCamera();
        ControlModeManager.Init();
        var player = NavScene.Player(new Vector3(2, 0, 2));
        var controls = Object.Instantiate(Resources.Load<GameObject>("Prefabs/TouchControls"));
        var radio = controls.transform.Find("Radio").gameObject; var pause = controls.transform.Find("Pause").gameObject;
        var mapButton = controls.transform.Find("Map").gameObject;
        // A touch and release puts the game in touch mode, and the radio and pause buttons show.
        FakeInput.SetTouches(At(new Vector2(5, 5)));
        EngineLoop.RunFrame();
        FakeInput.SetTouches();
        EngineLoop.RunFrame();
        Assert.True(radio.activeSelf); Assert.True(pause.activeSelf);

        // One PointerEventData is shared across the press sequences. The first sequence, down then
        // exit then up, leaves the map closed.
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(mapButton, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(mapButton, data, ExecuteEvents.pointerExitHandler);
        ExecuteEvents.Execute(mapButton, data, ExecuteEvents.pointerUpHandler);
        EngineLoop.RunFrames(2);
        Assert.False(player.isMapShowed);
        ExecuteEvents.Execute(mapButton, data, ExecuteEvents.pointerDownHandler);
        EngineLoop.RunFrame();
        // While the button is held down, the CnControls input manager reports a button pressed.
        Assert.True(CnInputManager.GetAnyButton());
        ExecuteEvents.Execute(mapButton, data, ExecuteEvents.pointerUpHandler);
        EngineLoop.RunFrames(2);
        Assert.True(player.isMapShowed);
        Assert.False(radio.activeSelf); Assert.False(pause.activeSelf);

        var rect = (RectTransform)new GameObject("Rect", typeof(RectTransform)).transform;
        rect.sizeDelta = new Vector2(100, 40);
        // Make runs Set before the component wakes, so _rect is filled when it first looks at the
        // rect. The size stays 100×40.
        Make<ScaleRectOnMobile>("Scale", c => Set(c, "_rect", rect));
        EngineLoop.RunFrame();
        Assert.Equal(new Vector2(100, 40), rect.sizeDelta);
    }

    // Two directions of the on-screen stick bound to one action are two bindings: pushing the stick down presses it.
    [Fact]
    public void TouchStickDirectionsBoundToOneActionEachPressIt()
    {
        var controls = Object.Instantiate(Resources.Load<GameObject>("Prefabs/TouchControls"));
        var actions = new PlayerActions();
        actions.interact.AddDefaultBinding(new TouchJoystickCnSource(TouchJoystickControlType.LeftStickUp));
        actions.interact.AddDefaultBinding(new TouchJoystickCnSource(TouchJoystickControlType.LeftStickDown));
        // SimpleDirection keeps its vertical axis in a private field, which is read by reflection.
        // Only the Down binding matches -1, yet the action's state is true.
        var vertical = (VirtualAxis)typeof(SimpleDirection).GetField("VerticalAxis", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controls.GetComponentInChildren<SimpleDirection>());
        vertical.Value = -1f;
        EngineLoop.RunSeconds(0.5f);
        Assert.True(actions.interact.State);
    }

    // In touch mode a tutorial sits over the target of its id, the newer one when an older target of that id goes.
    [Fact]
    public void TouchTutorialSitsOverTheLiveTargetOfItsId()
    {
        NavScene.Floor(); NavScene.MainCamera();
        ControlModeManager.Init();
        NavScene.Player(new Vector3(2, 0, 2));
        // A tap switches to touch mode, which this placement depends on.
        FakeInput.SetTouches(At(new Vector2(5, 5)));
        EngineLoop.RunFrame();
        FakeInput.SetTouches();
        var older = Make<TutorialTarget>("Older", t => t._idTarget = "radio");
        var live = Make<TutorialTarget>("Live", t => { t._idTarget = "radio"; t.transform.position = new Vector3(6, 1, 2); });
        // The older target is destroyed a frame before the command runs, so only Live carries the
        // id "radio" by then.
        Object.Destroy(older.gameObject);
        EngineLoop.RunFrame();
        Chain(new GameObject("Tut"), Command("ActivateTutorial", Param("tutorial", "tut_radio"), Param("height", 0.5f), Param("targetID", "radio"))).Run();
        EngineLoop.RunFrame();
        var ui = Object.FindObjectsOfType<TutorialAnimation>()[0];
        // Worked through: Live at (6,1,2) plus up × 0.5 × 5 gives (6,3.5,2), and minus forward ×
        // 10 gives (6,3.5,-8).
        Assert.Equal(live.transform.position + Vector3.up * 0.5f * 5 - Vector3.forward * 10, ui.transform.position);
    }

    // SimpleDirection: a touch held past the delay walks the player toward it, only inside the active TouchRect
    // (SetActiveTouchRect switches zones), and stops on release.
    [Fact]
    public void HeldTouchWalksThePlayerInsideTheActiveTouchRect()
    {
        NavScene.Floor(); var cam = NavScene.MainCamera();
        ControlModeManager.Init();
        var player = NavScene.Player(new Vector3(2, 0, 2));
        var controls = Object.Instantiate(Resources.Load<GameObject>("Prefabs/TouchControls"));
        var zone = Make<TouchRect>("Zone", z => { z.transform.position = new Vector3(4, 1, 2); z.transform.localScale = new Vector3(4, 4, 1); z.UseZFromRect = true; });
        // The TouchRectController starts with the zone in its list and no rects to disable.
        Make<TouchRectController>("TouchRects", c => Set(Set(c, "_rects", new[] { zone }), "_disableRects", new TouchRect[0]));

        // The point projects the world position x=5 to the screen, so a walk toward the touch
        // would set the destination x near 5.
        Vector2 inside = cam.WorldToScreenPoint(new Vector3(5, 1, 0));
        void Hold(Vector2 p)
        {
            // Mouse and touch are both set. The touch starts as Began for one frame and is then
            // Stationary for 1.2 s, past the hold delay.
            FakeInput.mousePosition = p; FakeInput.SetMouseButton(0, true);
            FakeInput.SetTouches(At(p)); EngineLoop.RunFrame();
            FakeInput.SetTouches(At(p, TouchPhase.Stationary)); EngineLoop.RunSeconds(1.2f);
        }
        Hold(inside);
        Assert.True(controls.transform.Find("Direction/Effect").gameObject.activeSelf);
        // The first hold shows the touch effect, but the destination x is not near 5 to one
        // decimal place, so the player does not walk there.
        Assert.NotEqual(5f, player.GetDestination().x, 1);
        FakeInput.SetMouseButton(0, false); FakeInput.SetTouches(); EngineLoop.RunFrame();

        var owner = new GameObject("Script", typeof(Script));
        // NavScene.Ref registers the zone on the owner's Script and returns the value the
        // command's object parameter takes.
        Chain(owner, Command("SetActiveTouchRect", Param("rects", NavScene.Ref(owner.GetComponent<Script>(), zone)), Param("actve", true))).Run();
        Hold(inside);
        // With the zone made active by the command, the same hold sets the destination x to about
        // 5.
        Assert.Equal(5f, player.GetDestination().x, 1);
        FakeInput.SetMouseButton(0, false); FakeInput.SetTouches(); EngineLoop.RunFrame();
        Assert.False(controls.transform.Find("Direction/Effect").gameObject.activeSelf);
    }

    // MouseEvents: hovering its own 2D collider starts a hover, a click goes down and up, leaving ends the hover;
    // another collider elsewhere does not count.
    [Fact]
    public void MouseEventsFollowTheMouseOverItsOwnCollider()
    {
        // The mouse is placed through cam.WorldToScreenPoint, so world x positions map directly to
        // where the cursor points.
        var cam = NavScene.MainCamera(0, 0);
        ControlModeManager.Init();
        var target = new GameObject("Target", typeof(BoxCollider2D));
        var other = new GameObject("Other", typeof(BoxCollider2D));
        other.transform.position = new Vector3(3, 0, 0);
        var events = target.AddComponent<MouseEvents>();
        var log = new List<string>();
        events.onHoverStart.AddListener(() => log.Add("hover")); events.onHoverEnd.AddListener(() => log.Add("end"));
        events.onClickDown.AddListener(() => log.Add("down")); events.onClickUp.AddListener(() => log.Add("up"));
        // At x=6 the cursor lies over neither collider, Target at the origin nor Other at x=3, so
        // two frames raise nothing.
        FakeInput.mousePosition = cam.WorldToScreenPoint(new Vector3(6, 0, 0));
        EngineLoop.RunFrames(2);
        Assert.Empty(log);

        // (0.2,0.1) is inside Target's default 1×1 box. Down and up each come one frame apart.
        FakeInput.mousePosition = cam.WorldToScreenPoint(new Vector3(0.2f, 0.1f, 0));
        EngineLoop.RunFrame();
        FakeInput.SetMouseButton(0, true); EngineLoop.RunFrame();
        FakeInput.SetMouseButton(0, false); EngineLoop.RunFrame();
        // Moving onto Other ends Target's hover. Other has no MouseEvents, so it logs nothing.
        FakeInput.mousePosition = cam.WorldToScreenPoint(new Vector3(3, 0, 0));
        EngineLoop.RunFrame();
        Assert.Equal(new[] { "hover", "down", "up", "end" }, log);
    }

    // VideoAspectRatioHelper plays the clip nearest the screen's aspect on its RawImage through a screen-sized texture.
    [Fact]
    public void VideoPicksTheClipNearestTheScreenAspect()
    {
        VideoClip wide = new VideoClip { length = 10 }, square = new VideoClip { length = 10 };
        // AspectRatio is a private nested type, so the array and its entries are built by
        // reflection and assigned to the private field.
        var type = typeof(VideoAspectRatioHelper).GetNestedType("AspectRatio", BindingFlags.NonPublic);
        var ratios = Array.CreateInstance(type, 2);
        foreach (var (i, w, h, clip) in new[] { (0, 4f, 3f, square), (1, 16f, 9f, wide) })
        {
            object r = Activator.CreateInstance(type);
            type.GetField("width").SetValue(r, w); type.GetField("height").SetValue(r, h); type.GetField("video").SetValue(r, clip);
            ratios.SetValue(r, i);
        }
        var helper = Make<VideoAspectRatioHelper>("Video", v => Set(Set(v, "_videoPlayer", v.gameObject.AddComponent<VideoPlayer>()), "_aspectRatios", ratios).gameObject.AddComponent<RawImage>());
        EngineLoop.RunFrame();
        var player = helper.GetComponent<VideoPlayer>();
        // A screen width of 1920 goes with the 16:9 entry, which beats 4:3, so the wide clip plays
        // into a texture 1920 wide.
        Assert.Same(wide, player.clip);
        Assert.True(player.isPlaying);
        Assert.Same(player.targetTexture, helper.GetComponent<RawImage>().texture);
        Assert.Equal(1920, player.targetTexture.width);
        Screen.SetResolution(1024, 768, false);
        // After switching to 1024×768, a 4:3 screen, Set picks again and the square clip wins.
        helper.Set();
        Assert.Same(square, player.clip);
        // The resolution is put back to 1920×1080 full screen, so later tests start from the same
        // screen.
        Screen.SetResolution(1920, 1080, true);
    }
}
