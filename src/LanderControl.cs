using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives the lander each frame: thrust, RCS, roll, fuel and cargo mass, drilling, landing checks
/// and velocity arrows.
/// </summary>
public class LanderControl : MonoBehaviour {

    private Rigidbody2D landerRB;
    private ThrustDisplayControl thrustDisplay;
    private PolygonCollider2D landerCollider;
    private SimpleOrbit orbit;
    private VelocityVectors vVectors;
    private float upOffset, downOffset, leftOffset, rightOffset;

    // thrust magnitude (lander)
    [SerializeField]
    private float landerMaxThrust = 300000.0f;

    // thrust magnitude (rcs)
    [SerializeField]
    private float rCSMaxThrust = 50000.0f;

    //roll torque magnitude
    [SerializeField]
    private float rollTorque = 100000.0f;

    //lander dry mass (mass - fuel)
    [SerializeField]
    private float dryMass = 1000.0f; 

    //max fuel
    [SerializeField]
    private float maxFuel = 200.0f; 

    //orbital fuel level (when deorbiting, cannot use more fuel)
    [SerializeField]
    private float oFuelLevel = 100.0f;  

    //fuel efficiency
    [SerializeField]
    private float fuelEfficiency = 0.5f; 

    //minimum scale fuel use per second (scales based on fuelEfficiency)
    [SerializeField]
    private float minimumFuelUse = 0.0000001f;

    // Fuel mass (kilogram) per unit fuel
    [SerializeField]
    private float fuelUnitMass = 1.0f;

    // Space for one of each resource
    [SerializeField]
    private float[] resourceTank = new float[System.Enum.GetValues(typeof(ResourceType)).Length];

    // Max resource mass capacity
    [SerializeField]
    private float maxResource = 500.0f;

    // Resource mass gathered per drill (per fixed frame)
    [SerializeField]
    private float drillUnits = 0.1f;

    // Multiple drilled resources gathered based on drillEfficiency
    [SerializeField]
    private float drillEfficiency = 0.5f;

    private float fuel;
    private float mass;

    private TerrainGenerator terrainGenerator;

    // True if lander is orbiting
    public bool inOrbit = false;

    // Altitude the lander spawns
    private float defaultHeight = 50;

    // Altitude the lander is randomly teleported to chunks
    private float deorbitHeight = 500;

    // Station
    private StationControl station;

    //Docking Object
    private DockingAdapter dockingAdapter;

    // Debug controls
    public bool infFuel, maxMass, orbitFuelReserve;

    private float curRollLerp, setRollLerp = 0.3f;

    private bool slowRollLerp = false;

    // number of contact points on lander
    public int collisions;

    private SpriteRenderer thrustSprite;

    private UIControl uIControl;

    // drilling
    public bool drillOn = false;
    [SerializeField]
    private LandingZone curLandingZone;

    // positions recorded
    private List<Vector2> recentPositions;

    // positions that are recorded
    private int numPositions = 7;

    //moving average for AGL height
    public float landerAGLMovingAvg, terrainHeightMovingAvg;

    // manual control
    public float rollControl;

    private bool isTranslating = false;

    // On start
    void Start () {
        
        landerRB = GetComponent<Rigidbody2D> ();
        thrustDisplay = transform.Find("RCSThrusters").GetComponent<ThrustDisplayControl>();
        landerCollider = transform.GetComponentInChildren<PolygonCollider2D> ();
        orbit = GetComponent<SimpleOrbit> ();
        station = GameObject.Find ("Station").GetComponent<StationControl> ();
        dockingAdapter = GetComponentInChildren<DockingAdapter> ();

        uIControl = GameObject.Find ("Canvas").GetComponent<UIControl> ();
        uIControl.Start ();

        vVectors = GameObject.Find ("VelocityVectors").GetComponent<VelocityVectors> ();

        thrustSprite = transform.Find ("ThrustSprite").Find ("Sprite").GetComponent<SpriteRenderer> ();
        fuel = maxFuel;
        terrainGenerator = GameObject.Find ("Terrain").GetComponent<TerrainGenerator> ();
        updateMass();

        collisions = 0;

        curRollLerp = setRollLerp;

        recentPositions = new List<Vector2>();

        // Base offsets of the velocity arrows, so Update can shift each arrow by half its length
        // and keep one end fixed.
        upOffset = vVectors.up.transform.localPosition.y;
        downOffset = vVectors.down.transform.localPosition.y;
        leftOffset = vVectors.left.transform.localPosition.x;
        rightOffset = vVectors.right.transform.localPosition.x;
    }

    // On update
    void Update () {

        uIControl.debugText("Vx", landerRB.velocity.x.ToString("F1"));
        uIControl.debugText("Vy", landerRB.velocity.y.ToString("F1"));


        isLanded ();

        vVectors.transform.position = landerCollider.transform.position;

        Vector3 upPos = vVectors.up.transform.localPosition;
        Vector3 downPos = vVectors.down.transform.localPosition;
        Vector3 leftPos = vVectors.left.transform.localPosition;
        Vector3 rightPos = vVectors.right.transform.localPosition;

        // Arrow length is the square root of speed, so 100 units/s draws as 10 and fast flight
        // still fits on screen.
        vVectors.up.size = new Vector2 (getVectorLength(landerRB.velocity.y, true), vVectors.up.size.y);
        vVectors.up.transform.localPosition = new Vector3(upPos.x, upOffset + getVectorLength(landerRB.velocity.y, true)/2, 0);

        vVectors.down.size = new Vector2 (getVectorLength(landerRB.velocity.y, false), vVectors.down.size.y);
        vVectors.down.transform.localPosition = new Vector3(downPos.x, downOffset - getVectorLength(landerRB.velocity.y, false)/2, 0);

        vVectors.left.size = new Vector2 (getVectorLength(landerRB.velocity.x, false), vVectors.left.size.y);
        vVectors.left.transform.localPosition = new Vector3(leftOffset - getVectorLength(landerRB.velocity.x, false)/2, leftPos.y, 0);

        vVectors.right.size = new Vector2 (getVectorLength(landerRB.velocity.x, true), vVectors.right.size.y);
        vVectors.right.transform.localPosition = new Vector3(rightOffset + getVectorLength(landerRB.velocity.x, true)/2, rightPos.y, 0);

        if (slowRollLerp) {
            // Steps back up by 1/50 of setRollLerp each frame; the exact equality stop only holds
            // if the sum lands right on setRollLerp.
            curRollLerp += setRollLerp/50;
            if (curRollLerp == setRollLerp) {
                slowRollLerp = false;
            }
        }

    }

    void FixedUpdate() {

        if (rollControl != 0) {
            roll (rollControl);
        }

        /* record positions */

        // add
        recentPositions.Add(landerRB.transform.position);

        // destroy until the length of queue is within the max positions to be recorded
        while (recentPositions.Count > numPositions) {
            recentPositions.RemoveAt(0);
        }

        // calculate moving avg
        landerAGLMovingAvg = 0;
        terrainHeightMovingAvg = 0;

        foreach (Vector2 position in recentPositions) {
            float terrainHeight = terrainGenerator.getHeight(position.x);
            float positionHeight = position.y;
            landerAGLMovingAvg += positionHeight - terrainHeight;
            terrainHeightMovingAvg += terrainHeight;
        }

        // Count is at least 1 here because a position was just added.
        landerAGLMovingAvg = landerAGLMovingAvg / recentPositions.Count;
        terrainHeightMovingAvg = terrainHeightMovingAvg / recentPositions.Count;

        // drill
        if (drillOn) {
            // is landed, drill resource
            if (isLanded() && curLandingZone != null) {
                drillResource();
            } else { // sanity check: if drill is on, but no landing zone is available, or not landed, stop drilling
                // Drilling goes off as soon as the lander is not landed or has no pad; toggleDrill
                // flips drillOn, which is true here.
                toggleDrill();
            }
        }

        // Determine if in orbit
        if (Vector3.Distance(landerRB.transform.position, station.transform.position) < 250) {
            inOrbit = true;
        } else {
            inOrbit = false;
        }

    }

    // returns altitude above terrain (AGL)
    public float getAGL() {
        return transform.position.y - terrainGenerator.getHeight(transform.position.x);
    }


    // check to see if lander is docked
    public bool isDocked() {
        if (dockingAdapter.dockedAdapter != null) {
            return true;
        }
        return false;
    } 

    // random teleport lander (chunks)
    public void randomTeleportChunk (int min, int max) {
        // lander docked? stop.
        if (isDocked()) {
            return;
        }

        // Chunk indices become world x; min may be above max for west sections, and Random.Range
        // takes either order.
        float newx = Random.Range (min * terrainGenerator.chunkWidth, max * terrainGenerator.chunkWidth);
        float newy = terrainGenerator.getHeight(newx) + deorbitHeight;

        landerRB.velocity = new Vector3 (10, -30, 0);
        // Points the lander's up opposite its velocity, so the main engine faces the direction of
        // travel.
        Quaternion newRot = Quaternion.LookRotation (Vector3.forward, -landerRB.velocity);
        landerRB.transform.SetPositionAndRotation(new Vector2(newx, newy), newRot);
        landerRB.angularVelocity = 0;
        uIControl.closeWindows ();
    }

    // undock from station
    public void undock() {
        dockingAdapter.undockMaster();
    }

    // set orbiting state of lander
    public void setLanderOrbit(float altitude) {
        orbit.setOrbit(altitude);
    }

    // get velocity component vector length
    float getVectorLength (float vComponent, bool positive) {
        if (positive) {
            // Returns 0 unless the sign matches, so only one arrow of each pair shows.
            return (vComponent > 0) ? Mathf.Sqrt(Mathf.Abs(vComponent)) : 0;
        } else {
            return (vComponent < 0) ? Mathf.Sqrt(Mathf.Abs(vComponent)) : 0;
        }
    }

    // terrain generated, place lander above terrain
    public void terrainGenerated() {
        transform.position = new Vector3 (transform.position.x, terrainGenerator.getHeight(transform.position.x)+defaultHeight, transform.position.z);
    }

    //normal force control
    void OnCollisionEnter2D(Collision2D collision) {
        // Set on both enter and exit, so this is the contact count of the last event, not a total
        // across colliders.
        collisions = collision.contacts.Length;
    }
    //normal force control
    void OnCollisionExit2D(Collision2D collision) {
        collisions = collision.contacts.Length;
    }

    public float getFuelUse() {
        // Fuel per unit of thrust; e.g. 1e-7 / 0.5 = 2e-7, so full thrust 300000 burns 0.06 per
        // call.
        return minimumFuelUse/fuelEfficiency;
    }

    // called by control script every physics frame
    public void thrust(float throttle) {

        // An RCS call since the last main thrust call skips this one main-engine call and clears
        // the flag.
        if (isTranslating) {
            isTranslating = false;
            return;
        }

        // no fuel, don't thrust
        if (fuel == 0) {
            return;
        }

        // calculate thrust given throttle
        float thrust = landerMaxThrust * throttle;

        // calculate fuel use given throughput
        float fuelUse = thrust * getFuelUse();

        // if fuel will go negative, thrust will be less
        if (fuel - fuelUse < 0) {
            // Thrust is cut to what the remaining fuel can pay for at the current rate.
            thrust = fuel/getFuelUse();
            fuel = 0;
        } else {
            // With infFuel the fuel level stays the same, but thrust still applies.
            fuel -= fuelUse * ((infFuel) ? 0 : 1);
        }

        // fuel fell below reserve - orbit is safe (end deorbit with fuel cut-off)
        if (fuel < oFuelLevel) {
            // Once set, this stays true until fullFuel; getFuelPercent then reads against
            // oFuelLevel.
            orbitFuelReserve = true;
        }

        // calculate Force less than thrust if there is no fuel
        Vector3 appliedForce = transform.up * thrust;

        // apply force to velocity
        landerRB.AddForce (appliedForce * uIControl.debugThrust * Time.deltaTime);

        // update mass
        updateMass();

        if (throttle > 0) {
            // Flame shows for one frame only; thrust must be called every frame to keep it
            // visible.
            StartCoroutine (displayThrust(throttle));
        }

    }

    //rcs
    public void RCSThrust(Vector2 thrust) {
        float xThrust = rCSMaxThrust * thrust.x; //left/right translation
        float yThrust = rCSMaxThrust * thrust.y; //up/down movement

        landerRB.AddForce(transform.right * xThrust * Time.deltaTime);
        landerRB.AddForce(transform.up * yThrust * Time.deltaTime);


        thrustDisplay.thrustDisplayControl(thrust);

        // Makes the next thrust() call return without firing the main engine.
        isTranslating = true;

    }

    IEnumerator displayThrust (float throttle) {

        // visual scale
        float flameScale = throttle * 12;
        float width = 1.5f;
        thrustSprite.enabled = true;

        thrustSprite.transform.localScale = new Vector2(width, flameScale);
        // Moves the flame down by a third of its length so it grows away from the nozzle.
        thrustSprite.transform.localPosition = new Vector2(0, -thrustSprite.transform.localScale.y * 0.33f);
        yield return new WaitForEndOfFrame();
        thrustSprite.enabled = false;
    }

    // called by control script every physics frame
    public void roll(float change) {
        landerRB.AddTorque(change * rollTorque * Time.deltaTime);
        thrustDisplay.thrustDisplayControl(change);
    }

    public void setRollControl(float rollVal) {
        rollControl = rollVal;
        thrustDisplay.thrustDisplayControl(rollVal);
    }

    //called by control script every physics frame (smoothly changes roll towards target direction)
    public void setRoll(Vector3 dir) {
        // collisions not 0, do nothing (for landing sequence)
        if (collisions != 0) {
            return;
        }

        landerRB.transform.up = Vector3.Lerp(landerRB.transform.up, dir, curRollLerp);
        // Pushes the lerped rotation into the body so physics takes it as a kinematic rotation.
        landerRB.MoveRotation(landerRB.transform.eulerAngles.z);
    }

    // returns updated lander mass, and sets updated mass
    public float updateMass() {
        // Mass is dry mass plus fuel mass plus cargo; e.g. 1000 + 1*200 + 0 = 1200 at start.
        landerRB.mass = dryMass + (fuelUnitMass*fuel) + getResourceMass();
        return landerRB.mass;
    }

    //returns resourceTanks mass (1 unit of anything holds is the same mass as 1 unit fuel for now)
    private float getResourceMass() {
        float total = 0;

        for (int i = 0; i < resourceTank.Length; i++) {
            total += resourceTank[i];
        }

        // Every mass query also refreshes the cargo UI.
        uIControl.updateCargoUI(resourceTank);

        // The maxMass debug flag reports a full hold whatever the tanks hold.
        if (maxMass) {
            return maxResource;
        }

        return total;
    }

    //checks if lander is landed
    public bool isLanded() {
        // Landed means near-still, touching something, and upright within 0.01 of world up.
        bool vel = (landerRB.velocity.magnitude <= 0.01f);
        bool coll = (collisions != 0);
        bool rot = (Vector3.Distance(landerRB.transform.up, Vector3.up) < 0.01f);
        bool landed = vel && coll && rot;

        // landing buttons show before landing;
        if (!uIControl.windowOpen()) {
            uIControl.displayLandButtons(landed);
        }

        return landed;
    }

    //update landing zone (and resource, quantity based on held resource and gather rate)
    public void setLandingZone(LandingZone landingZone) {
        curLandingZone = landingZone;
    }

    // check if landed, then drill section to retrieve
    public void toggleDrill() {
        drillOn = !drillOn;

        // Even when switched on, the drill stays off unless landed and the hold is not overfull.
        if (!isLanded() || getResourceMass() > maxResource) {
            drillOn = false;
        }

        uIControl.updateDrillButton(drillOn);
    }

    private void drillResource() {
        if (curLandingZone != null) {

            // only drill 1 unit (so it can overdrill)
            float nextUnit = drillUnits;

            // if already have units, and current mass + next drill will go over max capacity, saturate the next drill to not overdrill
            if (getResourceMass()+drillUnits >= maxResource) {
                // Trims the last drill step so the request does not go past capacity.
                nextUnit = maxResource - getResourceMass();
            }

            //extract
            float resourceGathered = curLandingZone.gather(nextUnit) * drillEfficiency;

            //add to tank, for correct type
            resourceTank[(int)curLandingZone.resourceType] += resourceGathered;

            // reached max load capacity, stop drill, saturate tank in correct type
            if (getResourceMass() >= maxResource) {
                // Takes the excess off the current type's tank so the total ends exactly at
                // maxResource.
                resourceTank[(int)curLandingZone.resourceType] -= getResourceMass() - maxResource;
                drillOn = false;
            }

            // update mass
            updateMass ();

        }
    }

    public void stop() {
        landerRB.velocity = Vector2.zero;
    }

    public void randTrajectory() {
        landerRB.velocity = new Vector2(Random.Range(-75f, 75f), Random.Range(-50f, 10f));
        // Start height grows with speed (10 units per unit of speed) so a fast fall has room
        // before the ground.
        float newy = terrainGenerator.getHeight(landerRB.transform.position.x) + Mathf.Abs(landerRB.velocity.magnitude * 10);
        Quaternion newRot = Quaternion.LookRotation (Vector3.forward, -landerRB.velocity);
        landerRB.transform.SetPositionAndRotation(new Vector2(landerRB.transform.position.x, newy), newRot);
        landerRB.angularVelocity = 0;
    }

    public Vector2 getVelocity() {
        return landerRB.velocity;
    }

    public void fullFuel() {
        fuel = maxFuel;
        orbitFuelReserve = false;
    }

    public float getFuelPercent() {

        if (!orbitFuelReserve) {
            // Before the reserve flag, the gauge covers only the fuel above oFuelLevel: 150 of 200
            // with reserve 100 reads 0.5.
            return (fuel - oFuelLevel)/(maxFuel - oFuelLevel);
        } else {
            return fuel/oFuelLevel;
        }

    }
}
