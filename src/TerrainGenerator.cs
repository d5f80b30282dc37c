using System.Collections.Generic;
using UnityEngine;

public class TerrainGenerator : MonoBehaviour
{
    private LanderControl lander;
    [HideInInspector] public int terrainRadius;
    //MESH VARIABLES
    [SerializeField] public int chunkWidth = 100;
    [SerializeField] private int generateRange = 10;
    [SerializeField] private int chunkDisplayRange = 10;
    private int numVertices;
    private float[,] posHeight;
    private LandingZoneInfo[] landingZones;
    private int[] tris;
    //OCTAVE GENERATION VARIABLES
    [Range(0, 10)]
    [SerializeField]
    public int detailLevel = 5;

    [Range(1, 5)]
    [SerializeField]
    public float ampVar = 2.5f;

    [Range(1, 10)]
    [SerializeField]
    public float freqVar = 3.5f;//How much the frequency of the sine waves will vary on each detailLevel
    [SerializeField] public float terrainHeight = 250;

    private float floorHeight = -1000;
    public int worldSeed = 9521745;
    public bool debugDisp = false;
    private float thisHeight;
    private float nextHeight;
    private int interCnt = 0;

    //DISPLAY VARIABLES
    private List<int> displayedChunks = new List<int>();

    // Start is called before the first frame update
    private void Start()
    {
        lander = GameObject.Find("Lander").GetComponent<LanderControl>();
        // One row per chunk from -generateRange to +generateRange, and chunkWidth + 1 columns so
        // neighbouring chunks share their edge sample.
        posHeight = new float[(generateRange*2)+1, chunkWidth + 1];
        landingZones = new LandingZoneInfo[posHeight.GetLength(0)];
        // Seeding here makes landing-zone width, position, resource and quantity repeat for the
        // same worldSeed, as long as nothing else draws from Random first.
        Random.InitState(worldSeed);
        // Top row of surface points plus a matching row of floor points; createChunk and
        // generateTris both rely on this layout.
        numVertices = (chunkWidth + 1) * 2;

        tris = generateTris();
        generateTerrain();
        // Set after generation, so it reads 0 until Start has finished; with 100 wide and range 10
        // it is 1000.
        terrainRadius = generateRange * chunkWidth;

    }
    /// <summary> Called at the start to generate all the terrain so the lander can start (which is in the centre of the map generation) </summary>
    public void generateTerrain()
    {
        for (int chunkNum = -generateRange; chunkNum < (generateRange)+1; chunkNum++)
            generateChunk(chunkNum);
        // The lander is told only once every chunk's heights exist, so getHeight is usable from
        // that call onward.
        lander.terrainGenerated();
    }
    /// <summary> Remove all active chunks and re-create them, to get the new height vars </summary>
    public void refreshCurTerrain()
    {
        for (int i = 0; i < displayedChunks.Count; i++)
        {
            removeChunk(displayedChunks[i]);
            createChunk(displayedChunks[i]);
        }
    }
    /// <summary> Destroys chunks that are no longer displayed. Creates chunks that are about to be displayed. Runs every frame (see UIControl) </summary>
    public void displayTerrain(float cameraPos)
    {
        // Integer division truncates toward zero, so positions from -99 to 99 all map to chunk 0
        // when chunkWidth is 100.
        int curChunk = Mathf.RoundToInt(cameraPos) / chunkWidth;//cast to Int so we can compare with chunk indexes.
        List<int> oldDisplayed = displayedChunks;
        displayedChunks = new List<int>();
        // The upper bound is exclusive, so one more chunk is shown left of the camera than right
        // of it.
        for (int chunkIndex = curChunk - chunkDisplayRange; chunkIndex < curChunk + chunkDisplayRange; chunkIndex++)
        {
            // Chunks outside the generated range have no heights and are skipped.
            if (chunkIndex > generateRange || chunkIndex < -generateRange) continue;
            if (!oldDisplayed.Contains(chunkIndex)) createChunk(chunkIndex);//if this isn't being shown currently
            displayedChunks.Add(chunkIndex);
            // What remains in oldDisplayed afterwards is exactly the set of chunks to destroy.
            oldDisplayed.Remove(chunkIndex);
        }
        foreach (int chunkIndex in oldDisplayed)
            removeChunk(chunkIndex);
        Debug.Log("Displaying terrain at " + cameraPos);
    }
    /// <summary> Gets a Random Position (x), and then finds the height of the terrain at that point, then adds a little extra.
    /// A Vector2 is returned with the full position of the planet. </summary>
    public Vector2 randomPosition()
    {
        // The float overload is used, so any point in the generated span can be returned, not just
        // whole units.
        float posX = Random.Range(-generateRange*chunkWidth, generateRange*chunkWidth);
        float posY = getHeight(posX) + Random.Range(5f, 100f);

        return new Vector2(posX, posY);
    }
    /// <summary> Last year I had to floor and ceiling this value, but it appears this is fixed now. 
    /// Used by X axis to get the Y value </summary>
    public float getHeight(float floatPos)
    {
        int pos = Mathf.RoundToInt(floatPos);
        // Division truncates toward zero, so negative positions need the correction below.
        int chunkIndex = pos / chunkWidth;
        int shiftInd = Mathf.Abs(pos % chunkWidth);//Make the index positive
        // For pos = -130 with width 100: chunk 0 becomes -1 and remainder 30 becomes 70, giving
        // column 70 of chunk -1.
        if (pos < 0 && shiftInd != 0)
        {
            chunkIndex--;
            shiftInd = chunkWidth - (shiftInd);
        }
        // Throws IndexOutOfRange for positions beyond about plus or minus generateRange *
        // chunkWidth.
        return posHeight[chunkIndex + generateRange, shiftInd];
    }

    /// <summary> Runs generateVerticesPerlin(), declaring new height points. Then runs generateLandingZone to create a landing zone </summary>
    private void generateChunk(int chunkNum)
    {
        generateVerticesPerlin(chunkNum);
        // Must run after the heights exist, because the pad reads and then flattens posHeight for
        // this chunk.
        generateLandingZone(chunkNum + generateRange);
    }
    /// <summary>
    /// Creates the chunk's vertices, populates a mesh generator, applies to mesh filter, applies a collider, and creates a landing zone
    /// </summary>
    private GameObject createChunk(int chunkNum)
    {
        int chunkIndex = chunkNum + generateRange;
        // Indices 0..chunkWidth are the surface; chunkWidth+1 onward are the floor points directly
        // below them.
        Vector3[] vertices = new Vector3[numVertices];//Double due to including the floor
        //Make the verticies
        for (int posIndex = 0; posIndex < chunkWidth + 1; posIndex++)
        {
            vertices[posIndex] = new Vector3(posIndex, posHeight[chunkIndex, posIndex], 0);
            vertices[posIndex + chunkWidth + 1] = new Vector3(posIndex, floorHeight, 0);//Make the floor
        }

        GameObject newChunk = makeChunk(chunkNum);
        // The pad prefab is parented to the chunk, so it is destroyed together with it in
        // removeChunk.
        createLandingZone(landingZones[chunkIndex], newChunk);//Place the landing zone on top of the chunk (before the visual chunk is declared. Prevents odd effects)

        //Now make the mesh
        Mesh mesh = new Mesh();
        mesh.name = "MeshChunk " + chunkNum;
        mesh.vertices = vertices;
        mesh.triangles = tris;

        //Now put all this information into the new chunk
        MeshFilter meshC = newChunk.AddComponent<MeshFilter>();
        meshC.mesh = mesh;

        //Make the physics collider
        PolygonCollider2D collider = newChunk.AddComponent<PolygonCollider2D>();
        collider.SetPath(0, generateChunkCollider(vertices));
        generateVectorLines(chunkNum, vertices, newChunk);

        return newChunk;
    }
    /// <summary> Creates the chunk GameObject and nests within the TerrainGenerator GameObject </summary>
    private GameObject makeChunk(int chunkNum)
    {
        //Place into new gameobject
        GameObject newChunk = new GameObject();
        newChunk.name = "Chunk " + chunkNum;
        newChunk.layer = LayerMask.NameToLayer("Terrain");
        MeshRenderer meshR = newChunk.AddComponent<MeshRenderer>();
        meshR.material = Resources.Load<Material>("Materials/Regolith");
        newChunk.transform.position = new Vector3(chunkNum * chunkWidth, 0, 0);
        newChunk.transform.SetParent(transform);
        return newChunk;
    }
    /// <summary> Identifies the chunk by Index and removes from the display </summary>
    private void removeChunk(int chunkNum)
    {
        // Finds the chunk by the name makeChunk gave it; renaming either side breaks removal.
        GameObject chunk = transform.Find("Chunk " + chunkNum).gameObject;
        // The mesh made in createChunk is not destroyed with its object.
        Destroy(chunk.GetComponent<MeshFilter>().sharedMesh);
        Destroy(chunk);
    }

    /// <summary> Uses an Octave method to generate planet chunk height points. posHeight is runs at 'index + chunkIndex' to offset the starting point of iteration. </summary>
    private void generateVerticesPerlin(int chunkNum)
    {
        //Find the starting point (bottom left)
        int chunkIndex = chunkNum + generateRange;//Offset by generate range 
        for (int posIndex = 0; posIndex < chunkWidth + 1; posIndex++)
        {
            posHeight[chunkIndex, posIndex] = perlinOctaves(chunkIndex, posIndex);
        }
    }
    private float perlinOctaves(int chunkIndex, int posIndex)
    {
        float vert;
        // The base layer samples at 0.003 per unit, so one noise cycle spans hundreds of units;
        // the seed only moves the second noise coordinate.
        vert = terrainHeight * Mathf.PerlinNoise((chunkIndex * chunkWidth + posIndex) * 0.003f, worldSeed / 0.57f);
        // World-wide sample index, so edges match where chunks meet: column chunkWidth of one
        // chunk equals column 0 of the next.
        int ind = (chunkIndex * chunkWidth + posIndex);
        for (int detail = 0; detail < detailLevel; detail++)
        {
            // Amplitude shrinks as 1/(1+detail^ampVar): with ampVar 2.5, detail 0 gives full
            // terrainHeight and detail 1 gives half.
            float heightRange = terrainHeight / (1 + Mathf.Pow(detail, ampVar));
            // Frequency grows by freqVar per level: 0.003, 0.0105, 0.03675 for freqVar 3.5.
            float frequency = (0.003f) * Mathf.Pow(freqVar, detail);
            vert += heightRange * (Mathf.PerlinNoise(ind * frequency, worldSeed / frequency));
        }
        if (vert > terrainHeight * 5) vert = terrainHeight * 5;//Cap the height at five times terrainHeight

        return vert;
    }
    /// <summary> Old function, kept in for debugging our Octaves work </summary>
    private float applyOctave(int pos, int index, int heightRange, int frequency)
    {
        int cmpFrq = worldSeed + pos;
        float curOctave;
        if (pos == 0)
        {
            thisHeight = simpleRand(cmpFrq, heightRange);
            nextHeight = simpleRand(cmpFrq + frequency, heightRange);
            curOctave = thisHeight;
        }
        else if (pos % frequency == 0)
        {
            if (index == 0)
                curOctave = thisHeight;
            else
            {
                thisHeight = nextHeight;
                nextHeight = simpleRand(cmpFrq + frequency, heightRange);
                curOctave = thisHeight;
            }
            interCnt = 0;
        }
        else
        {
            interCnt++;
            float octHeight = thisHeight - nextHeight;
            curOctave = thisHeight - (octHeight * ((float)interCnt / frequency));
        }
        return curOctave;
    }
    /// <summary> Enter a seed value for specific Psuedo Randomness, and also enter a range (e.g. from 0 to 9) </summary>
    private float simpleRand(int seed, int range)
    {
        float randResult = Mathf.Pow(seed, 3);
        randResult %= range;//make it within the specifications
        return randResult;
    }

    /// <summary> Creates an integer array, pointing to the vertex array based on some trig </summary>
    private int[] generateTris()
    {
        //make the triangles
        int[] triangles = new int[(chunkWidth * 2) * 3];//2 per 'square', and 3 verts per triangle
        // Floor triangles fill the second half of the array, after chunkWidth*3 surface entries.
        int floorStart = chunkWidth * 3;
        // Each pass fills one surface triangle and one floor triangle for column index/3, using
        // the vertex layout from createChunk.
        for (int index = 0; index < triangles.Length / 2; index += 3)
        {
            triangles[index] = index / 3;
            triangles[index + 1] = (index / 3) + 1;
            triangles[index + 2] = (index / 3) + chunkWidth + 2;

            int floorTri = index + floorStart;
            triangles[floorTri] = index / 3;
            triangles[floorTri + 1] = (index / 3) + chunkWidth + 2;
            triangles[floorTri + 2] = (index / 3) + chunkWidth + 1;
        }
        return triangles;
    }

    /// <summary>
    /// Creates an array of Vector2's that can be used to define the polygon for PolygonCollider2D. Only uses one of the 2 loops of the new mesh.
    /// </summary>
    private Vector2[] generateChunkCollider(Vector3[] _newVertices)
    {
        // Surface points, then the last floor point, then the first floor point, so the polygon
        // runs along the top and closes back under the chunk.
        Vector2[] _colliderPath = new Vector2[_newVertices.Length / 2 + 2];
        for (int index = 0; index < _newVertices.Length; index++)
        {
            if (index < _newVertices.Length / 2) _colliderPath[index] = _newVertices[index];
            else if (index == _newVertices.Length - 1) _colliderPath[_colliderPath.Length - 2] = _newVertices[index];
            else if (index == _newVertices.Length / 2) _colliderPath[_colliderPath.Length - 1] = _newVertices[index];
        }
        return _colliderPath;
    }

    private void createLandingZone(LandingZoneInfo landingZoneInfo, GameObject newChunk)
    {
        GameObject newLandingZone = (GameObject)Instantiate(Resources.Load("Prefabs/LandingZone"));
        newLandingZone.GetComponent<LandingZone>().width = landingZoneInfo.landingWidth;
        newLandingZone.transform.SetParent(newChunk.transform);
        // The small negative z draws the pad just in front of the terrain.
        newLandingZone.transform.localPosition = new Vector3(landingZoneInfo.landingPos, landingZoneInfo.landingHeight, -0.01f);
        newLandingZone.name = "LZ " + (landingZoneInfo.chunkIndex - generateRange);
        LandingZone tempLZ = newLandingZone.GetComponent<LandingZone>();
        tempLZ.quantity = landingZones[landingZoneInfo.chunkIndex].Quantity;
        tempLZ.resourceType = landingZones[landingZoneInfo.chunkIndex].resourceType;
    }

    /// <summary> Instantiate a new Prefab to hold a LineRenderer and attaches it to the new GameObject </summary>
    private void generateVectorLines(int chunkNum, Vector3[] chunkVertices, GameObject newChunk)
    {
        GameObject newVector = (GameObject)Instantiate(Resources.Load("Prefabs/VectorChunk"));
        newVector.transform.position = newChunk.transform.position;
        newVector.name = "VectorChunk " + chunkNum;
        newVector.transform.SetParent(newChunk.transform);

        LineRenderer lineRenderer = newVector.GetComponent<LineRenderer>();
        Vector3[] vectorPoints = new Vector3[chunkWidth + 1];
        // Only the surface half of the vertices is drawn as the outline.
        for (int index = 0; index < chunkVertices.Length / 2; index++)
        {
            vectorPoints[index] = new Vector3(index + newChunk.transform.position.x, chunkVertices[index].y, 0);
        }
        lineRenderer.positionCount = vectorPoints.Length;
        lineRenderer.SetPositions(vectorPoints);
    }


    /// <summary> Finds a random position within a chunk, of some random range </summary>
    private void generateLandingZone(int _chunkIndex)
    {
        // The int cast truncates, giving 7..14; after evening this becomes 6, 8, 10, 12 or 14.
        int landingZoneWidth = (int)Random.Range(5f + 2f, 15f);//Landing zone width in pixels //5 Minimum feels nice for making circular and width should also be minimum 2 for the landing bumps)
        landingZoneWidth = (landingZoneWidth / 2) * 2;//Make it even
        // The margins keep the flattened span within the chunk's columns 0..chunkWidth.
        int landingZonePos = Random.Range(landingZoneWidth / 2 + 1, chunkWidth - landingZoneWidth / 2 - 1);//Change this value for landing zone positioning
        float landingZoneHeight = posHeight[_chunkIndex, landingZonePos];
        landingZones[_chunkIndex] = new LandingZoneInfo(_chunkIndex, landingZoneWidth, landingZonePos, landingZoneHeight);

        //Apply the landing zone static height to the map
        for (int index = 0; index <= chunkWidth; index++)
        {
            // All columns within half the width on either side take the pad height, so the pad is
            // landingWidth+1 samples wide.
            if (index >= (landingZonePos - (landingZoneWidth / 2f)) && index <= (landingZonePos + landingZoneWidth / 2f))
                posHeight[_chunkIndex, index] = landingZoneHeight;
        }
    }//End of Landing Zone Generation
}
