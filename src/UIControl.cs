/*
 * Runs the in-flight HUD, the main and minimap cameras, the on-screen flight controls and the menu
 * panels. Start caches scene objects by name and path once, and applies the control schemes chosen
 * in the dropdowns through InputControl. Each frame, Update refreshes the speed and altitude text
 * and the fuel bar, has the TerrainGenerator display terrain near the lander, positions both
 * cameras, forwards held slider and stick input to the lander, and shows or hides the orbit and
 * docking controls. The panel toggles share closeWindows and closeControls: they close every panel
 * before opening one, and they hide the flight controls while a panel is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIControl : MonoBehaviour
{
    //-----------------------------------------------
    // setup variables
    //-----------------------------------------------
    Camera mainCam;
    Camera miniCam;

    Transform minimap;
    Transform optionsPanel;
    Transform sectionDirectoryPanel;
    Transform cargoHoldUI;
    Transform orbitBurnButton;
    Transform deorbitBurnButton;
    Transform undockButton;
    Transform attitudeButtons;
    Transform invertToggle;
    Transform helpPanel;
    Transform terrainOptionsPanel;

    Text ore1Display;
    Text ore2Display;
    Text ore3Display;
    Text iceDisplay;
    Text heavyOreDisplay;
    Text exoticOreDisplay;

    Slider throttleSlider;
    AnalogStick attitudeSlider;
    
    // new thruster control
    AnalogStick translateStick;

    Button drillButton;
    Text thrustSliderText;
    /// <summary>
    /// Throttle value held between frames; Update applies it every frame while it is above zero.
    /// </summary>
    private float sliderThrust;      //variable for throttle setting

    Text drillButtonText;
    Text deorbitCostDisplay;

    Dropdown throttleDropDown;
    Dropdown attitudeDropDown;


    RectTransform fuelBarLevel;
    Image fuelBarImage;

    /// <summary>
    /// Full width of the fuel bar, taken at Start; the drawn width is the fuel fraction times this,
    /// so 0.4 of a 200-wide bar draws 80.
    /// </summary>
    float fuelBarWidth;

    Text hudText;

    LanderControl lander;
    StationControl station;
    InputControl inputControl;
    TerrainGenerator terrainGenerator;

    Transform debugCanvas;
    Transform debugPanel1;

    // camera variables
    private float minCamHeight;

    /// <summary>
    /// Follow factor for the main camera. It rises from slowCamLerp toward fastCamLerp over time
    /// and drops back to slow when the camera floor engages.
    /// </summary>
    private float lerpTransitionValue;


    /// <summary>
    /// Start is public, so this flag turns any call after the first into a no-op.
    /// </summary>
    private bool started = false;

    /// <summary>
    /// Holds one entry per debug value ID, so each ID updates a single line of text.
    /// </summary>
    List<DebugLine> debugLineList = new List<DebugLine>();

    TerrainOptionsControl terrainOptionsControl;

    // config menu parameters
    private bool rollInvert;
    private bool camFloor = true;


    //debug window controls
    public float debugThrust = 1;

    private float fastCamLerp = 0.8f;
    private float slowCamLerp = 0.02f;
    private float lerpTransitionSpeed = 0.01f;

    public void Start()
    {

        if (started)
        {
            return;
        }
        mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
        miniCam = GameObject.Find("Minimap Camera").GetComponent<Camera>();
        minimap = transform.Find("Minimap");
        hudText = transform.Find("HudPanel").Find("VelocityMagnitudeText").GetComponent<Text>();
        lander = GameObject.Find("Lander").GetComponent<LanderControl>();
        station = GameObject.Find("Station").GetComponent<StationControl>();
        inputControl = GameObject.Find("GameControl").GetComponent<InputControl>();
        fuelBarLevel = transform.Find("HudPanel").Find("FuelBar").Find("FuelBarLevel").GetComponent<RectTransform>();
        fuelBarImage = fuelBarLevel.transform.GetComponent<Image>();
        // The width is read before Update starts resizing the bar, so it is the full-fuel width.
        fuelBarWidth = fuelBarLevel.rect.width;

        // store ui elements
        cargoHoldUI = transform.Find("CargoHold");
        // The children of CargoHold are read by index 0 to 5, in the same order as ResourceType
        // and as the array indices used by updateCargoUI.
        ore1Display = cargoHoldUI.GetChild(0).Find("Quantity").GetComponent<Text>();
        ore2Display = cargoHoldUI.GetChild(1).Find("Quantity").GetComponent<Text>();
        ore3Display = cargoHoldUI.GetChild(2).Find("Quantity").GetComponent<Text>();
        iceDisplay = cargoHoldUI.GetChild(3).Find("Quantity").GetComponent<Text>();
        heavyOreDisplay = cargoHoldUI.GetChild(4).Find("Quantity").GetComponent<Text>();
        exoticOreDisplay = cargoHoldUI.GetChild(5).Find("Quantity").GetComponent<Text>();

        optionsPanel = transform.Find("OptionsPanel");
        helpPanel = transform.Find("HelpPanel");
        terrainOptionsPanel = transform.Find("TerrainOptionsPanel");
        sectionDirectoryPanel = transform.Find("SectionDirectory");
        deorbitCostDisplay = sectionDirectoryPanel.Find("DeorbitCost").GetComponent<Text>();

        debugCanvas = GameObject.Find("DebugCanvas").transform;
        debugPanel1 = debugCanvas.Find("DebugPanel1");
        // The debug canvas starts hidden until toggleDebugWindow turns it on.
        debugCanvas.gameObject.SetActive(false);

        terrainGenerator = GameObject.Find("Terrain").GetComponent<TerrainGenerator>();



        // controller inputs
        orbitBurnButton = transform.Find("OrbitButton");
        deorbitBurnButton = transform.Find("DeorbitButton");
        undockButton = transform.Find("UndockButton");
        drillButton = transform.Find("DrillButton").GetComponent<Button>();
        drillButtonText = drillButton.GetComponentInChildren<Text>();
        thrustSliderText  = transform.Find("OptionsPanel").Find("CheatsListOptions").Find("ThrustSliderObj").Find("Factor").GetComponent<Text>();

        throttleSlider = transform.Find("ThrottleSlider").GetComponent<Slider>();

        attitudeButtons = transform.Find("AttitudeButtons");
        attitudeSlider = transform.Find("AttitudeAnalogSlideBase").GetComponent<AnalogStick>();

        translateStick = transform.Find("TranslateAnalogStickBase").GetComponent<AnalogStick>();

        invertToggle = transform.Find("OptionsPanel").Find("OptionsList").Find("Attitude").Find("InvertToggle");

        throttleDropDown = transform.Find("OptionsPanel").Find("OptionsList").Find("Throttle").Find("ThrottleDropdown").GetComponent<Dropdown>();
        attitudeDropDown = transform.Find("OptionsPanel").Find("OptionsList").Find("Attitude").Find("AttitudeDropdown").GetComponent<Dropdown>();
        // The current dropdown selections are applied once, so the input modes match the menu from
        // the start.
        setThrottleControl(throttleDropDown.value);
        setAttitudeControl(attitudeDropDown.value);

        terrainOptionsControl = lander.gameObject.GetComponent<TerrainOptionsControl>();


        started = true;
    }



    private void Update()
    {
        float AGL = lander.getAGL();
        hudText.text = lander.getVelocity().magnitude.ToString("F1") + " m/s | " + AGL.ToString("F0") + " m";
        // Only the width follows the fuel fraction; the height is kept.
        fuelBarLevel.sizeDelta = new Vector2(lander.getFuelPercent() * fuelBarWidth, fuelBarLevel.rect.height);
        if (lander.orbitFuelReserve)
        {
            fuelBarImage.color = Color.red;
        }
        else
        {
            fuelBarImage.color = Color.green;
        }

        terrainGenerator.displayTerrain(lander.transform.position.x);
       
        controlCam();

        // Zero throttle skips the call, so the lander gets no thrust command at all.
        if (sliderThrust > 0)
        {
            lander.thrust(sliderThrust);
        }
        // The sticks feed the lander only while they are active in the hierarchy, so hidden
        // controls send no input.
        if (attitudeSlider.gameObject.activeInHierarchy)
        {
            attitudeFromSlider(attitudeSlider.stickOutput.x);
        }
        if (translateStick.gameObject.activeInHierarchy)
        {
            translateFromSlider(translateStick.stickOutput);
        }

        // The translate stick and the deorbit button appear only in orbit and only while no panel
        // is open.
        if (lander.inOrbit && !windowOpen())
        {
            translateStick.gameObject.SetActive(true);
            deorbitBurnButton.gameObject.SetActive(true);
        }
        else
        {
            translateStick.gameObject.SetActive(false);
            deorbitBurnButton.gameObject.SetActive(false);
        }
        // This check runs after the orbit check, so when the lander is docked the deorbit button
        // stays hidden even in orbit.
        if (lander.isDocked())
        {
            undockButton.gameObject.SetActive(true);
            deorbitBurnButton.gameObject.SetActive(false);
        }
        else
        {
            undockButton.gameObject.SetActive(false);
        }



    }


    /// <summary>
    /// Moves the main camera to the lander's x position with a smoothed height and zoom. It also
    /// places the minimap camera over the terrain, with a size based on speed.
    /// </summary>
    void controlCam()
    {

        float initOrtho = 20f;
        float maxOrtho = 70f;

        float camOrthoMiniMin = 100f;
        float camOrthoMiniMax = 300f;


        Vector3 camPos = Camera.main.transform.position; //camera position
        

        Vector3 landerPos = lander.transform.position;  //lander position
        float terrainHeight = lander.terrainHeightMovingAvg;

        float camHeight = landerPos.y;

        // camera floor
        minCamHeight = mainCam.orthographicSize*0.7f;
        // The follow factor grows faster with horizontal speed: at a speed of 8 it gains 0.01 × 2
        // = 0.02 per frame, and it is then kept between 0.02 and 0.8.
        lerpTransitionValue += lerpTransitionSpeed*(1 + Mathf.Abs(lander.getVelocity().x)/8);
        lerpTransitionValue = Mathf.Clamp(lerpTransitionValue, slowCamLerp, fastCamLerp);

        // Close to the ground, the camera is held at the clearance height above the averaged
        // terrain and its follow factor is reset to slow. For example, terrain 100, lander 105 and
        // clearance 14 give a target height of 114.
        if (camFloor && landerPos.y - terrainHeight < minCamHeight)
        {
            camHeight = minCamHeight + terrainHeight;
            lerpTransitionValue = slowCamLerp;
        }
        

        float camHeightLerp = Mathf.Lerp(mainCam.transform.position.y, camHeight, lerpTransitionValue);
        // The minimap camera follows the terrain under its own x position, using the same
        // clearance and the slow factor.
        float miniCamHeight = Mathf.Lerp(miniCam.transform.position.y, minCamHeight + terrainGenerator.getHeight(miniCam.transform.position.x), slowCamLerp);

        // A fast climb, a high speed or a high altitude makes the camera lock onto the lander's
        // height with no smoothing, so the lander stays in frame.
        if ((lander.getVelocity().y > 25) || lander.getVelocity().magnitude > 40 || lander.landerAGLMovingAvg > 150)
        {
            camHeightLerp = landerPos.y;
        }

        mainCam.transform.position = new Vector3(landerPos.x, camHeightLerp, camPos.z);

        // ortho zoom

        if (lander.landerAGLMovingAvg > 150)
        {
            // Above 150 units of altitude, within 60 units of the station the zoom moves toward
            // that distance (45 units away gives a size of 45), and farther away it returns to 20.
            float distToStation = Vector3.Distance(lander.transform.position, station.transform.position);
            if (distToStation < 60)
            {
                mainCam.orthographicSize = Mathf.Lerp(mainCam.orthographicSize, distToStation, 0.01f);
            }
            else
            {
                mainCam.orthographicSize = Mathf.Lerp(mainCam.orthographicSize, initOrtho, 0.01f);
            }
        }
        else
        {
            // Raising to the power 1 leaves the altitude unchanged, so the zoom target is the
            // averaged altitude kept between 20 and 70, for example 35 gives 35.
            float ortho = Mathf.Clamp(Mathf.Pow(lander.landerAGLMovingAvg, 1f), initOrtho, maxOrtho);
            mainCam.orthographicSize = Mathf.Lerp(mainCam.orthographicSize, ortho, 0.01f);
        }






        miniCam.transform.position = new Vector3(landerPos.x, miniCamHeight, camPos.z);
        // The minimap size is 75 × (1 + |vx|/60), kept between 100 and 300: vx 0 gives 75, raised
        // to 100; vx 60 gives 150; vx 240 gives 375, capped at 300.
        miniCam.orthographicSize = 75f*(1 +  Mathf.Abs(lander.getVelocity().x)/60);
        miniCam.orthographicSize = Mathf.Clamp(miniCam.orthographicSize, camOrthoMiniMin, camOrthoMiniMax);  

    }

    public void displayLandButtons(bool display)
    {
        drillButton.gameObject.SetActive(display);
        orbitBurnButton.gameObject.SetActive(display);
    }

    public void updateDrillButton(bool drillOn)
    {
        if (drillOn)
        {
            drillButtonText.text = "Deactivate Drill";
        }

        else
        {
            drillButtonText.text = "Activate Drill";
        }
    }

    /// <summary>
    /// The array needs at least six entries, indexed in ResourceType order, and each is shown with
    /// one decimal.
    /// </summary>
    public void updateCargoUI(float[] resourceTank)
    {
        ore1Display.text = resourceTank[0].ToString("F1");
        ore2Display.text = resourceTank[1].ToString("F1");
        ore3Display.text = resourceTank[2].ToString("F1");
        iceDisplay.text = resourceTank[3].ToString("F1");
        heavyOreDisplay.text = resourceTank[4].ToString("F1");
        exoticOreDisplay.text = resourceTank[5].ToString("F1");
    }

    /// <summary>
    /// Updates the existing line for this ID in place, or creates a text object from the DebugText
    /// prefab under the debug panel and records it for later calls.
    /// </summary>
    public void debugText(string _valueID, string _text)
    {
        string newValueText = _valueID + " = " + _text;

        if (debugLineList != null)
        {
            foreach (DebugLine dLine in debugLineList)
            {
                if (dLine.valueID == _valueID)
                {
                    dLine.lineText.text = newValueText;
                    return;
                }
            }
        }

        GameObject newTextObj = (GameObject)Instantiate(Resources.Load("Prefabs/DebugText"));
        Transform newTextTransform = newTextObj.transform;
        Text newTextUI = newTextObj.GetComponent<Text>();

        newTextUI.text = newValueText;
        // Passing false keeps the prefab's local layout values instead of its world position.
        newTextTransform.SetParent(debugPanel1, false);
        debugLineList.Add(new DebugLine(_valueID, newTextUI));
    }

    // checks if any option windows are open
    public bool windowOpen()
    {
        // Returns true if any one of the four menu panels is active.
        return (optionsPanel.gameObject.activeInHierarchy || sectionDirectoryPanel.gameObject.activeInHierarchy || helpPanel.gameObject.activeInHierarchy || terrainOptionsPanel.gameObject.activeInHierarchy);
    }

    public void toggleThrottleSlider(bool enabled)
    {
        // The slider is shown only when no panel is open, but turning it off resets its value to
        // zero even while a panel is open.
        if (!windowOpen())
        {
            throttleSlider.gameObject.SetActive(enabled);
        }
        if (!enabled)
        {
            throttleSlider.value = 0;
        }

    }

    public void toggleAttitudeButtons(bool enabled)
    {
        attitudeButtons.gameObject.SetActive(enabled);
    }

    public void toggleAttitudeSlider(bool enabled)
    {
        attitudeSlider.gameObject.SetActive(enabled);
    }

    void toggleUIElement(Transform UIelement, bool enabled)
    {
        UIelement.gameObject.SetActive(enabled);
    }

    public void closeWindows()
    {
        toggleUIElement(optionsPanel, false);
        toggleUIElement(sectionDirectoryPanel, false);
        toggleUIElement(helpPanel, false);
        toggleUIElement(terrainOptionsPanel, false);
        // Closing the windows also leaves terrain mode; endTerrainMode returns early if that mode
        // is not on.
        terrainOptionsControl.endTerrainMode();
    }

    public void closeControls()
    {
        toggleUIElement(attitudeButtons, false);
        toggleUIElement(attitudeSlider.transform, false);
        toggleUIElement(translateStick.transform, false);
        toggleUIElement(throttleSlider.transform, false);
        displayLandButtons(false);
    }

    public void toggleOptions()
    {
        // The state is read before closeWindows, because closing would make every panel read as
        // inactive.
        bool state = optionsPanel.gameObject.activeInHierarchy;
        closeWindows();
        toggleUIElement(optionsPanel, !state);
        // The flight controls are hidden only if the toggle left the panel open.
        if (windowOpen())
        {
            closeControls();
        }

    }

    public void openSectionDir()
    {
        closeWindows();
        closeControls();

        sectionDirectoryPanel.gameObject.SetActive(true);
        // set deorbit cost display
        float fuelUse = 250000 * 2 * lander.getFuelUse()*lander.updateMass();
        deorbitCostDisplay.text = fuelUse.ToString("F1");
        Debug.Log("deorbit fuel = " + fuelUse);
    }

    public void toggleHelpMenu()
    {
        bool state = helpPanel.gameObject.activeInHierarchy;
        closeWindows();
        toggleUIElement(helpPanel, !state);
        if (windowOpen())
        {
            closeControls();
        }

    }

    public void toggleTerrainOptionsMenu()
    {
        // closeWindows has already ended terrain mode, so when the panel was open the
        // endTerrainMode call returns early, and when it was closed the mode starts fresh.
        bool state = terrainOptionsPanel.gameObject.activeInHierarchy;

        closeWindows();
        if (!state)
        {
            terrainOptionsControl.startTerrainMode();
        }
        else
        {
            terrainOptionsControl.endTerrainMode();
        }
        toggleUIElement(terrainOptionsPanel, !state);
        if (windowOpen())
        {
            closeControls();
        }
        
    }

    public void undockLander()
    {
        lander.undock();
    }

    public void restartGame()
    {
        // Reloads the active scene by its build index.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void toggleDrill()
    {
        lander.toggleDrill();
    }

    public void exitGame()
    {
        Debug.Log("Bye bye.");
        Application.Quit();
    }

    public void exitToMain()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void toggleMiniMap(bool value)
    {
        minimap.gameObject.SetActive(value);
    }

    public void toggleCamFloor(bool value)
    {
        camFloor = value;
    }

    public void toggleDebugWindow(bool value)
    {
        debugCanvas.gameObject.SetActive(value);
    }

    public void toggleInfFuel(bool value)
    {
        lander.infFuel = value;
    }

    public void toggleMaxMass(bool value)
    {
        lander.maxMass = value;
    }

    public void refuelLander()
    {
        lander.fullFuel();
    }

    public void randomLanderLocation()
    {
        // The lander is moved to a random terrain position, upright, and stopped; toggleOptions
        // then flips the options panel, which closes it if it is open.
        lander.transform.SetPositionAndRotation(terrainGenerator.randomPosition(), Quaternion.identity);
        lander.stop();
        toggleOptions();
    }

    public void randomLanderTrajectory()
    {
        lander.randTrajectory();
        toggleOptions();
    }

    public void randomLanderOrbit()
    {
        // Puts the lander into an orbit at a random value between 2000 and 10000.
        lander.setLanderOrbit(Random.Range(2000f, 10000f));
    }

    public void landerStationTP(float accuracy = 1)
    {
        float posOffset = 10;

        // Places the lander 10 units below the station and sets its orbit at that same height.
        lander.transform.position = new Vector2(station.transform.position.x, station.transform.position.y - posOffset);
        lander.setLanderOrbit(station.transform.position.y - posOffset);
    }

    public void landerMaxThrust(float value)
    {
        // Exponential mapping: 0 gives 1x, 0.5 gives about 10x and 1 gives about 100x, since
        // e^4.61 is about 100.
        debugThrust = Mathf.Exp(value * 4.61f);

        thrustSliderText.text = debugThrust.ToString("F0") + "x";
    }

    public void setThrottleControl(int value)
    {
        inputControl.setControlThrottle(value);
    }

    public void setAttitudeControl(int value)
    {
        inputControl.setControlAttitude(value);
        // The invert option only shows for the Buttons attitude mode.
        if (value == (int)AttitudeControl.Buttons)
        {
            invertToggle.gameObject.SetActive(true);
        }
        else
        {
            invertToggle.gameObject.SetActive(false);
        }
    }

  

    public void throttleFromSlider(float value)
    {
        sliderThrust = value;
    }

    public void attitudeFromButtons(bool value)
    {

        // Roll is -1 when the button value equals rollInvert, otherwise +1. With rollInvert false,
        // true gives +1 and false gives -1; setting rollInvert swaps both.
        lander.setRollControl(value == rollInvert ? -1f : 1f);

    }

    public void attitudeFromButtonsStop()
    {
        lander.setRollControl(0f);
    }

    public void setRollInvert(bool value)
    {
        rollInvert = value;
    }

    public void attitudeFromSlider(float value)
    {
        // The stick's x value is negated before it is passed to roll.
        lander.roll(-value);
    }

    public void translateFromSlider(Vector2 value)
    {
        // A centred stick sends no RCS call.
        if (value != Vector2.zero)
        {
            lander.RCSThrust(value);
        }
    }
}

/// <summary>
/// Pairs a debug value ID with the Text that shows it, so debugText can find and rewrite that line.
/// </summary>
public class DebugLine
{
    public string valueID;
    public Text lineText;
     
    public DebugLine(string _valueID, Text _lineText)
    {
        valueID = _valueID;
        lineText = _lineText;
    }
}
