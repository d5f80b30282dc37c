using UnityEngine;

public class StationControl : MonoBehaviour {

    private Rigidbody2D stationRB;

	// Use this for initialization
	void Start () {
        stationRB = GetComponent<Rigidbody2D>();
	}
	
	// FixedUpdate is called once per physics step
	void FixedUpdate () {
        if (stationRB.velocity.y != 0) {
            // Every physics step it opposes vertical velocity in proportion to mass, damping the
            // station's vertical motion.
            stationRB.AddForce(new Vector2(0, -stationRB.velocity.y)*stationRB.mass);
        }
    }

    private void Update() {

    }
}
