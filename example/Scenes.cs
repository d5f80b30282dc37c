// The scenes that Unity would load from scene files, built in code with the names, components,
// values and wiring that the scripts look up (see ../shared/scene.md), and the Resources assets.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Scenes are added in build order, so MainMenu gets index 0 and GameScene index 1 for
    /// Host.sceneIndex. The assets are made after both builders are in place and before any scene
    /// is loaded.
    /// </summary>
    public static void register()
    {
        Host.AddScene("MainMenu", buildMainMenu);
        Host.AddScene("GameScene", buildGameScene);
        registerAssets();
    }

    /// <summary>
    /// The menu scene holds one object, which carries MainMenuControl.
    /// </summary>
    static void buildMainMenu()
    {
        new GameObject("MainMenu").AddComponent<MainMenuControl>();
    }

    static void buildGameScene()
    {
        // Two cameras carry the MainCamera tag, and the second of them starts disabled. The
        // minimap camera is untagged.
        Camera mainCamera = camera("Main Camera", "MainCamera");
        mainCamera.orthographicSize = 20;
        mainCamera.transform.position = new Vector3(0, 0, -10);
        camera("Main Camera TMode", "MainCamera").enabled = false;
        camera("Minimap Camera", "Untagged");

        new GameObject("GameControl").AddComponent<InputControl>();

        VelocityVectors vectors = new GameObject("VelocityVectors").AddComponent<VelocityVectors>();
        // Each arrow sprite sits two units out from the VelocityVectors object along its own
        // direction and is handed to the matching public field.
        vectors.up = child(vectors.gameObject, "Up", new Vector3(0, 2, 0)).AddComponent<SpriteRenderer>();
        vectors.down = child(vectors.gameObject, "Down", new Vector3(0, -2, 0)).AddComponent<SpriteRenderer>();
        vectors.left = child(vectors.gameObject, "Left", new Vector3(-2, 0, 0)).AddComponent<SpriteRenderer>();
        vectors.right = child(vectors.gameObject, "Right", new Vector3(2, 0, 0)).AddComponent<SpriteRenderer>();

        GameObject station = new GameObject("Station");
        station.AddComponent<Rigidbody2D>();
        station.AddComponent<StationControl>();
        // Only the station's orbit is given an altitude. The lander's SimpleOrbit keeps whatever
        // default the component has.
        station.AddComponent<SimpleOrbit>().orbitAltitude = 1500;
        // Faces down, so its locks stand where the lander's locks of the same name arrive.
        dockingAdapter(station, new Vector3(0, -2, 0), 180, new Vector3(1, 0, 0), new Vector3(-1, 0, 0));

        GameObject lander = new GameObject("Lander") { layer = LayerMask.NameToLayer("Lander") };
        lander.AddComponent<Rigidbody2D>();
        // A triangle 4 units wide along its base at y = -2, with its apex 4 units higher at (0,
        // 2).
        lander.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-2, -2), new Vector2(2, -2), new Vector2(0, 2) };
        lander.AddComponent<LanderControl>();
        lander.AddComponent<SimpleOrbit>();
        lander.AddComponent<TerrainOptionsControl>();
        // The joint exists from the start but is disabled, so it holds the lander to nothing until
        // a script enables it.
        lander.AddComponent<FixedJoint2D>().enabled = false;
        child(lander, "LanderSprite").AddComponent<SpriteRenderer>();
        // The sprite under ThrustSprite is added but turned off, so no thrust shows until
        // something enables it.
        child(child(lander, "ThrustSprite"), "Sprite").AddComponent<SpriteRenderer>().enabled = false;
        GameObject thrusters = child(lander, "RCSThrusters");
        thrusters.AddComponent<ThrustDisplayControl>();
        // The thrusters stand 1.5 units either side of the lander's centre. The right one is
        // turned 180 degrees about y, which negates local x, so its sprites lie mirrored from the
        // left one's.
        thruster(thrusters, "ThrusterL", new Vector3(-1.5f, 0, 0), Vector3.zero);
        thruster(thrusters, "ThrusterR", new Vector3(1.5f, 0, 0), new Vector3(0, 180, 0));
        dockingAdapter(lander, new Vector3(0, 2, 0), 0, new Vector3(-1, 0, 0), new Vector3(1, 0, 0));

        // generateRange is not public, so setField writes it by reflection; 400 is the value the
        // scene gives it.
        setField(new GameObject("Terrain").AddComponent<TerrainGenerator>(), "generateRange", 400);

        buildCanvas();

        // DebugPanel1 is an empty object under DebugCanvas, with no components.
        child(new GameObject("DebugCanvas"), "DebugPanel1");
    }

    static void buildCanvas()
    {
        GameObject canvas = new GameObject("Canvas");
        // UIControl sits on the Canvas object itself, and the buttons, dropdowns and slider below
        // are wired straight to its methods as listeners.
        UIControl ui = canvas.AddComponent<UIControl>();
        child(canvas, "Minimap");

        GameObject hud = child(canvas, "HudPanel");
        // This Text is what Program prints after the last frame, reached by the path Canvas,
        // HudPanel, VelocityMagnitudeText.
        child(hud, "VelocityMagnitudeText").AddComponent<Text>();
        GameObject fuelLevel = child(child(hud, "FuelBar"), "FuelBarLevel");
        fuelLevel.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 20);
        fuelLevel.AddComponent<Image>();

        GameObject cargo = child(canvas, "CargoHold");
        // Enum.GetNames yields one row per ResourceType member, ordered by value, and each row
        // gets a Quantity text. A new enum member gets its row here with no other change.
        foreach (string row in System.Enum.GetNames(typeof(ResourceType)))
            child(child(cargo, row), "Quantity").AddComponent<Text>();

        // Objects made with false start inactive. Their children are active themselves but not
        // active in the hierarchy until the panel is shown.
        GameObject options = child(canvas, "OptionsPanel", false);
        GameObject list = child(options, "OptionsList");
        // Each dropdown sends its newly chosen index to the matching UIControl method.
        Dropdown throttle = child(child(list, "Throttle"), "ThrottleDropdown").AddComponent<Dropdown>();
        throttle.onValueChanged.AddListener(ui.setThrottleControl);
        GameObject attitude = child(list, "Attitude");
        Dropdown attitudeDropdown = child(attitude, "AttitudeDropdown").AddComponent<Dropdown>();
        attitudeDropdown.onValueChanged.AddListener(ui.setAttitudeControl);
        child(attitude, "InvertToggle");
        // The thrust factor text sits three levels down, under CheatsListOptions and
        // ThrustSliderObj.
        child(child(child(options, "CheatsListOptions"), "ThrustSliderObj"), "Factor").AddComponent<Text>();

        child(canvas, "HelpPanel", false);

        GameObject terrainPanel = child(canvas, "TerrainOptionsPanel", false);
        // TerrainUIControl lives on the terrain panel, and each of its sliders and its seed field
        // calls updateValues when changed.
        TerrainUIControl terrainUI = terrainPanel.AddComponent<TerrainUIControl>();
        GameObject terrainOptions = child(terrainPanel, "OptionsPanel");
        terrainSlider(terrainOptions, "OctavesSlider", 5, terrainUI);
        terrainSlider(terrainOptions, "AmpSlider", 2.5f, terrainUI);
        terrainSlider(terrainOptions, "FreqSlider", 3.5f, terrainUI);
        terrainSlider(terrainOptions, "HeightSlider", 250, terrainUI);
        // The edited text is dropped. updateValues is called without it, whatever was typed.
        child(terrainOptions, "SeedInput").AddComponent<InputField>().onEndEdit.AddListener(text => terrainUI.updateValues());

        GameObject sections = child(canvas, "SectionDirectory", false);
        sections.AddComponent<SectionDirectory>();
        child(sections, "DeorbitCost").AddComponent<Text>();
        // SectionList is left empty here, under ViewPort.
        child(child(sections, "ViewPort"), "SectionList");

        button(canvas, "OrbitButton", false).onClick.AddListener(() => ui.landerStationTP());
        button(canvas, "DeorbitButton", false).onClick.AddListener(ui.openSectionDir);
        button(canvas, "UndockButton", false).onClick.AddListener(ui.undockLander);
        Button drill = button(canvas, "DrillButton", false);
        drill.onClick.AddListener(ui.toggleDrill);
        // The drill button's label is a Text child named Text.
        child(drill.gameObject, "Text").AddComponent<Text>();

        Slider throttleSlider = child(canvas, "ThrottleSlider", false).AddComponent<Slider>();
        throttleSlider.onValueChanged.AddListener(ui.throttleFromSlider);
        child(canvas, "AttitudeButtons", false);
        // Both sticks start inactive at canvas-local positions. The attitude base is a 200 by 60
        // slider and the translate base a 200 by 200 stick, and each has a 60 by 60 Knob.
        analogStick(canvas, "AttitudeAnalogSlideBase", new Vector2(300, 150), new Vector2(200, 60), AnalogStick.AnalogType.Slider);
        analogStick(canvas, "TranslateAnalogStickBase", new Vector2(1600, 200), new Vector2(200, 200), AnalogStick.AnalogType.Stick);
    }

    /// <summary>
    /// Each prefab is built like a scene object and then passed to Host.AddAsset under the path
    /// Resources.Load is given. AddAsset takes a GameObject out of the scene's lists, so these
    /// prefabs get no frame messages.
    /// </summary>
    static void registerAssets()
    {
        GameObject landingZone = new GameObject("LandingZone");
        landingZone.AddComponent<LandingZone>();
        // The box is a trigger, so a contact with it brings OnTriggerEnter2D rather than
        // OnCollisionEnter2D.
        landingZone.AddComponent<BoxCollider2D>().isTrigger = true;
        child(landingZone, "Sprite").AddComponent<SpriteRenderer>();
        child(landingZone, "Text").AddComponent<TextMesh>();
        Host.AddAsset("Prefabs/LandingZone", landingZone);

        GameObject vectorChunk = new GameObject("VectorChunk");
        vectorChunk.AddComponent<LineRenderer>();
        Host.AddAsset("Prefabs/VectorChunk", vectorChunk);

        GameObject sectionLink = new GameObject("SectionLink");
        // Each SectionLink carries a SectionButton with a Text label, plus an InfoButton.
        child(button(sectionLink, "SectionButton").gameObject, "Text").AddComponent<Text>();
        button(sectionLink, "InfoButton");
        Host.AddAsset("Prefabs/SectionLink", sectionLink);

        GameObject debugText = new GameObject("DebugText");
        debugText.AddComponent<Text>();
        Host.AddAsset("Prefabs/DebugText", debugText);

        // The regolith material is a bare Material with nothing set on it.
        Host.AddAsset("Materials/Regolith", new Material());
    }

    static Camera camera(string name, string tag)
    {
        return new GameObject(name) { tag = tag }.AddComponent<Camera>();
    }

    static GameObject child(GameObject parent, string name, bool active = true)
    {
        // Same as the other overload, with the child placed at its parent's origin.
        return child(parent, name, Vector3.zero, active);
    }

    static GameObject child(GameObject parent, string name, Vector3 localPosition, bool active = true)
    {
        GameObject made = new GameObject(name);
        // Passing false keeps the local values, and localPosition is written right after. The
        // result is the given offset from the parent, whatever pose the parent has.
        made.transform.SetParent(parent.transform, false);
        made.transform.localPosition = localPosition;
        // Activity is set last, once the object is in place under its parent.
        made.SetActive(active);
        return made;
    }

    static Button button(GameObject parent, string name, bool active = true)
    {
        return child(parent, name, active).AddComponent<Button>();
    }

    static void thruster(GameObject thrusters, string name, Vector3 localPosition, Vector3 localEulerAngles)
    {
        GameObject made = child(thrusters, name, localPosition);
        made.transform.localEulerAngles = localEulerAngles;
        // Each thruster gets three sprites, and each starts inactive.
        foreach (string sprite in new[] { "ThrustUp", "ThrustDown", "ThrustOut" })
            child(made, sprite, false).AddComponent<SpriteRenderer>();
    }

    // An adapter with two locks; each lock has a light and a magnet a little behind it, inside its
    // craft, so aligned locks put two magnets face to face: they pull, and flipped they push apart.
    static void dockingAdapter(GameObject craft, Vector3 localPosition, float turn, Vector3 leftLock, Vector3 rightLock)
    {
        GameObject adapter = child(craft, "DockingAdapter", localPosition);
        // A turn of 180 degrees about z negates local x and y. So the station's LockL at local x =
        // 1 ends up at x = -1 in the station's frame, the same side as the lander's LockL.
        adapter.transform.localEulerAngles = new Vector3(0, 0, turn);
        adapter.AddComponent<DockingAdapter>();
        foreach (var (name, position) in new[] { ("LockL", leftLock), ("LockR", rightLock) })
        {
            GameObject dockLock = child(adapter, name, position);
            dockLock.AddComponent<DockLock>();
            dockLock.AddComponent<SpriteRenderer>();
            // With the lander's adapter at y = 2, its magnets end up at y = 1.7. The station's
            // adapter is turned and sits at y = -2, so its magnets land at y = -1.7, each nearer
            // its own craft's centre.
            GameObject magnet = child(dockLock, "Magnet", new Vector3(0, -0.3f, 0));
            magnet.AddComponent<BoxCollider2D>().isTrigger = true;
            magnet.AddComponent<Magnet>();
            // Empty pole markers: N is half a unit ahead of the magnet and S half a unit behind
            // it, along the adapter's local y.
            child(magnet, "N", new Vector3(0, 0.5f, 0));
            child(magnet, "S", new Vector3(0, -0.5f, 0));
        }
    }

    static void terrainSlider(GameObject options, string name, float value, TerrainUIControl terrainUI)
    {
        GameObject row = child(options, name);
        Slider slider = child(row, "Slider").AddComponent<Slider>();
        // The value is set before the listener is added, so setting it during the build cannot
        // reach updateValues.
        slider.value = value;
        slider.onValueChanged.AddListener(v => terrainUI.updateValues());
        // The row's label is a Text child named Text (1), beside the Slider.
        child(row, "Text (1)").AddComponent<Text>();
    }

    static void analogStick(GameObject canvas, string name, Vector2 position, Vector2 size, AnalogStick.AnalogType type)
    {
        // The position is local to the canvas, and the stick starts inactive.
        GameObject stickBase = child(canvas, name, position, false);
        stickBase.AddComponent<RectTransform>().sizeDelta = size;
        stickBase.AddComponent<AnalogStick>().analogType = type;
        child(stickBase, "Knob").AddComponent<RectTransform>().sizeDelta = new Vector2(60, 60);
    }

    // Sets a private serialized field's scene value, as Unity's loader does.
    static void setField(object target, string field, object value)
    {
        // Only instance fields declared on the target's own type are searched, so a private field
        // of a base class is not found. For a name that matches nothing, GetField gives null and
        // the SetValue call throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
