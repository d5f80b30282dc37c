/*
 * A touch-driven on-screen stick. Pointer down and drag move the first child knob to the pointer,
 * clamp its local offset per axis to ±radius, and publish that offset divided by radius as
 * stickOutput. Pointer up recenters both the knob and the output. Start must run before any
 * pointer event, since it sets the knob and radius.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// Analog stick intended for movement control.
public class AnalogStick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public enum AnalogType
    {
        Stick,
        Slider
    }

    private RectTransform stick;
    private float radius;
    private UIControl uIControl;

    public Vector2 stickOutput;
    public AnalogType analogType;

    // Start is called before the first frame update
    void Start()
    {
        stick = transform.GetChild(0).GetComponent<RectTransform>();
        // Half the parent width minus half the knob width keeps the knob's edge inside its frame.
        // For example, a 200-wide frame with a 60-wide knob gives 100 - 30 = 70.
        radius = GetComponent<RectTransform>().sizeDelta.x / 2 - stick.sizeDelta.x / 2;
        uIControl = GameObject.Find("Canvas").GetComponent<UIControl>();
    }

    // Update is called once per frame
    void Update()
    {
        if (stickOutput != Vector2.zero)
        {
        }
    }

    // Update stick position when tapped
    public void OnPointerDown(PointerEventData eventData)
    {
        // Slider mode pins the knob to this object's own y, so only horizontal movement takes
        // effect.
        float newY = (analogType == AnalogType.Slider) ? transform.position.y : eventData.position.y;
        stick.position = new Vector2(eventData.position.x, newY);
        // Clamping each axis separately bounds the knob to a square, so a diagonal drag can yield
        // stickOutput (1, 1).
        stick.localPosition = new Vector2(Mathf.Clamp(stick.localPosition.x, -radius, radius),
                                          Mathf.Clamp(stick.localPosition.y, -radius, radius));
        stickOutput = new Vector2(stick.localPosition.x, stick.localPosition.y) / radius;
    }

    // Update stick position when dragged
    public void OnDrag(PointerEventData eventData)
    {
        float newY = (analogType == AnalogType.Slider) ? transform.position.y : eventData.position.y;
        stick.position = new Vector2(eventData.position.x, newY);
        stick.localPosition = new Vector2(Mathf.Clamp(stick.localPosition.x, -radius, radius),
                                          Mathf.Clamp(stick.localPosition.y, -radius, radius));
        stickOutput = new Vector2(stick.localPosition.x, stick.localPosition.y) / radius;
    }

    // Return stick to center when released
    public void OnPointerUp(PointerEventData eventData)
    {
        stick.localPosition = Vector2.zero;
        stickOutput = Vector2.zero;
    }
}
