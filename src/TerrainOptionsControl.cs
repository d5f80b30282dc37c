/*
 * Switches the lander between normal flight and a terrain viewing mode. startTerrainMode freezes
 * the lander's rigidbody, hides the minimap and the lander's children, and swaps to the terrain
 * camera. While the mode is on, Update keeps the lander's object near 10 units above the generated
 * terrain and moves and zooms it using the rates that translate and zoom store. endTerrainMode
 * snaps the height, resets rotation and restores physics, visuals and the main camera. Start must
 * have run before any of these calls, because they use the references it caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerrainOptionsControl : MonoBehaviour
{

    private bool terrainMode;
    private Camera mainCamera;
    private Camera terrainModeCamera;
    private LanderControl lander;
    private Transform landerSprite;
    private Rigidbody2D landerRB;
    private float translation;
    private float zooming;
    private Transform minimap;
    private TerrainGenerator tGen;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        terrainModeCamera = GameObject.Find("Main Camera TMode").GetComponent<Camera>();
        lander = GetComponent<LanderControl>();
        landerRB = GetComponent<Rigidbody2D>();

        minimap = GameObject.Find("Canvas").transform.Find("Minimap");

        tGen = GameObject.Find("Terrain").GetComponent<TerrainGenerator>();

        landerSprite = lander.transform.Find("LanderSprite");


    }

    // Update is called once per frame
    void Update()
    {
        if (!terrainMode)
        {
            return;
        }

        float camPosY = tGen.getHeight(transform.position.x) + 10;  // suspend 10 units above terrain

        // A factor of 0.01 moves 1% of the gap per frame, for example from y 200 toward a target
        // of 110 gives 199.1, so the speed depends on frame rate.
        camPosY = Mathf.Lerp(transform.position.y, camPosY, 0.01f);

        transform.position = new Vector3(transform.position.x, camPosY, 0);

        // The terrain camera sits on the lander at z -10, so it looks at the 2D plane.
        terrainModeCamera.transform.position= new Vector3(transform.position.x, transform.position.y, -10);

        // Panning is scaled by zoom, so a translation of 1 moves 1.5 units per frame at size 75
        // and 10 units at size 500.
        float movement = translation * terrainModeCamera.orthographicSize/50;

        transform.position = new Vector3(transform.position.x + movement, transform.position.y, transform.position.z);

        // Zoom input is applied every frame at 3 size units per unit of input, kept within 30 to
        // 500.
        terrainModeCamera.orthographicSize = Mathf.Clamp(terrainModeCamera.orthographicSize + zooming * 3, 30, 500);
    }

    /// <summary>
    /// Places the lander on the height target at once, without the gradual approach; it is used on
    /// entry and after the terrain is regenerated.
    /// </summary>
    public void skipLerp()
    {
        float camPosY = tGen.getHeight(transform.position.x) + 10;  // suspend 10 units above terrain

        transform.position = new Vector3(transform.position.x, camPosY, 0);
    }

    public void startTerrainMode()
    {

        // Repeated calls return early, so the mode's setup is not applied twice.
        if (terrainMode)
        {
            return;
        }

        minimap.gameObject.SetActive(false);

        // Static stops physics from moving the body while Update sets its position directly.
        landerRB.bodyType = RigidbodyType2D.Static;
        skipLerp();

        foreach (Transform t in lander.transform)
        {
            t.gameObject.SetActive(false);
        }
        mainCamera.enabled = false;
        terrainModeCamera.enabled = true;
        terrainModeCamera.orthographicSize = 75;


        terrainMode = true;
    }

    public void zoom(float value)
    {
        zooming = value;
    }

    public void translate(float value)
    {
        translation = value;
    }

    public void endTerrainMode()
    {
        if (!terrainMode)
        {
            return;
        }

        minimap.gameObject.SetActive(true);

        float posY = tGen.getHeight(transform.position.x) + 10;
        transform.position = new Vector3(transform.position.x, posY, 0);
        // Rotation is cleared so the lander resumes flight upright.
        transform.rotation = Quaternion.identity;
        landerRB.bodyType = RigidbodyType2D.Dynamic;


        // The sprite is enabled explicitly, and then every child is re-enabled in the loop below.
        landerSprite.gameObject.SetActive(true);
        foreach (Transform t in lander.transform)
        {
            t.gameObject.SetActive(true);
        }
        mainCamera.enabled = true;
        terrainModeCamera.enabled = false;

        terrainMode = false;
    }
}
