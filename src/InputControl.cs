using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class InputControl : MonoBehaviour
{
    private LanderControl lander;
    private UIControl uIControl;

    private ThrottleControl throttleControl;
    private AttitudeControl attitudeControl;

    // Start is called before the first frame update
    void Start()
    {
        lander = GameObject.Find("Lander").GetComponent<LanderControl>();
        // The screen is forced to landscape, which the vertical-touch and point-touch throttle
        // modes assume.
        Screen.orientation = ScreenOrientation.LandscapeLeft;

        uIControl = GameObject.Find("Canvas").GetComponent<UIControl>();
    }

    // Update is called once per frame
    void Update()
    {
        // Recognize keyboard input in Unity Editor
        if (Application.isEditor)
        {
            // D takes priority over A when both are held.
            if (Input.GetKey(KeyCode.D))
            {
                lander.roll(-1);
            }
            else if (Input.GetKey(KeyCode.A))
            {
                lander.roll(1);
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                lander.toggleDrill();
            }

            if (Input.GetKey(KeyCode.W))
            {
                lander.thrust(1);
            }

            // Translation with RCS and undocking are only available while the lander reports being
            // in orbit.
            if (lander.inOrbit)
            {
                if (Input.GetKey(KeyCode.S))
                {
                    lander.RCSThrust(new Vector2(0, -1));
                }

                if (Input.GetKey(KeyCode.Q))
                {
                    lander.RCSThrust(new Vector2(-1, 0));
                }

                if (Input.GetKey(KeyCode.E))
                {
                    lander.RCSThrust(new Vector2(1, 0));
                }

                if (Input.GetKey(KeyCode.F))
                {
                    lander.undock();
                }
            }

            // Keep camera orientation upright
            Camera.main.transform.up = Vector3.up;
        }

        // These run on every frame in every mode. They also hide the UI of any control modes that
        // are not selected.
        controlThrottle();
        controlAttitude();

        // Application level command (Escape)
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            uIControl.exitGame();
        }

        // Acceleromenter input, keep in case player input not managed
        uIControl.debugText("acc X, Y, Z: ",
                                $"{Input.acceleration.x:F2}, " +
                                $"{Input.acceleration.y:F2}, " +
                                $"{Input.acceleration.z:F2}");
    }

    // Returns the index of an existing screen touch
    private int screenTouch()
    {
        // Returns the first touch that is not over the UI, or -1 if there is none.
        Touch[] touches = Input.touches;
        for (int i = 0; i < touches.Length; i++) // if a touch exists
        {
            if (!EventSystem.current.IsPointerOverGameObject(touches[i].fingerId)) // if touch not over UI
            {
                return i;
            }
        }

        return -1;
    }

    public void setControlThrottle(int value)
    {
        // The casts do not check the value, so an int outside the enum falls through both switches
        // and nothing happens.
        throttleControl = (ThrottleControl)value;
    }

    public void setControlAttitude(int value)
    {
        attitudeControl = (AttitudeControl)value;
    }

    private void controlThrottle()
    {
        if (throttleControl != ThrottleControl.Slider)
        {
            uIControl.toggleThrottleSlider(false);
        }

        switch (throttleControl)
        {
            case ThrottleControl.Tap:
                tapThrottle();
                break;
            case ThrottleControl.Slider:
                sliderThrottle();
                break;
            case ThrottleControl.VerticalTouch:
                // VerticalTouch is gated on mouse button 0, which on device also reports the
                // primary touch.
                if (Input.GetMouseButton(0))
                    verticalTouchThrottle();
                break;
            case ThrottleControl.PointTouch:
                pointTouchThrottle();
                break;
        }
    }

    private void controlAttitude()
    {
        if (attitudeControl != AttitudeControl.Buttons)
        {
            uIControl.toggleAttitudeButtons(false);
        }
        if (attitudeControl != AttitudeControl.AnalogSlider)
        {
            uIControl.toggleAttitudeSlider(false);
        }

        // Every mode other than Tilt resets the camera rotation each frame; Tilt turns it itself.
        if (attitudeControl != AttitudeControl.Tilt) // Maintain camera up vector (y+) for touch controls
        {
            Camera.main.transform.eulerAngles = Vector3.zero;
        }

        switch (attitudeControl)
        {
            case AttitudeControl.Tilt:
                if(!Application.isEditor)
                    tiltAttitude();
                break;
            case AttitudeControl.Buttons:
                buttonsAttitude();
                break;
            case AttitudeControl.AnalogSlider:
                sliderAttitude();
                break;
            case AttitudeControl.PointTouch:
                pointTouchAttitude();
                break;
            case AttitudeControl.Drag:
                dragAttitude();
                break;
        }
    }

    // Tap action to throttle
    private void tapThrottle()
    {
        if (!isMouseOverUI() && Input.GetMouseButton(0)) // if tap is not over UI
        {
            lander.thrust(1.0f);
        }
    }

    // Use slider on UI canvas to throttle
    private void sliderThrottle()
    {
        uIControl.toggleThrottleSlider(true);
    }

    // Simulated screen joystick to throttle
    // Suitable for landscape-oriented mobile
    private void verticalTouchThrottle()
    {
        if (Input.touchCount > 0)
        {
            Debug.Log($"Registering {Input.touchCount} touches");
        }

        int fingerIndex = screenTouch();
        if (fingerIndex != -1)
        {
            // Skips the single-touch frame in which the button is released, so a finger lifting
            // off the UI does not register as throttle.
            if (Input.touchCount == 1 && Input.GetMouseButtonUp(0))
            {
                Debug.Log("UI touch release registered, preempting incorrect screen touch behavior");
                return;
            }

            Debug.Log($"screen touch registered, index = {fingerIndex}");
            // Touch height as a fraction of the screen height, clamped to 0 to 1. A touch at y =
            // 540 on a 1080-high screen gives throttle 0.5.
            float throttle = Mathf.Clamp(Input.GetTouch(fingerIndex).position.y / Screen.height, 0, 1);
            lander.thrust(throttle);
        }
    }

    // Body-relative pointing distance to throttle
    // Multiply thrust by distance from point
    // Suitable for landscape-oriented mobile
    private void pointTouchThrottle()
    {
        Debug.Log("point touch throttle");

        // Temporarily using Input.GetMouseButton(0) instead of screenTouch()
        // because Editor clicks (LMB) are registered independent of mobile touch.
        if (!isMouseOverUI() && Input.GetMouseButton(0))
        {
            Vector2 landerScreenPoint = Camera.main.WorldToScreenPoint(lander.transform.position);
            // Distance from the lander on screen, scaled so full throttle is reached at height/2.6
            // pixels. On a 1080-high screen that is about 415 pixels.
            float pointThrottle = Vector2.Distance(landerScreenPoint, Input.mousePosition) / (Screen.height / 2.6f);
            float throttleLimit = Mathf.Clamp(pointThrottle, 0, 1);
            lander.thrust(throttleLimit);
        }
    }

    // Use tilt of accelerometer to determine attitude
    private void tiltAttitude()
    {
        float accelX = Input.acceleration.normalized.x;
        float accelY = Input.acceleration.normalized.y;
        // Negating y maps device tilt to the camera's up direction. The lerp factor of 0.2 per
        // frame smooths the jitter.
        Vector3 attitudeTilt = new Vector3(accelX, -accelY, 0);
        Camera.main.transform.up = Vector3.Lerp(Camera.main.transform.up, attitudeTilt, 0.2f);
        lander.setRoll(attitudeTilt);
    }

    // Use on-screen buttons to determine roll
    // Temporarily relies on UIControl.cs to manage dataflow.
    private void buttonsAttitude()
    {
        if (!uIControl.windowOpen())
        {
            uIControl.toggleAttitudeButtons(true);
        }
    }

    // Use on-screen slider to determine roll
    // Temporarily relies on UIControl.cs to manage dataflow.
    // Slider can roll the lander by touching the slider
    // Slider provides quicker, less refined touch controls
    private void sliderAttitude()
    {
        if (!uIControl.windowOpen())
        {
            uIControl.toggleAttitudeSlider(true);
        }
    }

    private void pointTouchAttitude()
    {
        if (!isMouseOverUI())
        {
            Vector2 landerScreenPoint = Camera.main.WorldToScreenPoint(lander.transform.position);
            lander.setRoll((Vector2)Input.mousePosition - landerScreenPoint);
        }
    }

    private void dragAttitude()
    {
        if (!isMouseOverUI())
        {
            lander.roll(-Mathf.Clamp(Input.GetTouch(0).deltaPosition.x, -1, 1));
        }
    }

    // Determine if (MOUSE or FINGER) over UI
    // Currently works in editor, but not android device
    // Likely related to Input.touchCount resolution
    private bool isMouseOverUI()
    {
        // For two touches, this counts as over the UI only if both pointers are over it.
        if (Input.touchCount == 1) // Single finger (or mouse) on canvas
        {
            return EventSystem.current.IsPointerOverGameObject(0);
        }
        else if (Input.touchCount == 2) // Two fingers on the screen
        {
            return (EventSystem.current.IsPointerOverGameObject(0) &&
                    EventSystem.current.IsPointerOverGameObject(1));
        }
        else
        {
            // With no touches, or three or more, this always reports over the UI, so tap and point
            // throttle do nothing in those cases.
            return true;
        }
    }
}
