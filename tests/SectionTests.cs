/*
 * Checks the deorbit flow. The lander first enters orbit, then the section directory opens, and
 * its buttons send the lander to a chosen terrain section. A helper finds a section's button by
 * its label among the directory's list entries.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SectionTests
{
    static Transform lander => Play.find("Lander");

    static Button sectionButton(string label) => Play.find("Canvas/SectionDirectory/ViewPort/SectionList").Cast<Transform>()
        .Select(link => link.Find("SectionButton").GetComponent<Button>())
        .First(button => button.GetComponentInChildren<Text>().text == label);

    [Fact]
    public void deorbitShowsTheCostAndASectionButtonSendsTheLanderThere()
    {
        Play.startGame();
        Play.get<Button>("Canvas/OrbitButton").onClick.Invoke();
        Host.Step();
        Play.get<Button>("Canvas/DeorbitButton").onClick.Invoke();
        Assert.True(Play.find("Canvas/SectionDirectory").gameObject.activeSelf);
        Assert.False(Play.find("Canvas/TranslateAnalogStickBase").gameObject.activeSelf);
        // The deorbit cost shows as soon as the directory opens, while the section list fills in
        // on the next step.
        Assert.Equal("120.0", Play.get<Text>("Canvas/SectionDirectory/DeorbitCost").text);
        Host.Step();
        // Labels list the eastern sections from 0, then the western ones.
        Assert.Equal(new[] { "0E", "12E", "15E", "23E", "25E", "31E", "37E", "5W", "9W", "11W", "18W", "25W", "32W", "35W" },
            Play.find("Canvas/SectionDirectory/ViewPort/SectionList").Cast<Transform>()
                .Select(link => link.Find("SectionButton").GetComponentInChildren<Text>().text));

        sectionButton("12E").onClick.Invoke();
        TerrainGenerator terrain = Play.get<TerrainGenerator>("Terrain");
        // "12E" lands between x 12000 and 13000, and "5W" lands between -6000 and -5000, so each
        // label marks a 1000-wide span along x.
        Assert.InRange(lander.position.x, 12000, 13000);
        Assert.Equal(terrain.getHeight(lander.position.x) + 500, lander.position.y);
        Assert.Equal(new Vector2(10, -30), Play.get<Rigidbody2D>("Lander").velocity);
        // The jump drops the lander 500 above ground with velocity (10, -30) and its nose pointing
        // against that velocity.
        Assert.True(Vector3.Distance(lander.up, new Vector3(-10, 30, 0).normalized) < 0.001f);
        Assert.False(Play.find("Canvas/SectionDirectory").gameObject.activeSelf);

        sectionButton("5W").onClick.Invoke();
        Assert.InRange(lander.position.x, -6000, -5000);

        Play.get<DockingAdapter>("Lander/DockingAdapter").dockedAdapter = Play.get<DockingAdapter>("Station/DockingAdapter");
        Vector3 docked = lander.position;
        sectionButton("12E").onClick.Invoke();
        // A docked lander stays where it is when a section button is pressed.
        Assert.Equal(docked, lander.position);
    }
}
