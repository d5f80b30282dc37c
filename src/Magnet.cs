/*
 * Applies pole-to-pole forces between magnets whose triggers overlap. Each magnet keeps the
 * overlapping magnets in magnetList through trigger enter and exit. While they overlap, one pass
 * per physics step pushes every listed magnet's rigidbody at its N and S poles with inverse-square
 * forces and records the nearest as closestMagnet. flip turns the magnet half a turn and restores
 * its starting angle after a real-time delay. The rigidbody that takes the forces may sit on a
 * parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Magnet : MonoBehaviour {

    public Rigidbody2D attachedRB;
    public Transform N, S;
    public float magnitude = 1f;
    public List<Magnet> magnetList;
    private float zAngle;
    public Magnet closestMagnet;

    // Use this for initialization
    void Start () {
        attachedRB = getRB (transform);
        N = transform.Find ("N");
        S = transform.Find ("S");
        magnetList = new List<Magnet>();
        // Starting local angle; flip and flipEnd both work from it, so repeated flips never add up
        // past 180 degrees.
        zAngle = transform.localEulerAngles.z;
    }

    public void flip(float flipSec) {
        transform.localEulerAngles = new Vector3 (0, 0, zAngle + 180);
        StartCoroutine (flipEnd (flipSec));
    }

    private IEnumerator flipEnd(float flipSec) {
        // Real-time wait, so the flip lasts the same wall-clock time whatever the time scale is.
        yield return new WaitForSecondsRealtime(flipSec);
        transform.localEulerAngles = new Vector3 (0, 0, zAngle);
    }
    
    void OnTriggerEnter2D(Collider2D collider) {
        Magnet m = collider.GetComponent<Magnet>();
        if (m != null) {
            magnetList.Add(m);
        }
    }

    void OnTriggerStay2D(Collider2D collider) {
        // Called once per staying collider; only the first listed magnet's call runs the loop, so
        // each magnet gets its forces once per step.
        if (magnetList.Count == 0 || collider.GetComponent<Magnet>() != magnetList[0]) {
            return;
        }

        // Starts from the first listed magnet and is replaced in the loop by any nearer one.
        closestMagnet = magnetList[0];

        foreach (Magnet m in magnetList) {

            // Product of both strengths; each force divides it by a fixed constant times the
            // squared distance between the two poles, so halving that distance makes the force
            // four times as large.
            float totalMag = magnitude * m.magnitude;

            //calc repulsion force NN
            float forceNN = totalMag / (12.566371f * Mathf.Pow(Vector2.Distance(S.position, m.N.position), 2));
            // Direction from the other magnet's pole toward this magnet's pole; the sign of the
            // force decides whether that pole is pushed along it or against it.
            Vector3 dirNN = S.position - m.N.position;
            // Only the other magnet's body is pushed here, at the pole's position, so the push can
            // also turn it.
            m.attachedRB.AddForceAtPosition(forceNN * dirNN.normalized, m.N.position);

            //calc repulsion force SS
            float forceSS = totalMag / (12.566371f * Mathf.Pow(Vector2.Distance(N.position, m.S.position), 2));
            Vector3 dirSS = N.position - m.S.position;
            m.attachedRB.AddForceAtPosition(forceSS * dirSS.normalized, m.S.position);

            //calc attraction force N S
            float forceNS = totalMag / (12.566371f * Mathf.Pow(Vector2.Distance(N.position, m.N.position), 2));
            Vector3 dirNS = N.position - m.N.position;
            m.attachedRB.AddForceAtPosition(-forceNS * dirNS.normalized, m.N.position);

            //calc attraction force S N
            float forceSN = totalMag / (12.566371f * Mathf.Pow(Vector2.Distance(S.position, m.S.position), 2));
            Vector3 dirSN = S.position - m.S.position;
            m.attachedRB.AddForceAtPosition(-forceSN * dirSN.normalized, m.S.position);

            if (Vector3.Distance(m.transform.position, transform.position) < Vector3.Distance(closestMagnet.transform.position, transform.position)) {
                closestMagnet = m;
            }

        }
    }

    void OnTriggerExit2D(Collider2D collider) {
        Magnet m = collider.GetComponent<Magnet>();
        if (m != null) {
            magnetList.Remove(m);
        }
        // With no magnets left in range there is nothing to be nearest.
        if (magnetList.Count == 0) {
            closestMagnet = null;
        }
    }

    // recursively parse object to find its container rigidbody (deep)
    private Rigidbody2D getRB (Transform t) {
        // Checks this transform and then each parent in turn, returning the first Rigidbody2D
        // found.
        Rigidbody2D rb = t.GetComponent <Rigidbody2D> ();
        if (rb == null) {
            return getRB(t.parent);
        }
        return rb;
    }
}
