using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is global, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the example's scenes and reaches into them by name, as the scripts do.
static class Play
{
    public static void load(string scene)
    {
        Host.Reset();
        Scenes.register();
        Host.LoadScene(scene);
    }

    // GameScene after the frames that show its chunks and start their pads.
    public static void startGame()
    {
        load("GameScene");
        Host.Step(2);
    }

    // A path of names from a root object, e.g. "Canvas/HudPanel/FuelBar".
    public static Transform find(string path)
    {
        string[] names = path.Split('/');
        Transform t = GameObject.Find(names[0]).transform;
        foreach (string name in names.Skip(1)) t = t.Find(name);
        return t;
    }

    public static T get<T>(string path) => find(path).GetComponent<T>();
}

// Runs a look at the scene inside the next frame, after the scene's own updates.
public class Probe : MonoBehaviour
{
    System.Action look;

    void Update()
    {
        look();
        enabled = false;
    }

    public static void duringFrame(System.Action look)
    {
        Probe probe = new GameObject("Probe").AddComponent<Probe>();
        probe.look = look;
        Host.Step();
        Object.Destroy(probe.gameObject);
    }
}
