/*
 * Enumerations for throttle and attitude input schemes, adapter kinds and the six cargo resource
 * kinds; attitude values are compared against integer dropdown indices.
 */
using UnityEngine;
using UnityEngine.UI;

public enum ThrottleControl
{
    Tap,
    Slider,
    VerticalTouch,
    PointTouch,
}

public enum AttitudeControl
{
    Tilt,
    Buttons,
    AnalogSlider,
    PointTouch,
    Drag,
}

public enum AdapterType
{
    A,
    B,
    AMini,
    BMini,
}

public enum ResourceType
{
    Ore1,
    Ore2,
    Ore3,
    Ice,
    HeavyOre,
    ExoticOre,
}
