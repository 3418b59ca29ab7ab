/*
 * Eases an object's local rotation each frame toward a lean target built from stick input. It can
 * also turn the object to face the world origin, or set look yaw and lean together directly.
 */
using UnityEngine;

public class LeanFromInput : MonoBehaviour
{
    [Header("Lean Settings")]
    [SerializeField]
    private float maxLeanAngle = 20f;
    [SerializeField]
    private float leanSpeed = 10f;

    private Quaternion targetRotation;

    void Update()
    {
        // leanSpeed times deltaTime is the interpolation fraction, so the object closes a share of
        // the remaining gap each frame rather than turning at a fixed rate; Slerp clamps it, so a
        // fraction above 1 snaps straight to the target.
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, leanSpeed * Time.deltaTime);
    }

    void OnDisable()
    {
        targetRotation = Quaternion.identity;
    }

    public void LookAtOrigin()
    {
        Vector3 direction = Vector3.zero - transform.position;
        direction.y = 0f;

        // Skips when the object sits almost on the origin, where the flattened direction has no
        // usable heading.
        if (direction.sqrMagnitude < 0.001f)
            return;

        Quaternion look = Quaternion.LookRotation(direction, Vector3.up);
        transform.rotation = look;
    }

    public void SetLeanInput(Vector2 input)
    {
        // Clamping keeps diagonals within maxLeanAngle: input (1,1) becomes about (0.71,0.71), so
        // each axis tilts about 14 degrees at the default 20.
        input = Vector2.ClampMagnitude(input, 1f);

        float forwardTilt = input.y * maxLeanAngle;
        // The sign is flipped because a positive Z rotation tips the top toward -X, so rightward
        // input would otherwise lean left.
        float sideTilt = -input.x * maxLeanAngle;

        targetRotation = Quaternion.Euler(forwardTilt, 0f, sideTilt);
    }

    public void SetLookAndLean(Vector2 lookInput, Vector2 moveInput)
    {
        float yaw = Mathf.Atan2(lookInput.x, lookInput.y) * Mathf.Rad2Deg;

        float pitch = moveInput.y * maxLeanAngle;       // lean forward/backward
        float roll  = -moveInput.x * maxLeanAngle;      // lean left/right

        Quaternion lookRot = Quaternion.Euler(0f, yaw, 0f);
        Quaternion leanRot = Quaternion.Euler(pitch, 0f, roll);

        // Yaw is applied first and the lean in the yawed frame; this sets the world rotation
        // directly and does not change the eased lean target.
        transform.rotation = lookRot * leanRot;
    }
    
}
