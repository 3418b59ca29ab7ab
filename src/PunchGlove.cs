/*
 * Sends a glove out from its hand and back. Launch detaches the glove and makes it non-kinematic.
 * FixedUpdate then drives it outward until it covers maxRange or hits something, steers it back
 * toward the owner transform, and reattaches it once within 0.2 units. A non-null owner marks a
 * glove in flight, and hitting a live player pushes that player away from the owner.
 */
using UnityEngine;

public class PunchGlove : MonoBehaviour
{
    public float speed = 15f;
    public float maxRange = 3f;
    public float knockbackForce = 5f;

    private Vector3 startPos;
    private Vector3 direction;
    private bool returning;
    private Transform owner;
    private Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // Kinematic while resting at the hand, so it rides with its parent and physics does not
        // move it.
        rb.isKinematic = true;
    }

    // Call this from PlayerController
    public void Launch(Transform ownerTransform, Vector3 dir)
    {
        // Launching again mid-flight restarts the trip from the glove's current position.
        owner = ownerTransform;
        startPos = transform.position;
        direction = dir.normalized;
        returning = false;

        transform.parent = null; // unparent before moving
        rb.isKinematic = false;
        rb.linearVelocity = Vector3.zero;
    }

    void FixedUpdate()
    {
        // owner doubles as the in-flight flag, so a resting glove is left alone.
        if (owner == null) return;

        if (!returning)
        {
            // Move outward
            rb.MovePosition(transform.position + direction * speed * Time.fixedDeltaTime);

            // Check if reached max range
            if (Vector3.Distance(startPos, transform.position) >= maxRange)
            {
                // Distance is measured from the launch point; at speed 15 with a 0.02 s step, each
                // step moves 0.3 units, so range 3 is reached after about 10 steps.
                returning = true;
            }
        }
        else
        {
            // Move back toward owner
            Vector3 retDir = (owner.position - transform.position).normalized;
            // The direction is recomputed every step, so the glove homes on the hand even while
            // the player moves.
            rb.MovePosition(transform.position + retDir * speed * Time.fixedDeltaTime);

            // Reattach when close
            if (Vector3.Distance(owner.position, transform.position) < 0.2f)
            {
                ResetGlove();
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Hits while attached, or on the owner, are ignored.
        if (owner == null || collision.transform == owner) return;

        PlayerController player = collision.collider.GetComponent<PlayerController>();
        if (player != null && player.Alive)
        {
            // The push runs from the owner's hand to the target, not along the glove's travel
            // direction.
            Vector3 pushDir = (player.transform.position - owner.position).normalized;
            player.rigid.AddForce(pushDir * knockbackForce, ForceMode.Impulse);
        }

        // Any hit, whether on a player or not, starts the return.
        returning = true;
    }

    void ResetGlove()
    {
        returning = false;
        rb.isKinematic = true;
        rb.linearVelocity = Vector3.zero;
        transform.parent = owner;
        // Snaps back onto the hand, so small leftover offsets from the 0.2 threshold disappear.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        // Cleared so the glove stays at its hand until the next launch.
        owner = null;
    }
}
