/*
 * Holds one chunk's landing zone placement and, when constructed, rolls a random resource type and
 * quantity from Unity's shared random state.
 */
using UnityEngine;
[System.Serializable]
public class LandingZoneInfo
{
    public int chunkIndex;
    public int landingWidth;
    public int landingPos;
    public float landingHeight;
    public ResourceType resourceType;
    public float Quantity;
    private int numResourceUnits = 100;
    public LandingZoneInfo(int _chunkIndex, int _landingWidth, int _landingPos, float _landingHeight)
    {
        chunkIndex = _chunkIndex;
        landingWidth = _landingWidth;
        landingPos = _landingPos;
        landingHeight = _landingHeight;
        resourceType = (ResourceType)(int)Random.Range(0f, System.Enum.GetValues(typeof(ResourceType)).Length);
        // Narrower zones allow larger amounts: width 8 gives a quantity between 100 and 800.
        Quantity = Random.Range(numResourceUnits, numResourceUnits * (16f - landingWidth));
    }
}
