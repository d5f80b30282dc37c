/*
 * Lights thruster sprites in response to roll or translation input. Start wraps each child
 * transform in a ThrusterDisplay that finds its ThrustUp, ThrustDown and ThrustOut children. The
 * input methods switch on the matching sprites, and a coroutine hides each one at end of frame, so
 * callers must repeat the call every frame to keep a flame showing.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ThrustDisplayControl : MonoBehaviour
{
    public List<ThrusterDisplay> thrusterDisplays;

    private void Start()
    {
        thrusterDisplays = new List<ThrusterDisplay>();
        foreach (Transform child in transform)
            thrusterDisplays.Add(new ThrusterDisplay(child));
    }
    public void thrustDisplayControl(float roll)
    {
        foreach (ThrusterDisplay thrusterDisplay in thrusterDisplays)
        {
            if (roll > 0)
                displayThrust(thrusterDisplay.CW);
            else if (roll < 0)
                displayThrust(thrusterDisplay.CCW);
        }
    }
    public void thrustDisplayControl(Vector2 translate)
    {
        foreach (ThrusterDisplay thrusterDisplay in thrusterDisplays)
        {
            // For positive x only reversed thrusters show their out sprite; for negative x only
            // unrotated ones do.
            if (translate.x > 0 && thrusterDisplay.reversed) displayThrust(thrusterDisplay.outThrust);
            else if (translate.x < 0 && !thrusterDisplay.reversed) displayThrust(thrusterDisplay.outThrust);
            if (translate.y > 0) displayThrust(thrusterDisplay.upThrust);
            else if (translate.y < 0) displayThrust(thrusterDisplay.downThrust);
        }
    }

    private void displayThrust(Transform thrustSpriteTransform)
    {
        // Skipping sprites that are already active keeps each sprite to one pending hide per
        // frame.
        if (!thrustSpriteTransform.gameObject.activeInHierarchy)
        {
            thrustSpriteTransform.gameObject.SetActive(true);
            StartCoroutine(thrustOver(thrustSpriteTransform));
        }
    }

    private IEnumerator thrustOver(Transform thrustTransform)
    {
        // Hiding after rendering lets the sprite show for the frame in which it was requested.
        yield return new WaitForEndOfFrame();
        thrustTransform.gameObject.SetActive(false);
    }

}
public class ThrusterDisplay
{
    public bool reversed;
    public Transform upThrust;
    public Transform downThrust;
    public Transform outThrust;
    public Transform CW;
    public Transform CCW;

    public ThrusterDisplay(Transform thrusterTransform) {
        upThrust = thrusterTransform.Find("ThrustUp");
        downThrust = thrusterTransform.Find("ThrustDown");
        outThrust = thrusterTransform.Find("ThrustOut");
        // Any nonzero local rotation counts as reversed, which swaps the vertical sprites used for
        // clockwise and counterclockwise roll.
        reversed = thrusterTransform.localEulerAngles != Vector3.zero;
        if (reversed) { CW = downThrust; CCW = upThrust; }
        else { CW = upThrust; CCW = downThrust; }
    }
}
