/*
 * Checks the procedural terrain: which 100-wide chunks exist around the lander and how each
 * chunk's mesh, collider, line and landing pad are built. It also checks that a reload repeats the
 * same heights. Finally, it checks that terrain options mode freezes the lander, moves its own
 * camera, and rebuilds the ground from slider and seed inputs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TerrainTests
{
    /// <summary>
    /// The first 100 mesh vertices are the surface heights, one per unit of x from the chunk's
    /// start, as the getHeight checks below confirm.
    /// </summary>
    static float[] chunkHeights(string chunk) =>
        Play.get<MeshFilter>("Terrain/" + chunk).mesh.vertices.Take(100).Select(v => v.y).ToArray();

    [Fact]
    public void chunksAroundTheLanderAreShownWithPadsAndTheSameSeedGivesTheSameGround()
    {
        Play.startGame();
        Transform terrain = Play.find("Terrain");
        // Twenty chunks, numbered -10 to 9, surround the lander at the start.
        Assert.Equal(20, terrain.childCount);
        for (int n = -10; n < 10; n++)
        {
            Transform chunk = terrain.Find("Chunk " + n);
            Vector3[] vertices = chunk.GetComponent<MeshFilter>().mesh.vertices;
            Assert.Equal(202, vertices.Length);
            // Each mesh has 202 vertices; the collider takes the first 101 and then vertices 201
            // and 101 to close the outline.
            Assert.Equal(vertices.Take(101).Append(vertices[201]).Append(vertices[101]).Select(v => (Vector2)v),
                chunk.GetComponent<PolygonCollider2D>().points);
            Assert.Equal(101, chunk.Find("VectorChunk " + n).GetComponent<LineRenderer>().positionCount);
            LandingZone pad = chunk.Find("LZ " + n).GetComponent<LandingZone>();
            // Pad width is even and runs from 6 to 14.
            Assert.True(pad.width % 2 == 0 && pad.width >= 6 && pad.width <= 14);
            float padX = pad.transform.localPosition.x, padY = pad.transform.localPosition.y;
            float[] heights = chunkHeights("Chunk " + n);
            // Every whole x across the pad's width lies flat at the pad's own height.
            for (float x = padX - pad.width / 2; x <= padX + pad.width / 2; x++)
                Assert.Equal(padY, heights[(int)x]);
            Assert.Equal(pad.resourceType + " | " + pad.quantity, pad.GetComponentInChildren<TextMesh>().text);
        }
        float[] before = chunkHeights("Chunk 3");

        Play.load("GameScene");
        Host.Step();
        // A reload rebuilds chunk 3 with identical heights.
        Assert.Equal(before, chunkHeights("Chunk 3"));

        Play.find("Lander").position = new Vector3(5050, 300, 0);
        Host.Step();
        // At x 5050 the lander is in chunk 50, and the shown chunks move to 40 through 59, in that
        // order.
        Assert.Equal(Enumerable.Range(40, 20).Select(n => "Chunk " + n),
            Play.find("Terrain").Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void heightsAtNegativePositionsAndPadQuantitiesFollowTheRules()
    {
        Play.startGame();
        TerrainGenerator generator = Play.get<TerrainGenerator>("Terrain");
        // Chunk -2 starts at -200, so -130 is its index 70, and -1 is index 99 of chunk -1.
        Assert.Equal(chunkHeights("Chunk -2")[70], generator.getHeight(-130));
        Assert.Equal(chunkHeights("Chunk -1")[0], generator.getHeight(-100));
        Assert.Equal(chunkHeights("Chunk -1")[99], generator.getHeight(-1));

        for (int n = -10; n < 10; n++)
        {
            LandingZone pad = Play.get<LandingZone>($"Terrain/Chunk {n}/LZ {n}");
            // Quantity runs from 100 to 100 * (16 - width), so a 6-wide pad may hold up to 1000
            // and a 14-wide pad up to 200.
            Assert.InRange(pad.quantity, 100, 100 * (16 - pad.width));
        }
    }
}

public class TerrainOptionsTests
{
    [Fact]
    public void terrainModeFreezesTheLanderMovesTheCameraAndRebuildsTheGround()
    {
        Play.startGame();
        UIControl ui = Play.get<UIControl>("Canvas");
        TerrainGenerator generator = Play.get<TerrainGenerator>("Terrain");
        Transform lander = Play.find("Lander");
        Camera terrainCamera = Play.get<Camera>("Main Camera TMode");

        ui.toggleTerrainOptionsMenu();
        Host.Step();
        Assert.Equal(RigidbodyType2D.Static, lander.GetComponent<Rigidbody2D>().bodyType);
        Assert.All(lander.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
        Assert.False(Play.find("Canvas/Minimap").gameObject.activeSelf);
        Assert.Same(terrainCamera, Camera.main);
        Assert.Equal(75, terrainCamera.orthographicSize);
        // Terrain mode makes the lander static, hides its children and the minimap, switches to
        // the mode camera at size 75 and holds the lander 10 above the ground.
        Assert.Equal(generator.getHeight(lander.position.x) + 10, lander.position.y, 0.01f);

        TerrainOptionsControl options = lander.GetComponent<TerrainOptionsControl>();
        float x = lander.position.x;
        options.translate(1);
        options.zoom(1);
        Host.Step(200);
        // translate and zoom keep acting until they are set back, so 200 steps carry the lander
        // more than 200 along x.
        Assert.True(lander.position.x > x + 200);
        Assert.Equal(500, terrainCamera.orthographicSize);
        // Zoom stops at 500, and the camera trails somewhere between x + 200 and the lander.
        Assert.InRange(terrainCamera.transform.position.x, x + 200, lander.position.x);
        options.translate(0);
        options.zoom(-1);
        Host.Step(200);
        // Zooming the other way stops at 30.
        Assert.Equal(30, terrainCamera.orthographicSize);

        string panel = "Canvas/TerrainOptionsPanel/OptionsPanel/";
        Play.get<Slider>(panel + "HeightSlider/Slider").value = 400;
        Play.get<Slider>(panel + "AmpSlider/Slider").value = 3.14f;
        Assert.Equal(400, generator.terrainHeight);
        Assert.Equal("3.1", Play.get<Text>(panel + "AmpSlider/Text (1)").text);
        InputField seed = Play.get<InputField>(panel + "SeedInput");
        seed.text = "42";
        // Setting InputField.text does not fire onEndEdit, so the test invokes it by hand.
        seed.onEndEdit.Invoke(seed.text);
        Assert.Equal(42, generator.worldSeed);
        seed.text = "";
        seed.onEndEdit.Invoke(seed.text);
        // An empty entry leaves the seed at 42.
        Assert.Equal(42, generator.worldSeed);

        TerrainUIControl terrainUI = Play.get<TerrainUIControl>("Canvas/TerrainOptionsPanel");
        terrainUI.setDefaults();
        // Defaults restore detailLevel 5, ampVar 2.5, freqVar 3.5 and terrainHeight 250, and the
        // height label follows.
        Assert.Equal((5, 2.5f, 3.5f, 250f), (generator.detailLevel, generator.ampVar, generator.freqVar, generator.terrainHeight));
        Assert.Equal("250", Play.get<Text>(panel + "HeightSlider/Text (1)").text);

        // chunkX is the lander's x rounded to the nearest 100, so x 1249 gives 1200 and chunkX + 1
        // is vertex 1 of chunk 12.
        float chunkX = 100 * Mathf.RoundToInt(lander.position.x / 100);
        float before = generator.getHeight(chunkX + 1);
        terrainUI.refreshTerrain();
        Host.Step();
        Assert.NotEqual(before, generator.getHeight(chunkX + 1));
        Transform chunk = Play.find("Terrain/Chunk " + (int)(chunkX / 100));
        Assert.Equal(generator.getHeight(chunkX + 1), chunk.GetComponent<MeshFilter>().mesh.vertices[1].y);
        // After a refresh, the height at that point changes, the chunk's mesh is rebuilt to match
        // it, and the lander is placed 10 above the new ground.
        Assert.Equal(generator.getHeight(lander.position.x) + 10, lander.position.y, 0.5f);

        ui.toggleTerrainOptionsMenu();
        Assert.Equal(RigidbodyType2D.Dynamic, lander.GetComponent<Rigidbody2D>().bodyType);
        Assert.Equal(Vector3.up, lander.up);
        Assert.Equal(generator.getHeight(lander.position.x) + 10, lander.position.y, 0.01f);
        Assert.All(lander.Cast<Transform>(), t => Assert.True(t.gameObject.activeSelf));
        // Leaving terrain mode makes the lander dynamic and upright 10 above ground, with its
        // children shown and the main camera back.
        Assert.Same(Play.get<Camera>("Main Camera"), Camera.main);
    }
}
