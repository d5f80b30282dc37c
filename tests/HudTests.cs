/*
 * Checks the heads-up display, the options and help panels, the cheats and the scene exits in a
 * running game scene. Each test sets the lander's body directly, steps frames and reads UI
 * components by path. The helpers fetch the lander, its body and the ground height under it anew
 * on every access, so they still work after a scene reload. The last test builds its own object to
 * check that the polygon collider tool fills its collider from a mesh only when asked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
    static Transform lander => Play.find("Lander");
    static Rigidbody2D body => Play.get<Rigidbody2D>("Lander");
    /// <summary>
    /// Height is sampled at the lander's current x, so the altitude used throughout is lander y
    /// minus this value.
    /// </summary>
    static float ground => Play.get<TerrainGenerator>("Terrain").getHeight(lander.position.x);
    static bool shown(string path) => Play.find(path).gameObject.activeSelf;

    [Fact]
    public void hudArrowsAndCamerasFollowTheLander()
    {
        Play.startGame();
        Physics2D.gravity = Vector2.zero;
        body.velocity = new Vector2(16, -9);
        Host.Step();
        // The readout is speed to one decimal and height above ground to whole metres, joined by "
        // m/s | ".
        Assert.Equal(body.velocity.magnitude.ToString("F1") + " m/s | " + (lander.position.y - ground).ToString("F0") + " m",
            Play.get<Text>("Canvas/HudPanel/VelocityMagnitudeText").text);
        VelocityVectors arrows = Play.get<VelocityVectors>("VelocityVectors");
        // Velocity (16, -9) gives a right arrow of 4 and a down arrow of 3, while the up and left
        // arrows stay at 0 because nothing moves that way.
        Assert.Equal((0f, 3f, 0f, 4f), (arrows.up.size.x, arrows.down.size.x, arrows.left.size.x, arrows.right.size.x));
        // The right arrow sits at 2 plus half its length of 4.
        Assert.Equal(2 + 4 / 2f, arrows.right.transform.localPosition.x);

        Host.keys.Add(KeyCode.W);
        Host.Step(100);
        Host.keys.Clear();
        // After 100 thrusting steps the bar is 300 * (200 - 6 - 100) / 100 = 282 wide; the 0.06
        // per step matches the mass the main engine burns in OrbitTests.
        Assert.Equal(300 * (200 - 100 * 0.06f - 100) / 100, Play.get<RectTransform>("Canvas/HudPanel/FuelBar/FuelBarLevel").sizeDelta.x, 0.01f);

        body.velocity = new Vector2(120, 0);
        Host.Step();
        Assert.Equal(225, Play.get<Camera>("Minimap Camera").orthographicSize, 0.01f);

        body.velocity = Vector2.zero;
        lander.position = new Vector3(lander.position.x, ground + 3, 0);
        Host.Step(600);
        Camera camera = Play.get<Camera>("Main Camera");
        // With the floor option on, the camera settles with the ground 0.7 of its half-height
        // below its centre, and 600 steps give the smoothing time to come within 0.1.
        Assert.Equal(ground + 0.7f * camera.orthographicSize, camera.transform.position.y, 0.1f);
        Play.get<UIControl>("Canvas").toggleCamFloor(false);
        Host.Step(300);
        // With the floor off, the camera matches the lander's x exactly and reaches its y after
        // smoothing.
        Assert.Equal(lander.position.y, camera.transform.position.y, 0.1f);
        Assert.Equal(lander.position.x, camera.transform.position.x);

        Play.get<UIControl>("Canvas").toggleMiniMap(false);
        Assert.False(shown("Canvas/Minimap"));
    }

    [Fact]
    public void optionsAndHelpOpenOneAtATimeAndTheAttitudeDropdownShowsInvertOnlyForButtons()
    {
        Play.startGame();
        UIControl ui = Play.get<UIControl>("Canvas");
        Play.get<Dropdown>("Canvas/OptionsPanel/OptionsList/Throttle/ThrottleDropdown").value = (int)ThrottleControl.Slider;
        Host.Step();
        // Setting a Dropdown's value fires its change callback, so one step is enough for the
        // slider choice to show the throttle slider.
        Assert.True(shown("Canvas/ThrottleSlider"));

        ui.toggleOptions();
        Assert.True(shown("Canvas/OptionsPanel"));
        // Opening options hides the throttle slider, and options and help replace each other
        // instead of stacking.
        Assert.False(shown("Canvas/ThrottleSlider"));
        ui.toggleHelpMenu();
        Assert.True(shown("Canvas/HelpPanel"));
        Assert.False(shown("Canvas/OptionsPanel"));
        ui.toggleHelpMenu();
        Assert.False(shown("Canvas/HelpPanel"));
        ui.toggleOptions();
        // Two toggles from closed end closed, so toggleOptions flips the state rather than forcing
        // the panel open.
        ui.toggleOptions();
        Assert.False(shown("Canvas/OptionsPanel"));

        Dropdown attitude = Play.get<Dropdown>("Canvas/OptionsPanel/OptionsList/Attitude/AttitudeDropdown");
        attitude.value = (int)AttitudeControl.Buttons;
        // The invert toggle follows the dropdown at once, with no step, because the value setter
        // runs the callback.
        Assert.True(shown("Canvas/OptionsPanel/OptionsList/Attitude/InvertToggle"));
        attitude.value = (int)AttitudeControl.Drag;
        Assert.False(shown("Canvas/OptionsPanel/OptionsList/Attitude/InvertToggle"));
    }

    [Fact]
    public void cheatsChangeFuelHoldPlaceTrajectoryAndThrust()
    {
        Play.startGame();
        UIControl ui = Play.get<UIControl>("Canvas");
        LanderControl control = Play.get<LanderControl>("Lander");

        ui.toggleInfFuel(true);
        ui.toggleMaxMass(true);
        Host.keys.Add(KeyCode.W);
        Host.Step(10);
        // Infinite fuel keeps mass at the 1700 max-mass value through ten thrusting steps; fuel
        // only drops below full after the cheat is cleared.
        Assert.Equal(1700, body.mass);
        ui.toggleInfFuel(false);
        Host.Step(10);
        Host.keys.Clear();
        Assert.True(control.getFuelPercent() < 1);
        ui.refuelLander();
        Assert.Equal(1, control.getFuelPercent());

        ui.toggleOptions();
        ui.randomLanderLocation();
        // The random place puts the lander 5 to 100 above ground, at rest, and also closes the
        // options panel.
        Assert.InRange(lander.position.y - ground, 5, 100);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.False(shown("Canvas/OptionsPanel"));

        ui.toggleOptions();
        ui.randomLanderTrajectory();
        Assert.NotEqual(Vector2.zero, body.velocity);
        // The random trajectory sets height above ground to ten times the speed and turns the
        // lander's up axis against its motion.
        Assert.Equal(ground + 10 * body.velocity.magnitude, lander.position.y, 0.01f);
        Assert.True(Vector3.Distance(lander.up, -((Vector3)body.velocity).normalized) < 0.001f);
        Assert.False(shown("Canvas/OptionsPanel"));

        Physics2D.gravity = Vector2.zero;
        body.velocity = Vector2.zero;
        lander.up = Vector3.up;
        ui.landerMaxThrust(0.5f);
        // A slider value of 0.5 reads as 10x: 0.5 * 4.61 ≈ 2.3 and e^2.3 ≈ 10, matching the
        // exponential used in the thrust check below.
        Assert.Equal("10x", Play.get<Text>("Canvas/OptionsPanel/CheatsListOptions/ThrustSliderObj/Factor").text);
        Host.keys.Add(KeyCode.W);
        Host.Step();
        float v = body.velocity.y;
        Host.Step();
        // The gain over one step is e^(0.5 * 4.61) * 300000 * 0.02 / mass * 0.02, which is about
        // ten times the unscaled thrust.
        Assert.Equal(Mathf.Exp(0.5f * 4.61f) * 300000 * 0.02f / body.mass * 0.02f, body.velocity.y - v, 0.001f);
    }

    [Fact]
    public void debugLinesRestartMenuAndExit()
    {
        Play.startGame();
        UIControl ui = Play.get<UIControl>("Canvas");
        Assert.Null(GameObject.Find("DebugCanvas"));
        ui.toggleDebugWindow(true);
        Transform panel = GameObject.Find("DebugCanvas").transform.Find("DebugPanel1");
        Assert.Equal(3, panel.childCount);
        body.velocity = new Vector2(4, 0);
        Host.Step(5);
        // Stepping rewrites the three debug lines in place instead of appending new ones.
        Assert.Equal(3, panel.childCount);
        Assert.Equal("Vx = 4.0", panel.GetChild(1).GetComponent<Text>().text);
        ui.debugText("fuel", "full");
        // A new key passed to debugText adds a fourth line in the form "key = value".
        Assert.Equal("fuel = full", panel.GetChild(3).GetComponent<Text>().text);

        lander.position = new Vector3(500, 900, 0);
        ui.restartGame();
        Host.Step(2);
        // Restart reloads the scene, so the lander is back at x 0 and the UIControl must be
        // fetched again before use.
        Assert.Equal(0, Play.find("Lander").position.x);
        ui = Play.get<UIControl>("Canvas");
        ui.exitToMain();
        Host.Step();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        Play.startGame();
        Play.get<UIControl>("Canvas").exitGame();
        Assert.True(Host.quit);
        Host.quit = false;
        // Escape quits just as the exit button does, once the quit flag has been cleared.
        Host.keys.Add(KeyCode.Escape);
        Host.Step();
        Assert.True(Host.quit);
    }

    [Fact]
    public void tickingUpdateFitsTheColliderToTheMeshOnce()
    {
        Play.load("GameScene");
        GameObject shape = new GameObject("Shape");
        shape.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(0, 0.5f, 0.2f), new Vector3(1, -0.25f, 0.75f) } };
        PolygonCollider2D collider = shape.AddComponent<PolygonCollider2D>();
        GeneratePolyCollider tool = shape.AddComponent<GeneratePolyCollider>();
        Host.Step();
        // The tool does nothing on its own while its update flag is false.
        Assert.Empty(collider.points);
        tool.update = true;
        Host.Step();
        // Vertices (0, 0.5, 0.2) and (1, -0.25, 0.75) become (50, 20) and (-25, 75): each point is
        // the vertex's y and z times 100, and x is dropped.
        Assert.Equal(new[] { new Vector2(50, 20), new Vector2(-25, 75) }, collider.points);
        // The tool clears its own flag after fitting, so it runs once per request.
        Assert.False(tool.update);
    }
}
