/*
 * Checks orbital flight and docking in the game scene. The first class drives the lander at
 * computed circular-orbit speeds to test gravity scaling and wrap-around at the map edges. It also
 * tests the station's held orbit, orbit entry, and RCS thrust along the lander's own axes. The
 * second class parks both craft with their docking adapters' magnets touching through faked host
 * contacts. It then steps frames to test the lock countdown, the lock lights, the fixed joint and
 * release.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class OrbitTests
{
    /// <summary>
    /// The square root of the product of the two constants over 17370 plus the altitude, the
    /// circular-orbit speed the tests compare velocities and gravity against.
    /// </summary>
    static float orbitalSpeed(float altitude) => Mathf.Sqrt(6.67408e-11f * 7.347673e+19f / (17370 + altitude));

    static Rigidbody2D lander => Play.get<Rigidbody2D>("Lander");
    static Rigidbody2D station => Play.get<Rigidbody2D>("Station");
    static bool shown(string path) => Play.find(path).gameObject.activeSelf;

    [Fact]
    public void gravityFadesWithOrbitalSpeedTheMapWrapsAndTheLanderReachesTheStation()
    {
        Play.startGame();
        UIControl ui = Play.get<UIControl>("Canvas");

        lander.velocity = new Vector2(orbitalSpeed(lander.position.y), 0);
        Host.Step();
        // At full orbital speed the lander's gravity scale falls to 0.
        Assert.Equal(0, lander.gravityScale, 0.001f);
        lander.velocity = new Vector2(-orbitalSpeed(lander.position.y) / 2, 0);
        Host.Step();
        // At half that speed, flying the other way, the scale is 0.08.
        Assert.Equal(0.08f, lander.gravityScale, 0.001f);

        lander.position = new Vector2(39999, 300);
        lander.velocity = new Vector2(100, 0);
        Host.Step(2);
        // From x 39999 at 100 per second, two 0.02 steps carry it 4 past 40000, and it reappears
        // at about -39997, so the map wraps at ±40000.
        Assert.InRange(lander.position.x, -40000, -39990);
        lander.position = new Vector2(-39995, 600);
        lander.velocity = new Vector2(-500, 0);
        Host.Step(12);
        // Westward, 12 steps at 500 cover 120: -39995 - 120 = -40115, which wraps to 39885.
        Assert.InRange(lander.position.x, 39800, 40000);
        // Velocity keeps its sign across the wrap, so only the position is moved.
        Assert.True(lander.velocity.x < 0);
        Host.Step(5);
        // Five more steps cover 50 more, to about 39835.
        Assert.InRange(lander.position.x, 39700, 39900);

        Assert.Equal(1500, station.position.y, 0.01f);
        Assert.Equal(orbitalSpeed(1500), station.velocity.x, 0.01f);
        station.velocity = new Vector2(station.velocity.x, 5);
        Host.Step(300);
        Assert.InRange(station.velocity.y, -0.05f, 0.05f);
        // The station starts at 1500 at orbital speed, and a vertical kick of 5 is damped to near
        // zero within 300 steps while the station stays within 10 above 1500.
        Assert.InRange(station.position.y, 1500, 1510);

        Assert.False(shown("Canvas/DeorbitButton"));
        Play.get<Button>("Canvas/OrbitButton").onClick.Invoke();
        // The orbit button places the lander 10 below the station with the orbital speed for that
        // height, so the two move together.
        Assert.Equal(station.position - new Vector2(0, 10), lander.position);
        Assert.Equal(orbitalSpeed(station.position.y - 10), lander.velocity.x, 0.01f);
        Host.Step();
        // The inOrbit flag and the orbit controls appear on the next step, not at the click.
        Assert.True(Play.get<LanderControl>("Lander").inOrbit);
        Assert.True(shown("Canvas/TranslateAnalogStickBase"));
        Assert.True(shown("Canvas/DeorbitButton"));

        ui.randomLanderOrbit();
        Assert.InRange(lander.position.y, 2000, 10000);
        // A random orbit picks a height from 2000 to 10000 and sets the orbital speed for it.
        Assert.Equal(orbitalSpeed(lander.position.y), lander.velocity.x, 0.01f);
    }

    [Fact]
    public void inOrbitRcsPushesAlongTheLandersOwnAxesAndTheMainEngineSkipsACall()
    {
        Play.startGame();
        Physics2D.gravity = Vector2.zero;
        lander.transform.up = Vector3.right;
        lander.velocity = Vector2.zero;
        Host.Step();
        Assert.False(Play.get<LanderControl>("Lander").inOrbit);
        Host.keys.UnionWith(new[] { KeyCode.S, KeyCode.Q, KeyCode.E });
        Host.Step(2);
        // With gravity off, the nose turned to +x and the lander out of orbit, the RCS keys change
        // nothing and the translate stick stays hidden.
        Assert.Equal(Vector2.zero, lander.velocity);
        Assert.False(shown("Canvas/TranslateAnalogStickBase"));

        station.bodyType = RigidbodyType2D.Static;
        // Parking the lander 20 below a static station lets the cases below get RCS pushes, which
        // the first half showed need orbit.
        lander.position = station.position - new Vector2(0, 20);
        Host.keys.Clear();
        Host.Step();
        string thrusters = "Lander/RCSThrusters/";
        (KeyCode key, Vector2 push, string sprite)[] cases = {
            (KeyCode.S, new Vector2(-1, 0), "ThrusterL/ThrustDown"),
            (KeyCode.Q, new Vector2(0, 1), "ThrusterL/ThrustOut"),
            (KeyCode.E, new Vector2(0, -1), "ThrusterR/ThrustOut") };
        // With the nose pointing to +x, S should push along -x, opposite the nose, while Q and E
        // push +y and -y across it.
        foreach (var (key, push, sprite) in cases)
        {
            lander.velocity = Vector2.zero;
            Host.keys.Add(key);
            bool lit = false;
            // The flame sprite is read inside the frame in which the key is held, before the keys
            // are cleared for the next step.
            Probe.duringFrame(() => lit = Play.find(thrusters + sprite).gameObject.activeSelf);
            Host.keys.Clear();
            Host.Step();
            Assert.True(lit);
            // One step of the 50000 RCS force changes speed by 50000 * 0.02 / mass * 0.02, the
            // same form as the main engine check in HudTests.
            Assert.Equal(50000 * 0.02f / lander.mass * 0.02f, Vector2.Distance(lander.velocity, Vector2.zero), 0.0001f);
            Assert.True(Vector2.Distance(lander.velocity.normalized, push) < 0.001f);
        }

        AnalogStick stick = Play.get<AnalogStick>("Canvas/TranslateAnalogStickBase");
        lander.velocity = Vector2.zero;
        stick.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(1600, 270) });
        Host.Step(2);
        stick.OnPointerUp(new PointerEventData(EventSystem.current));
        // A press at (1600, 270) held for two steps is expected to leave the lander moving along
        // +x.
        Assert.True(Vector2.Distance(lander.velocity.normalized, Vector2.right) < 0.001f);

        float mass = lander.mass;
        Host.keys.Add(KeyCode.S);
        Host.Step();
        Host.keys.Clear();
        Host.keys.Add(KeyCode.W);
        Host.Step();
        Assert.Equal(mass, lander.mass);
        Host.Step();
        // After an S step, the first W step burns no fuel and only the second takes the usual
        // 0.06, so the main engine misses one call here.
        Assert.Equal(mass - 0.06f, lander.mass, 0.001f);
    }
}

public class DockingTests
{
    /// <summary>
    /// Each adapter has a left and a right lock, and each lock holds a magnet trigger.
    /// </summary>
    static string[] locks = { "LockL", "LockR" };
    static Transform lockOf(string craft, string name) => Play.find(craft + "/DockingAdapter/" + name);
    static Collider2D magnetOf(string craft, string name) => lockOf(craft, name).Find("Magnet").GetComponent<Collider2D>();
    static Color light(string craft, string name) => lockOf(craft, name).GetComponent<SpriteRenderer>().color;
    static DockingAdapter adapter(string craft) => Play.get<DockingAdapter>(craft + "/DockingAdapter");

    // Brings the lander's adapter onto the station's, both craft held still, the magnets touching.
    static void meet()
    {
        // Static bodies don't move under the magnets' pull, so both craft stay exactly aligned
        // while the contacts are held.
        Physics2D.gravity = Vector2.zero;
        foreach (string craft in new[] { "Station", "Lander" })
        {
            Play.get<Rigidbody2D>(craft).velocity = Vector2.zero;
            Play.get<Rigidbody2D>(craft).bodyType = RigidbodyType2D.Static;
        }
        // Placing the lander 4 below the station brings the lander's adapter onto the station's.
        Play.find("Lander").position = Play.find("Station").position - new Vector3(0, 4, 0);
        foreach (string name in locks) Host.StartContact(magnetOf("Lander", name), magnetOf("Station", name));
    }

    [Fact]
    public void alignedAdaptersLockAfterTwoSecondsAndFReleasesBothSides()
    {
        Play.startGame();
        meet();
        Host.Step(2);
        // The locks turn green within two steps of the magnets meeting.
        Assert.Equal(Color.green, light("Lander", "LockL"));
        Assert.Equal(Color.green, light("Station", "LockR"));
        Host.Step(90);
        Assert.Null(adapter("Lander").dockedAdapter);
        Host.Step(10);
        // Docking happens between step 92 and step 102, which is after about 100 steps of 0.02, or
        // two seconds; each adapter then points at the other.
        Assert.Same(adapter("Station"), adapter("Lander").dockedAdapter);
        Assert.Same(adapter("Lander"), adapter("Station").dockedAdapter);
        Assert.All(locks, name => Assert.Equal(Color.blue, light("Lander", name)));
        // Docking enables a FixedJoint2D on the lander that is tied to the station's body.
        FixedJoint2D joint = Play.get<FixedJoint2D>("Lander");
        Assert.True(joint.enabled);
        Assert.Same(Play.get<Rigidbody2D>("Station"), joint.connectedBody);
        Host.Step();
        Assert.True(Play.find("Canvas/UndockButton").gameObject.activeSelf);
        Assert.False(Play.find("Canvas/DeorbitButton").gameObject.activeSelf);

        Rigidbody2D station = Play.get<Rigidbody2D>("Station"), lander = Play.get<Rigidbody2D>("Lander");
        // Both bodies are made dynamic again so the release push can move them apart.
        station.bodyType = lander.bodyType = RigidbodyType2D.Dynamic;
        Host.keys.Add(KeyCode.F);
        Host.Step();
        Host.keys.Clear();
        Assert.Null(adapter("Lander").dockedAdapter);
        Assert.Null(adapter("Station").dockedAdapter);
        Assert.False(joint.enabled);
        // F clears both sides and disables the joint in a single step, and turns the station's
        // lock yellow.
        Assert.Equal(Color.yellow, light("Station", "LockL"));
        Transform magnet = lockOf("Lander", "LockL").Find("Magnet");
        Assert.Equal(180, magnet.localEulerAngles.z, 0.01f);
        Host.Step(50);
        // The lander's magnet is flipped to 180 on release and turned back to 0 within 50 steps,
        // by which time the craft are more than 5 apart.
        Assert.Equal(0, magnet.localEulerAngles.z, 0.01f);
        Assert.True(station.position.y - lander.position.y > 5, "the flipped magnets push the craft apart");
    }

    [Fact]
    public void undockingAlsoReleasesTheOtherCraftsJoint()
    {
        Play.load("GameScene");
        // An extra disabled joint on the station lets the test see that undock also releases the
        // other craft's joint.
        FixedJoint2D stationJoint = Play.find("Station").gameObject.AddComponent<FixedJoint2D>();
        stationJoint.enabled = false;
        Host.Step(2);
        meet();
        // 102 steps take the lock past its two-second countdown.
        Host.Step(102);
        Assert.True(stationJoint.enabled);
        Play.get<LanderControl>("Lander").undock();
        Assert.False(stationJoint.enabled);
        Assert.Null(stationJoint.connectedBody);
    }

    [Fact]
    public void aMagnetPullsEachMagnetInItsTriggerOncePerStep()
    {
        Play.startGame();
        meet();
        // The contacts from meet are cleared so that pull alone decides which lander magnets are
        // in the station's LockL trigger.
        foreach (string name in locks) Host.EndContact(magnetOf("Lander", name), magnetOf("Station", name));
        Rigidbody2D lander = Play.get<Rigidbody2D>("Lander");
        lander.bodyType = RigidbodyType2D.Dynamic;
        // The lander's velocity from one step of the station's LockL magnet holding these magnets.
        Vector2 pull(params string[] landerLocks)
        {
            foreach (string name in landerLocks) Host.StartContact(magnetOf("Station", "LockL"), magnetOf("Lander", name));
            Host.Step();
            foreach (string name in landerLocks) Host.EndContact(magnetOf("Station", "LockL"), magnetOf("Lander", name));
            lander.velocity = Vector2.zero;
            Host.Step();
            return lander.velocity;
        }
        Vector2 both = pull("LockL", "LockR");
        // Two magnets in the trigger give the sum of each one alone, within 0.1% of the total, so
        // each magnet is pulled once per step and none twice.
        Assert.True(Vector2.Distance(pull("LockL") + pull("LockR"), both) < 0.001f * both.magnitude);
    }

    [Fact]
    public void losingTheContactDuringTheCountdownCancelsIt()
    {
        Play.startGame();
        meet();
        Host.Step(50);
        Host.EndContact(magnetOf("Lander", "LockR"), magnetOf("Station", "LockR"));
        Host.Step(100);
        Assert.Null(adapter("Lander").dockedAdapter);
        // Losing one magnet contact 50 steps into the countdown stops the docking for the next 100
        // steps and turns that lock red.
        Assert.Equal(Color.red, light("Lander", "LockR"));
    }
}
