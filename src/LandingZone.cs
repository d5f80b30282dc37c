/*
 * Sizes a pad's sprite and trigger collider to its width, shows its resource type and remaining
 * quantity as text, and reports to the lander when a collider on the "Lander" layer enters or
 * leaves it. The lander then draws resource out through gather, which lowers the quantity and
 * refreshes the label.
 */
using UnityEngine;

public class LandingZone : MonoBehaviour {
    public int width;
    public ResourceType resourceType;
    public float quantity;
    private SpriteRenderer sprite;
    private BoxCollider2D boxCollider;
    private LanderControl lander;
    private TextMesh textMesh;

    void Start () {
        sprite = GetComponentInChildren<SpriteRenderer>();
        boxCollider = GetComponent<BoxCollider2D>();
        sprite.size = new Vector2(width, sprite.size.y);
        boxCollider.size = new Vector2(width, boxCollider.size.y);
        lander = GameObject.Find("Lander").GetComponent<LanderControl>();
        textMesh = GetComponentInChildren<TextMesh>();
        textMesh.text = resourceType.ToString() + " | " + quantity;
        updateTextMesh();
    }

    void updateTextMesh() {
        textMesh.text = resourceType.ToString() + " | " + quantity;
    }

    void OnTriggerEnter2D(Collider2D collider) {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Lander")) {
            lander.setLandingZone(this);
        }
    }

    void OnTriggerExit2D(Collider2D collider) {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Lander")) {
            // Leaving clears the lander's zone to null, whichever zone it held.
            lander.setLandingZone(null);
        }
    }

    /// <summary>
    /// Takes the request from the quantity; if that overdraws, only what remained is returned.
    /// Example: quantity 0.05, request 0.1 gives -0.05, so the return is -0.05 + 0.1 = 0.05 and the
    /// quantity becomes 0.
    /// </summary>
    public float gather(float gatherQty) {
        quantity = quantity - gatherQty;
        if (quantity < 0) {
            gatherQty = quantity + gatherQty;
            quantity = 0;
        }

        updateTextMesh();
        return gatherQty;
    }

}
