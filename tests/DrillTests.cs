/*
 * Drives the lander's drill in a running game scene. A helper first settles the lander on pad 0
 * with gravity off and faked contacts. Each test then toggles the drill by key, UI button or
 * direct call and steps frames, checking the pad's quantity, the lander's mass and the HUD text.
 * The tests expect the drill to start only when the lander is both landed and on a pad. They
 * expect it to stop when ground contact ends, when the pad empties or when mass reaches its cap.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrillTests
{
    LanderControl lander;
    LandingZone pad;
    Collider2D landerCollider, ground;

    // Sets the lander upright and still on pad 0, held there as the ground would, touching it.
    void landOnPad(bool onPad = true)
    {
        Play.startGame();
        Physics2D.gravity = Vector2.zero;
        lander = Play.get<LanderControl>("Lander");
        pad = Play.get<LandingZone>("Terrain/Chunk 0/LZ 0");
        lander.transform.position = pad.transform.position + new Vector3(0, 2, 0);
        Play.get<Rigidbody2D>("Lander").velocity = Vector2.zero;
        landerCollider = lander.GetComponent<Collider2D>();
        ground = Play.get<Collider2D>("Terrain/Chunk 0");
        // Ground contact is registered first and the pad contact second, so passing false leaves
        // the lander landed but touching no pad.
        Host.StartContact(landerCollider, ground, 2);
        if (onPad) Host.StartContact(landerCollider, pad.GetComponent<Collider2D>());
        Host.Step();
    }

    float mass => Play.get<Rigidbody2D>("Lander").mass;

    [Fact]
    public void landedOnAPadTheDrillMovesItsResourceIntoTheHoldUntilTheLanderLeaves()
    {
        landOnPad();
        Assert.True(Play.find("Canvas/DrillButton").gameObject.activeSelf);
        Assert.True(Play.find("Canvas/OrbitButton").gameObject.activeSelf);
        float quantity = pad.quantity, before = mass;

        Host.keys.Add(KeyCode.R);
        Host.Step();
        Assert.True(lander.drillOn);
        Assert.Equal("Deactivate Drill", Play.get<Text>("Canvas/DrillButton/Text").text);
        Host.Step(10);
        // The pad loses 1 while the lander gains 0.5, so each unit drilled adds half a unit of
        // mass to the hold.
        Assert.Equal(quantity - 1, pad.quantity, 0.001f);
        Assert.Equal(pad.resourceType + " | " + pad.quantity, pad.GetComponentInChildren<TextMesh>().text);
        Assert.Equal(before + 0.5f, mass, 0.001f);
        Assert.Equal("0.5", Play.get<Text>($"Canvas/CargoHold/{pad.resourceType}/Quantity").text);

        // Ending only the ground contact is enough to switch the drill off, and the following step
        // shows the pad no longer draining.
        Host.EndContact(landerCollider, ground);
        Host.Step();
        Assert.False(lander.drillOn);
        Assert.Equal("Activate Drill", Play.get<Text>("Canvas/DrillButton/Text").text);
        quantity = pad.quantity;
        Host.Step();
        Assert.Equal(quantity, pad.quantity);
    }

    [Fact]
    public void theDrillNeedsAPadAndALandingAndStopsAtAFullHoldOrAnEmptyPad()
    {
        landOnPad(onPad: false);
        Play.get<UIControl>("Canvas").toggleDrill();
        Host.Step();
        Assert.False(lander.drillOn);

        Host.EndContact(landerCollider, ground);
        Host.StartContact(landerCollider, pad.GetComponent<Collider2D>());
        Host.Step();
        lander.toggleDrill();
        Assert.False(lander.drillOn);

        landOnPad();
        // A 0.03 pad empties to exactly 0 rather than below it, and mass grows by half of what was
        // left, 0.015.
        pad.quantity = 0.03f;
        float before = mass;
        lander.toggleDrill();
        Host.Step(3);
        Assert.Equal(0, pad.quantity);
        Assert.Equal(before + 0.015f, mass, 0.0001f);

        pad.quantity = 100000;
        Assert.True(lander.drillOn);
        // The cap on the loop keeps a drill that never stops from hanging the test; the final 1700
        // matches the full-hold mass the max-mass cheat gives in HudTests.
        for (int i = 0; i < 12000 && lander.drillOn; i++) Host.Step();
        Assert.False(lander.drillOn);
        Assert.Equal(1000 + 200 + 500, mass, 0.01f);
    }
}
