/*
 * Fakes orbital flight in two dimensions. Each physics step lowers the body's gravity scale in
 * proportion to its horizontal speed compared with circular orbit speed at its height, so at full
 * orbit speed gravity drops to zero. It also wraps x across ±terrainRadius. setOrbit places the
 * body at an altitude with exactly that speed, either once or every step while orbitLock is set.
 */
using UnityEngine;

public class SimpleOrbit : MonoBehaviour {

    // orbital parameters
    private Rigidbody2D thisRB;
    private TerrainGenerator terrainGenerator; // how wide orbital distance is
    private float moonG = 0.16f;

    [SerializeField]
    private float orbitVelocity;
    private float orbitVelocityPerc;

    public float orbitAltitude;

    private float changeX;

    public float curVelocity;

    public bool orbitLock;

    private bool orbitLockSet;

    private float gConst = 6.67408e-11f, mMass = 7.347673e+19f, mRadius = 17370;


    // Use this for initialization
    void Start () {
        thisRB = GetComponent<Rigidbody2D>();
        terrainGenerator = GameObject.Find ("Terrain").GetComponent<TerrainGenerator>();
        if (orbitAltitude != 0) {
            setOrbit(orbitAltitude);
        }
    }

    private void FixedUpdate() {

        curVelocity = thisRB.velocity.x;

        // sqrt(gConst * mMass / (mRadius + height)), with the height clamped to at least 1.
        orbitVelocity = getOrbitVelocity(transform.position.y);
        orbitVelocityPerc = Mathf.Abs(thisRB.velocity.x)/orbitVelocity;
        // Example: orbit speed 100 and x speed 50 give 0.5, so the scale is 0.16 - 0.08 = 0.08;
        // faster than orbit speed makes it negative.
        thisRB.gravityScale = moonG - (moonG*orbitVelocityPerc);

        // While locked, the flag is cleared every step, so setOrbit below runs every step and
        // keeps resetting height and speed.
        if (orbitLock) {
            orbitLockSet = false;
        }

        if (orbitAltitude != 0 && !orbitLockSet) {
            setOrbit(orbitAltitude);
            orbitLockSet = true;
        }

        // Example with radius 1000: x = 1002 gives diff 2 and new x -997.999. The 0.001 keeps the
        // body off the opposite edge so it does not wrap straight back.
        if (thisRB.position.x >= terrainGenerator.terrainRadius) {
            float diff = thisRB.position.x - terrainGenerator.terrainRadius;
            transform.position = new Vector3(-terrainGenerator.terrainRadius + diff + 0.001f, transform.position.y, transform.position.z);
        } else if (thisRB.position.x <= -terrainGenerator.terrainRadius) {
            float diff = thisRB.position.x + terrainGenerator.terrainRadius;
            transform.position = new Vector3(terrainGenerator.terrainRadius + diff - 0.001f, transform.position.y, transform.position.z);
        }
        
    }

    private float getOrbitVelocity(float altitude) {

        float clampedAltitude = Mathf.Clamp(altitude, 1, Mathf.Infinity);
        return Mathf.Sqrt(gConst * mMass / (mRadius + clampedAltitude));
    }

    //set object's orbit at the given altitude
    public void setOrbit(float altitude) {
        thisRB.position = new Vector3(thisRB.position.x, altitude, 0);
        // Purely horizontal motion at orbit speed; any vertical speed is dropped.
        thisRB.velocity = new Vector2(getOrbitVelocity(altitude), 0);
    }

    //manual orbital fix
    private void oscillate() {
        if (thisRB.velocity.y != 0) {
            if (thisRB.velocity.x != 0) {
                thisRB.AddForce(Vector2.right * -thisRB.velocity.y/10 * (thisRB.velocity.x/orbitVelocity));
            }
        }
    }

}
