using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Docking ports facilitate lander-lander docking
// Three main states: UNDOCKED, DOCKING, DOCKED
public class DockingAdapter : MonoBehaviour
{
    /// <summary>
    /// The remaining lock fields are filled in by Start and FixedUpdate at runtime.
    /// </summary>
    public AdapterType adaptorType;
    public DockLock leftLock;
    public DockLock rightLock;
    public DockLock leftLockMate;
    public DockLock rightLockMate;
    public DockingAdapter dockedAdapter;

    public Rigidbody2D attachedRB;

    private bool unlock = false;
    private float lockTime = 2f;
    private bool locking;
    private IEnumerator lockSequence;
    private FixedJoint2D dockingAdaptorLock;

    void Start()
    {
        // Requires children named exactly "LockL" and "LockR" that carry a DockLock.
        leftLock = transform.Find("LockL").GetComponent<DockLock>();
        rightLock = transform.Find("LockR").GetComponent<DockLock>();
        attachedRB = GetComponentInParent<Rigidbody2D>();
        // Both the joint and the body are looked up on parents. The joint may be absent, in which
        // case docking only sets lock state and never joins bodies.
        dockingAdaptorLock = GetComponentInParent<FixedJoint2D>();
        Debug.Log($"docking adaptor lock (fixed joint) = {dockingAdaptorLock}");
    }


    void FixedUpdate()
    {
        // Lock mates are only searched for while undocked. Once docked, the lock states are left
        // alone until unlock is set.
        if(dockedAdapter == null)
        {
            if (leftLock.inDockingRange()) leftLockMate = leftLock.getLockMate();
            else leftLockMate = null;

            if (rightLock.inDockingRange()) rightLockMate = rightLock.getLockMate();
            else rightLockMate = null;

            // Both locks must have an aligned mate at once before the countdown starts.
            if (rightLockMate != null && leftLockMate != null)
            {
                // The locking flag keeps a second coroutine from starting on every physics step
                // while the countdown runs.
                if (!locking && dockedAdapter == null)
                {
                    // The target adapter is taken as the parent of the right mate. This assumes
                    // each lock sits directly under its adapter.
                    lockSequence = startLockSequence(rightLockMate.transform.parent.GetComponent<DockingAdapter>());
                    StartCoroutine(lockSequence);
                }
            }
            else if (locking) // lock conditions no longer met
            {
                // If alignment is lost during the countdown, the coroutine is cancelled, so
                // docking never completes on a stale mate.
                StopCoroutine(lockSequence);
                locking = false;
            }
        }
        else if (unlock)
        {
            dockedAdapter = null;
            leftLock.setLocked(false);
            rightLock.setLocked(false);
            unlock = false;
        }
    }

    // Release lock on lower (LIM side), higher (LAM side), and undock repelling magnets
    public void undockMaster()
    {
        if(dockedAdapter == null) // not connected to any rigidbody
        {
            Debug.Log("Lander not docked with anything");
            return;
        }

        // Both sides' locks and joints are released before the magnets repel, so the magnets push
        // against an unlocked pair, and neither adapter still points at the other.
        DockingAdapter mate = dockedAdapter;
        undockSlave();
        mate.undockSlave();
        magnetBoost();
    }

    // Repel Magnets regardless of lock overpowered
    private void magnetBoost(float boostDuration = 1f)
    {
        // Each lock's magnet is flipped for boostDuration seconds to push the craft apart.
        leftLock.magnet.flip(boostDuration);
        rightLock.magnet.flip(boostDuration);
    }

    // Release lock and fixed joint on LIM side
    private void undockSlave()
    {
        leftLock.setLocked(false);
        rightLock.setLocked(false);

        if(dockingAdaptorLock != null)
        {
            dockingAdaptorLock.connectedBody = null;
            dockingAdaptorLock.enabled = false;
        }
        dockedAdapter = null;
    }

    // Fixed joint established, lock bolts closed
    private void lockToDock(DockingAdapter lockingAdapter)
    {
        dockedAdapter = lockingAdapter;

        if (dockingAdaptorLock != null)
        {
            // The craft is turned to face the other adapter, 180 degrees round, before the joint
            // is enabled, so the joint freezes the face-to-face pose.
            Vector3 adaptorAngle = lockingAdapter.transform.eulerAngles;
            attachedRB.transform.eulerAngles = new Vector3(adaptorAngle.x, adaptorAngle.y, adaptorAngle.z + 180f);
            dockingAdaptorLock.enabled = true;
            dockingAdaptorLock.connectedBody = lockingAdapter.attachedRB;
        }

        leftLock.setLocked(true);
        rightLock.setLocked(true);
        locking = false;
    }

    // Invoked when adaptors in range, lock aligned.
    // Provides human override time before autolock engages.
    // Upon automatic engagement, dock effects established.
    private IEnumerator startLockSequence(DockingAdapter lockingAdapter)
    {
        locking = true;
        // Real time is used here, so the countdown ignores Time.timeScale.
        yield return new WaitForSecondsRealtime(lockTime);
        lockToDock(lockingAdapter);
    }
}
