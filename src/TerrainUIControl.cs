/*
 * Connects the terrain options panel's sliders and seed field to the TerrainGenerator's
 * parameters. Start finds each slider and its label by path and shows the generator's current
 * values. updateValues copies the slider values into the generator and reformats the labels.
 * refreshTerrain rebuilds the terrain and snaps the lander to the new surface through
 * TerrainOptionsControl. setDefaults writes fixed values to both the generator and the sliders,
 * and then calls updateValues.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerrainUIControl : MonoBehaviour
{

    TerrainGenerator tGen;

    private Slider octavesSlider;
    private Slider ampSlider ;
    private Slider freqSlider;
    private Slider heightSlider;
    private InputField seedInput;

    Text octaves;
    Text amp;
    Text freq;
    Text height;
    Text seed;

    TerrainOptionsControl terrainOptionsControl;

    // Start is called before the first frame update
    void Start()
    {
        tGen = GameObject.Find("Terrain").GetComponent<TerrainGenerator>();

        octavesSlider = transform.Find("OptionsPanel").Find("OctavesSlider").GetComponentInChildren<Slider>();
        ampSlider = transform.Find("OptionsPanel").Find("AmpSlider").GetComponentInChildren<Slider>();
        freqSlider = transform.Find("OptionsPanel").Find("FreqSlider").GetComponentInChildren<Slider>();
        heightSlider = transform.Find("OptionsPanel").Find("HeightSlider").GetComponentInChildren<Slider>();
        seedInput = transform.Find("OptionsPanel").Find("SeedInput").GetComponentInChildren<InputField>();


        // Each value label is the sibling named "Text (1)" under its slider's parent object.
        octaves = octavesSlider.transform.parent.Find("Text (1)").GetComponent<Text>();
        amp = ampSlider.transform.parent.Find("Text (1)").GetComponent<Text>();
        freq = freqSlider.transform.parent.Find("Text (1)").GetComponent<Text>();
        height = heightSlider.transform.parent.Find("Text (1)").GetComponent<Text>();


        octaves.text = tGen.detailLevel.ToString();
        amp.text = tGen.ampVar.ToString();
        freq.text = tGen.freqVar.ToString();
        height.text = tGen.terrainHeight.ToString();


    terrainOptionsControl = GameObject.Find("Lander").GetComponent<TerrainOptionsControl>();



    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void updateValues()
    {
        // The cast truncates, so a slider value of 4.9 becomes 4 octaves.
        tGen.detailLevel = (int)octavesSlider.value;
        tGen.ampVar = ampSlider.value;
        tGen.freqVar = freqSlider.value;
        tGen.terrainHeight = heightSlider.value;
        // The seed changes only when the text parses as an int, so empty or non-numeric input
        // keeps the previous seed.
        if (int.TryParse(seedInput.text, out int newSeed)) tGen.worldSeed = newSeed;

        // F0 shows whole numbers and F1 shows one decimal, for example 2.5 is shown as "2.5".
        octaves.text = tGen.detailLevel.ToString("F0");
        amp.text = tGen.ampVar.ToString("F1");
        freq.text = tGen.freqVar.ToString("F1");
        height.text = tGen.terrainHeight.ToString("F0");

        Debug.Log("All values updated in Terrain Gen script and in Terrain Options UI window");
    }

    public void refreshTerrain()
    {
        // The terrain is generated, then the current view is refreshed, then the lander is
        // snapped, so the snap reads heights from the new terrain.
        tGen.generateTerrain();
        tGen.refreshCurTerrain();
        terrainOptionsControl.skipLerp();
    }

    public void setDefaults()
    {

        tGen.detailLevel = 5;
        tGen.ampVar = 2.5f;
        tGen.freqVar = 3.5f;
        tGen.terrainHeight = 250;

        // The sliders are set as well, because updateValues reads from the sliders and would
        // otherwise write their old positions back over these defaults.
        octavesSlider.value = 5;
        ampSlider.value = 2.5f;
        freqSlider.value = 3.5f;
        heightSlider.value = 250;

        updateValues();
    }

}
