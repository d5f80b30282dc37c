/*
 * Drives the lander game through xUnit facts that set Host's simulated input (keys, touches,
 * mouse, tilt, pointers over the UI), advance frames with Host.Step and read the results off
 * objects found by hierarchy path through Play. Each fact starts a game with Play.startGame, then
 * picks a throttle or attitude scheme by setting an options dropdown, whose setter fires
 * onValueChanged only when the value differs. Engine facts measure thrust as fuel burnt, the drop
 * in the lander's mass, and attitude facts measure the signed change of the lander's up vector or
 * angular velocity. Input left in Host's lists carries over into later frames until a fact clears
 * it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EngineTests
{
    static Rigidbody2D body => Play.get<Rigidbody2D>("Lander");

    // Fuel burnt over the frames, read from the lander's mass (dry mass plus fuel).
    static float burn(int frames = 1)
    {
        float mass = body.mass;
        // A full-throttle frame is expected to burn 0.06, so burn() also serves as a throttle
        // reading.
        Host.Step(frames);
        return mass - body.mass;
    }

    /// <summary>
    /// Puts one finger and the mouse at the same point, so schemes reading either see the press;
    /// mouse button 0 is only ever added here, so it stays down until a fact clears mouseButtons.
    /// </summary>
    static void touch(float x, float y, bool overUI = false)
    {
        Host.touches.Clear();
        Host.touches.Add(new Touch { fingerId = 0, position = new Vector2(x, y) });
        Host.mousePosition = new Vector3(x, y, 0);
        Host.mouseButtons.Add(0);
        if (overUI) Host.pointersOverUI.Add(0);
        else Host.pointersOverUI.Clear();
    }

    /// <summary>
    /// The scheme's enum value is the dropdown index; since the Dropdown setter returns early on an
    /// unchanged value, choosing the scheme already selected fires nothing.
    /// </summary>
    static void throttleScheme(ThrottleControl scheme) =>
        Play.get<Dropdown>("Canvas/OptionsPanel/OptionsList/Throttle/ThrottleDropdown").value = (int)scheme;

    [Fact]
    public void wPushesAlongUpBurnsFuelShowsTheFlameAndStopsWhenEmpty()
    {
        Play.startGame();
        Assert.Equal(1200, body.mass);
        SpriteRenderer flame = Play.get<SpriteRenderer>("Lander/ThrustSprite/Sprite");
        Image fuelBar = Play.get<Image>("Canvas/HudPanel/FuelBar/FuelBarLevel");

        // One frame with no input gives fall, the velocity change from gravity alone over one
        // frame.
        float fall = body.velocity.y;
        Host.Step();
        fall = body.velocity.y - fall;
        Host.keys.Add(KeyCode.W);
        float v = body.velocity.y;
        bool shown = false;
        // The flame is lit only while a frame runs: the probe sees it on, yet it reads off between
        // frames with W still held.
        Probe.duringFrame(() => shown = flame.enabled);
        Assert.True(shown);
        Assert.False(flame.enabled);
        Host.keys.Clear();
        Host.Step();
        // The 2 * fall takes out gravity for the two frames since v was read (the probe's and this
        // Step); what is left, 300000 * 0.02 / 1200 * 0.02 = 0.1, is the thrust from W's one
        // frame.
        Assert.Equal(300000 * 0.02f / 1200 * 0.02f, body.velocity.y - v - 2 * fall, 0.01f);
        Assert.Equal(0, body.velocity.x, 0.001f);
        // One frame of full thrust burns 0.06 of fuel mass.
        Assert.Equal(1200 - 0.06f, body.mass, 0.001f);
        Assert.Equal(Color.green, fuelBar.color);

        Host.keys.Add(KeyCode.W);
        // After 1 + 1700 frames at 0.06 a frame the mass is about 1200 - 102.06 = 1097.94, under
        // 1100, and the fuel bar has turned red.
        Host.Step(1700);
        Assert.True(body.mass < 1100);
        Assert.Equal(Color.red, fuelBar.color);

        Host.Step(1700);
        // Fuel is 1200 - 1000 = 200, about 3334 frames at 0.06; 3401 frames have now run with W
        // held, so the tank is empty and only the dry mass of 1000 is left.
        Assert.Equal(1000, body.mass);
        v = body.velocity.y;
        Host.Step(2);
        // With no fuel, holding W adds nothing: two frames change the velocity by gravity alone.
        Assert.Equal(2 * fall, body.velocity.y - v, 0.001f);
    }

    [Fact]
    public void eachThrottleSchemeThrustsFromItsOwnInputAndNotOverTheUI()
    {
        Play.startGame();

        // Tap, the default.
        Assert.Equal(0, burn());
        // A touch in the default tap scheme gives the full 0.06 a frame; the same touch over the
        // UI gives none.
        touch(960, 900);
        Assert.Equal(0.06f, burn(), 0.001f);
        touch(960, 900, overUI: true);
        Assert.Equal(0, burn());

        throttleScheme(ThrottleControl.Slider);
        // touch() never removes mouse button 0, so touches and buttons are both cleared before the
        // slider scheme takes over.
        Host.touches.Clear();
        Host.mouseButtons.Clear();
        Host.Step();
        Slider slider = Play.get<Slider>("Canvas/ThrottleSlider");
        Assert.True(slider.gameObject.activeSelf);
        // The slider sets the throttle in proportion: half gives half of 0.06.
        slider.value = 0.5f;
        Assert.Equal(0.03f, burn(), 0.001f);
        throttleScheme(ThrottleControl.VerticalTouch);
        Host.Step();
        // Leaving the slider scheme sets the slider back to 0 and hides it, so it no longer
        // thrusts.
        Assert.Equal(0, slider.value);
        Assert.False(slider.gameObject.activeSelf);
        Assert.Equal(0, burn());

        // With VerticalTouch, a touch a quarter of the way up the 1080-pixel screen is expected to
        // give a quarter of full throttle, 0.015.
        touch(960, 270);
        Assert.Equal(0.06f * 0.25f, burn(), 0.001f);
        touch(960, 270, overUI: true);
        Assert.Equal(0, burn());

        throttleScheme(ThrottleControl.PointTouch);
        // The first touch and Step let a frame pass in the PointTouch scheme before the lander's
        // screen point is measured.
        touch(960, 540 + 1080 / 2.6f / 2);
        Host.Step();
        Vector2 landerOnScreen = Play.get<Camera>("Main Camera").WorldToScreenPoint(Play.find("Lander").position);
        // A touch 1080 / 2.6 / 2 ≈ 207.7 pixels above the lander's screen point is expected to
        // give about half throttle, 0.03 within 0.003.
        touch(landerOnScreen.x, landerOnScreen.y + 1080 / 2.6f / 2);
        Assert.Equal(0.03f, burn(), 0.003f);
        touch(landerOnScreen.x + 2000, landerOnScreen.y, overUI: true);
        Assert.Equal(0, burn());
        // With no touch at all, PointTouch burns nothing.
        Host.touches.Clear();
        Assert.Equal(0, burn());
    }
}

public class AttitudeTests
{
    static Transform lander => Play.find("Lander");
    static Rigidbody2D body => Play.get<Rigidbody2D>("Lander");

    static void attitudeScheme(AttitudeControl scheme) =>
        Play.get<Dropdown>("Canvas/OptionsPanel/OptionsList/Attitude/AttitudeDropdown").value = (int)scheme;

    // The lander's turn over the frames, in degrees, counter-clockwise positive.
    static float turn(int frames = 5)
    {
        // Zeroing angularVelocity first makes the measured turn come from these frames' input, not
        // from spin left over.
        body.angularVelocity = 0;
        Vector3 a = lander.up;
        Host.Step(frames);
        Vector3 b = lander.up;
        // The atan2 of the cross and dot products of the two up vectors is the signed angle: from
        // (0, 1) to (-1, 0) the cross is 1 and the dot 0, so 90 degrees.
        return (float)(System.Math.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * 180 / System.Math.PI);
    }

    // The change of the lander's spin over the frames, counter-clockwise positive.
    static float spin(int frames = 5)
    {
        // Unlike turn(), the spin already present is kept and only its change is returned.
        float before = body.angularVelocity;
        Host.Step(frames);
        return body.angularVelocity - before;
    }

    [Fact]
    public void dAndATurnOppositeWaysAndLightTheirThrusters()
    {
        Play.startGame();
        string thrusters = "Lander/RCSThrusters/";
        bool[] lit = null;
        // The four flags read in order left down, right up, left up, right down; D is expected to
        // light the first pair and A the second.
        void look() => lit = new[] {
            Play.find(thrusters + "ThrusterL/ThrustDown").gameObject.activeSelf,
            Play.find(thrusters + "ThrusterR/ThrustUp").gameObject.activeSelf,
            Play.find(thrusters + "ThrusterL/ThrustUp").gameObject.activeSelf,
            Play.find(thrusters + "ThrusterR/ThrustDown").gameObject.activeSelf };

        Host.keys.Add(KeyCode.D);
        Probe.duringFrame(look);
        Assert.Equal(new[] { true, true, false, false }, lit);
        Host.Step();
        // D gives a clockwise (negative) spin; after ten frames of A the spin has become
        // counter-clockwise.
        Assert.True(body.angularVelocity < 0);

        Host.keys.Clear();
        Host.keys.Add(KeyCode.A);
        Host.Step(10);
        Probe.duringFrame(look);
        Assert.Equal(new[] { false, false, true, true }, lit);
        Assert.True(body.angularVelocity > 0);
    }

    [Fact]
    public void eachAttitudeSchemeTurnsTheLander()
    {
        Play.startGame();
        UIControl ui = Play.get<UIControl>("Canvas");

        attitudeScheme(AttitudeControl.Buttons);
        Host.Step();
        Assert.True(Play.find("Canvas/AttitudeButtons").gameObject.activeSelf);
        // A held button roll gives a positive spin; with roll invert on, the same press is
        // expected to give exactly its negative, and stopping gives none.
        ui.attitudeFromButtons(true);
        float fullRoll = spin();
        Assert.True(fullRoll > 0);
        ui.setRollInvert(true);
        ui.attitudeFromButtons(true);
        Assert.Equal(-fullRoll, spin(), 0.001f);
        ui.attitudeFromButtonsStop();
        Assert.Equal(0, spin());

        attitudeScheme(AttitudeControl.AnalogSlider);
        Host.Step(2);
        Assert.False(Play.find("Canvas/AttitudeButtons").gameObject.activeSelf);
        // This press lies further right than the (335, 400) press in the analog stick fact, which
        // gives output 0.5, and is expected to spin the lander clockwise.
        Play.get<AnalogStick>("Canvas/AttitudeAnalogSlideBase").OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(400, 150) });
        Assert.True(spin() < 0);
        Play.get<AnalogStick>("Canvas/AttitudeAnalogSlideBase").OnPointerUp(new PointerEventData(EventSystem.current));

        attitudeScheme(AttitudeControl.Tilt);
        // Tilt is tried with isEditor false, restored afterwards; an acceleration of (0.5, -0.5,
        // 0) is expected to turn the lander clockwise and tilt the main camera so its up leans
        // towards +x.
        Host.isEditor = false;
        Host.acceleration = new Vector3(0.5f, -0.5f, 0);
        Assert.True(turn() < 0);
        Assert.False(Play.find("Canvas/AttitudeAnalogSlideBase").gameObject.activeSelf);
        Assert.True(Camera.main.transform.up.x > 0.1f);
        Host.isEditor = true;

        attitudeScheme(AttitudeControl.PointTouch);
        Host.Step();
        Vector2 landerOnScreen = Camera.main.WorldToScreenPoint(lander.position);
        // Touch and mouse are both 300 pixels left of the lander's screen point: the lander is
        // expected to turn counter-clockwise until its up points mostly left.
        Host.touches.Add(new Touch { fingerId = 0, position = landerOnScreen + new Vector2(-300, 0) });
        Host.mousePosition = landerOnScreen + new Vector2(-300, 0);
        Assert.True(turn() > 0);
        Assert.True(lander.up.x < -0.5f);

        attitudeScheme(AttitudeControl.Drag);
        // With roll invert still on from above, a rightward drag of 5 pixels is expected to give
        // the same spin as the inverted button roll; the same drag over the UI gives none.
        Host.touches[0] = new Touch { fingerId = 0, deltaPosition = new Vector2(5, 0) };
        Host.Step();
        Assert.Equal(-fullRoll, spin(), 0.001f);
        Host.pointersOverUI.Add(0);
        Host.Step();
        Assert.Equal(0, spin());
    }

    [Fact]
    public void analogStickKnobFollowsThePointerWithinItsTravelAndRecentres()
    {
        Play.startGame();
        attitudeScheme(AttitudeControl.AnalogSlider);
        Play.get<UIControl>("Canvas").landerStationTP();
        // A few frames run after the scheme change before the analog controls are used.
        Host.Step(3);
        AnalogStick stick = Play.get<AnalogStick>("Canvas/TranslateAnalogStickBase");
        Transform knob = stick.transform.GetChild(0);

        // The asserts fit a stick centred at (1600, 200) with 70 units of travel on each axis: the
        // press at offset (100, 150) clamps to (70, 70), output (1, 1), and the drag to offset
        // (35, -35) gives (0.5, -0.5).
        stick.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(1700, 350) });
        Assert.Equal(new Vector3(70, 70, 0), knob.localPosition);
        Assert.Equal(new Vector2(1, 1), stick.stickOutput);
        stick.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(1635, 165) });
        Assert.Equal(new Vector2(0.5f, -0.5f), stick.stickOutput);

        AnalogStick slider = Play.get<AnalogStick>("Canvas/AttitudeAnalogSlideBase");
        // The slide moves only along x: the press at (335, 400) puts the knob 35 right of a centre
        // that fits x = 300, output 0.5, with y ignored.
        slider.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(335, 400) });
        Assert.Equal(new Vector3(35, 0, 0), slider.transform.GetChild(0).localPosition);
        Assert.Equal(new Vector2(0.5f, 0), slider.stickOutput);

        // Releasing sends the knob back to the centre and the output to zero.
        stick.OnPointerUp(new PointerEventData(EventSystem.current));
        Assert.Equal(Vector3.zero, knob.localPosition);
        Assert.Equal(Vector2.zero, stick.stickOutput);
    }
}
