// The example does Unity's part: it builds the two scenes' objects that the scripts look up, with
// their components, registers the assets that Resources.Load returns, and runs the frames.
// Each line of standard input is one frame and names the keys held in it.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.register();
        Host.LoadScene(args.Length > 0 ? args[0] : "GameScene");
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            Host.keys.Clear();
            foreach (string key in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                Host.keys.Add(Enum.Parse<KeyCode>(key));
            Host.Step();
        }
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
            Console.WriteLine(canvas.transform.Find("HudPanel").Find("VelocityMagnitudeText").GetComponent<Text>().text);
    }
}
