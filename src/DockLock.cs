/*
 * Each lock reads its child Magnet's closestMagnet and shows its state by light color. Red means
 * no magnet is near, yellow means one is near but not matched, green means a same-named lock's
 * parent is within lockDistance, and blue means locked. getLockMate stores the match in lockMate,
 * which setLocked then recolors, so setLocked needs a prior successful match. While locked,
 * inDockingRange reports true and getLockMate returns null.
 */
using UnityEngine;

// Lock facilitates locking and unlocking of two objects.
// Both locks must be aligned to begin an automatic lock sequence.
public class DockLock : MonoBehaviour
{
    private SpriteRenderer dockingLight;
    public Magnet magnet;

    private DockLock lockMate;

    private bool locked;
    private float lockDistance = 0.03f;

    // Start is called before the first frame update
    void Start()
    {
        dockingLight = transform.GetComponentInChildren<SpriteRenderer>();
        magnet = transform.GetComponentInChildren<Magnet>();
        dockingLight.color = Color.red;
    }

    public void setLocked(bool setting)
    {
        if (setting) // in locking state
        {
            dockingLight.color = Color.blue;
            lockMate.dockingLight.color = Color.blue;
        }
        else // in unlocking state
        {
            dockingLight.color = Color.yellow;
            lockMate.dockingLight.color = Color.yellow;
        }

        locked = setting;
    }

    public bool inDockingRange()
    {
        if (locked) return true;

        bool inDockingRange = magnet.closestMagnet != null;

        if (inDockingRange) dockingLight.color = Color.yellow;
        else dockingLight.color = Color.red;

        return inDockingRange;
    }

    public DockLock getLockMate()
    {
        if (locked) return null;

        Magnet closestMagnet = magnet.closestMagnet;
        // Pairing requires identical GameObject names, so a lock only mates with a lock of the
        // same name.
        if (closestMagnet != null &&
            transform.name == closestMagnet.transform.parent.name &&
            Vector3.Distance(transform.position, closestMagnet.transform.parent.position) < lockDistance)
        {
            lockMate = closestMagnet.transform.parent.GetComponent<DockLock>();
            dockingLight.color = Color.green;
            lockMate.dockingLight.color = Color.green;
            return lockMate;
        }
        else
        {
            dockingLight.color = Color.yellow;
            lockMate = null;
            return null;
        }
    }
}
