/*
 * Drives one player joined through PlayerInput. Input callbacks store the move and look vectors or
 * trigger jumping, punching and pausing. Update refreshes grounding and facing, and FixedUpdate
 * turns the stored move input into force. Each instance stays in a static list from Awake until
 * OnDestroy. A round needs ResetToStartPosition, which parks the player at its start point with
 * gravity off, followed by OnGameStart, which turns gravity back on. Player-to-player contacts
 * push both players apart with force scaled by debuffs, and OnPlayerDeath reports a death once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(PlayerInput))]
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Registry of controllers, filled in Awake and emptied in OnDestroy.
    /// </summary>
    public static List<PlayerController> PlayerControllers = new();

    [SerializeField]
    private PlayerColors _playerColors;

    public MeshRendererSet MeshRendererSet;

    [SerializeField]
    private Transform lookTransform;

    [SerializeField]
    public Transform hardFollower;

    [SerializeField]
    private GameObject debuffIndicator;

    public Rigidbody rigid;
    public float moveScale;
    public float moveScaleAir;

    /// <summary>
    /// Set from the PlayerInput index in Start; it picks the name, the material set and the score
    /// slot.
    /// </summary>
    public int Index;

    public string Name;

    public int Score;

    public LeanFromInput leanFromInput;

    [SerializeField] private Transform rayCastOrigin;
    [SerializeField] private LayerMask groundMask;

    [SerializeField] private float groundCheckRadius = 0.2f;
    [SerializeField] private float groundCheckDistance = 0.1f;
    /// <summary>
    /// Seconds after the last ground hit during which IsGrounded stays true.
    /// </summary>
    [SerializeField] private float groundedGraceTime = 0.1f;

    [SerializeField]
    private GameObject hitVFXPrefab;

    [SerializeField]
    private float baseKnockbackForce = 5f;
    [SerializeField]
    private float vsDebuffedMultiplier = 2;
    [SerializeField]
    private float vsBuffedMultiplier = .5f;

    [SerializeField] private PunchGlove leftFist;
    [SerializeField] private PunchGlove rightFist;

    public void PunchLeft()
    {
        leftFist.Launch(leftFist.transform.parent, leftFist.transform.forward);
    }

    public void PunchRight()
    {
        rightFist.Launch(rightFist.transform.parent, rightFist.transform.forward);
    }

    [SerializeField]
    private float jumpForce = 5f;

    private Debuff debuff;

    private Gamepad gamepad;

    private float lastGroundedTime;

    public Vector2 MoveInput { get; private set; }
    public Vector2 LookInput { get; private set; }
    public bool IsGrounded { get; private set; }
    public bool Alive = true;

    private PlayerInput playerInput;

    void Awake()
    {
        PlayerControllers.Add(this);

        playerInput = GetComponent<PlayerInput>();

        Debug.Log($"Player {playerInput.playerIndex} using scheme {playerInput.currentControlScheme}");

        // Only the first paired device is checked; if it is not a gamepad, gamepad stays null and
        // Rumble does nothing.
        if (playerInput.devices.Count > 0)
        {
            gamepad = playerInput.devices[0] as Gamepad;
        }

        // Keyboard players are destroyed as soon as they join unless the KeyboardJoiner toggle
        // allows them.
        if (playerInput.currentControlScheme == "Keyboard&Mouse")
        {
            Debug.Log("Keyboard & Mouse joined");
            if (!GameManager.Instance.AllowKeyBoardPlayers)
            {
                Destroy(gameObject);
                Debug.Log("Keyboard & Mouse Destroyed");
            }
        }
    }

    public void Start()
    {
        // Index must be set before ResetToStartPosition, which uses it to pick materials.
        Index = playerInput.playerIndex;

        Name = _playerColors.Names[Index];
        ResetToStartPosition();

        Debug.Log($"Player {playerInput.playerIndex} using scheme {playerInput.currentControlScheme}");
        UIManager.Instance.EnablePlayerScore(Index);
    }

    void Update()
    {
        UpdateGrounded();
        UpdateLook();
    }

    /// <summary>
    /// Force is applied on the physics step, using the last move input the callbacks stored.
    /// </summary>
    public void FixedUpdate()
    {
        Move(MoveInput);
    }

    void OnEnable()
    {
        // playerInput is assigned in Awake, which runs before OnEnable; while the player is
        // disabled, the handlers are detached and input is ignored.
        playerInput.onActionTriggered += OnActionTriggered;
        playerInput.onDeviceLost += OnDeviceLost;
        playerInput.onDeviceRegained += OnDeviceRegained;
    }

    void OnDisable()
    {
        playerInput.onActionTriggered -= OnActionTriggered;
        playerInput.onDeviceLost -= OnDeviceLost;
        playerInput.onDeviceRegained -= OnDeviceRegained;
    }

    public void OnDestroy()
    {
        PlayerControllers.Remove(this);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the first contact point is used, for both the sound check and the hit effect.
        ContactPoint contactPoint = collision.contacts[0];

        PlayerController otherPlayer = collision.collider.GetComponent<PlayerController>();

        if (otherPlayer == null)
        {
            // For a non-player hit, the larger horizontal offset from centre to contact, divided
            // by the radius, shows how side-on the contact is. With radius 0.5 and an offset of
            // 0.48 the ratio is 0.96, above 0.9, so the level sound plays; a contact straight
            // below gives nearly 0 and stays silent.
            SphereCollider sphereCollider = GetComponent<SphereCollider>();
            Vector3 centerOfMarble = gameObject.transform.position;
            if((Mathf.Max(Mathf.Abs(centerOfMarble.x - contactPoint.point.x),Mathf.Abs(centerOfMarble.z - contactPoint.point.z))/sphereCollider.radius) >0.9f)  SoundManager.Instance.PlaySound(SoundManager.Instance.soundDefinitions.playerContactLevel);
            return;
        }

        if (!otherPlayer.Alive || !Alive) return;

        // Only one of the two colliding players handles the hit
        if(this.GetInstanceID() > otherPlayer.GetInstanceID())
        return;

        if (hitVFXPrefab != null)
        {
            Instantiate(hitVFXPrefab, contactPoint.point, Quaternion.identity);
        }

        // Points from this player to the other; this player is pushed along its negative and the
        // other along it.
        Vector3 hitDirection = (otherPlayer.transform.position - transform.position).normalized;

        float force, forceOther;
        // With no debuffs on either player, both get the base force.
        if(this.debuff == null && otherPlayer.debuff == null){
            force = baseKnockbackForce;
            forceOther = baseKnockbackForce;
        }
        else {
            // Otherwise each player's force depends only on its own debuff. With defaults of 5,
            // 0.5 and 2, a debuffed player takes 2.5 and a player without one takes 10. If both
            // are debuffed, both take 2.5.
            force = this.debuff != null ? baseKnockbackForce * vsBuffedMultiplier : baseKnockbackForce * vsDebuffedMultiplier;
            forceOther = otherPlayer.debuff != null ? baseKnockbackForce * vsBuffedMultiplier : baseKnockbackForce * vsDebuffedMultiplier; 
        }

        // Impulse mode applies the whole knockback in this one step.
        rigid.AddForce(-hitDirection * force, ForceMode.Impulse);
        otherPlayer.rigid.AddForce(hitDirection * forceOther, ForceMode.Impulse);

        SoundManager.Instance.PlaySound(SoundManager.Instance.soundDefinitions.playerContactPlayer);
    }

    public void ResetToStartPosition()
    {
        Alive = true;
        // Clearing the debuff also hides the indicator and plays the mask sound on every reset.
        SetDebuff(null);

        // Start points are picked by join index, so at least playerIndex+1 of them must be
        // enabled; their order follows any shuffle done by PlayerDefinition.
        PlayerDefinition pos = PlayerDefinition.StartPositions[playerInput.playerIndex];

        // Move player
        transform.SetPositionAndRotation(pos.transform.position, pos.transform.rotation);

        // Renderer i gets material i of this player's set, so each set needs at least as many
        // materials as there are renderers.
        for (int i = 0; i < MeshRendererSet.meshRenders.Length; i++)
        {
            MeshRendererSet.meshRenders[i].material = _playerColors.MaterialSets[Index].Materials[i];
        }

        rigid.linearVelocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;

        // With velocity zeroed and gravity off, the player stays at its start point until
        // OnGameStart.
        rigid.useGravity = false;
    }

    public void OnGameStart()
    {
        rigid.useGravity = true;
        // Clears any leftover lean target and turns the player to face the arena origin as play
        // begins.
        leanFromInput.SetLeanInput(Vector2.zero);
        leanFromInput.LookAtOrigin();
    }

    public void ResetScore()
    {
        Score = 0;
        UIManager.Instance.UpdatePlayerScore(Index, Score);
    }

    public void OnPlayerWin(){
        Score++;
        UIManager.Instance.UpdatePlayerScore(Index, Score);
    }

    /// <summary>
    /// Actions are routed by name, so these strings must match the action map. Move and Look are
    /// stored on every phase, including cancel, which reads zero and stops movement.
    /// </summary>
    private void OnActionTriggered(InputAction.CallbackContext context)
    {
        string actionName = context.action.name;

        if (actionName == "Move")
        {
            MoveInput = context.ReadValue<Vector2>();
        }
        else if (actionName == "Look")
        {
            LookInput = context.ReadValue<Vector2>();
        }
        else if (actionName == "Jump")
        {
            if (context.performed)
            {
                HandleJump();
                Debug.Log($"Player {playerInput.playerIndex} Jump");
            }
        }
        else if (actionName == "Attack")
        {
            if (context.performed)
            {
                Debug.Log($"Player {playerInput.playerIndex} PunchRight");
                PunchRight();
            }
        }
        else if (actionName == "Attack1")
        {
            if (context.performed)
            {
                Debug.Log($"Player {playerInput.playerIndex} PunchLeft");
                PunchLeft();
            }
        }
        else if (actionName == "Pause")
        {
            Debug.Log($"Player {playerInput.playerIndex} Pause");
            if (context.performed)
            {
                // Pause is ignored outside a match; otherwise it toggles between paused with the
                // pause screen and resumed with no screen.
                if (!GameManager.Instance.Ingame)
                {
                    return;
                }

                if (!GameManager.Instance.Paused)
                {
                    GameManager.Instance.PauseGame();
                    UIManager.Instance.SetScreen(ScreenBase.ScreenType.Pause);
                }
                else
                {
                    GameManager.Instance.ResumeGame();
                    UIManager.Instance.SetScreen(ScreenBase.ScreenType.None);
                }
            }
        }
    }

    private void HandleJump()
    {
        // Jumps are refused while dead, while outside the grounded grace window, or while time is
        // stopped.
        if (!Alive || !IsGrounded || Time.timeScale == 0)
            return;

        // Vertical speed is zeroed first so the impulse gives the same jump whether the player was
        // falling or rising, for example just after leaving a ledge within the grace time.
        Vector3 velocity = rigid.linearVelocity;
        velocity.y = 0f;
        rigid.linearVelocity = velocity;

        rigid.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);

        SoundManager.Instance.PlaySound(SoundManager.Instance.soundDefinitions.playerJump);
    }

    private void OnDeviceLost(PlayerInput input)
    {
        // Ignores events that belong to other PlayerInput instances.
        if (input != playerInput) return;
        Debug.Log($"Player {playerInput.playerIndex} device lost");
        // With gamepad cleared, Rumble does nothing until the device is regained.
        gamepad = null;
    }

    private void OnDeviceRegained(PlayerInput input)
    {
        if (input != playerInput) return;
        Debug.Log($"Player {playerInput.playerIndex} device regained");
        if (playerInput.devices.Count > 0)
        {
            gamepad = playerInput.devices[0] as Gamepad;
        }
    }

    public void Rumble(float low, float high, float duration)
    {
        if (gamepad == null) return;
        gamepad.SetMotorSpeeds(low, high);
        // Invoke waits in scaled time, so with time scale at zero the stop is held until time
        // resumes; each call schedules its own stop.
        Invoke(nameof(StopRumble), duration);
    }

    private void StopRumble()
    {
        gamepad?.SetMotorSpeeds(0, 0);
    }

    public void Move(Vector2 v)
    {
        if (!Alive)
            return;

        if (Time.timeScale == 0)
            return;

        // Input x maps to world X and input y to world Z, whatever the look direction; grounded
        // and airborne movement use separate scales.
        if (IsGrounded)
        {
            rigid.AddForce(new Vector3(v.x * moveScale, 0, v.y * moveScale));
        }
        else
        {
            rigid.AddForce(new Vector3(v.x * moveScaleAir, 0, v.y * moveScaleAir));
        }

        // The lean follows the same input, so the tilt matches the push direction.
        leanFromInput.SetLeanInput(v);
    }

    public void OnPlayerDeath()
    {
        // The guard means GameManager hears of each death only once, even though PlayerHealth
        // calls this every frame while the player is out of range.
        if (Alive){
            Alive = false;
            GameManager.Instance.OnPlayerDeath();
        }
    }

    private void UpdateLook()
    {
        // Small stick deflections keep the previous facing instead of snapping to a noisy angle.
        if (LookInput.sqrMagnitude < 0.01f)
            return;

        // Atan2(x, y) measures from +Z toward +X: input (1,0) gives 90 degrees and (0,1) gives 0.
        float yaw = Mathf.Atan2(LookInput.x, LookInput.y) * Mathf.Rad2Deg;
        lookTransform.localRotation = Quaternion.Euler(0, yaw, 0);

    }

    private void UpdateGrounded()
    {
        Vector3 origin = rayCastOrigin.position;

        // Triggers are ignored, and only groundMask layers within groundCheckDistance below the
        // origin count as ground.
        if (Physics.SphereCast(origin, groundCheckRadius, Vector3.down, out RaycastHit hit, groundCheckDistance, groundMask, QueryTriggerInteraction.Ignore))
        {
            lastGroundedTime = Time.time;
        }

        // With a grace of 0.1, a hit at t=5.00 keeps IsGrounded true until t=5.10.
        IsGrounded = (Time.time - lastGroundedTime) <= groundedGraceTime;
    }

    public void SetDebuff(Debuff debuff)
    {
        this.debuff = debuff;

        // The indicator is shown exactly while a debuff is set.
        debuffIndicator.SetActive(debuff != null);

        SoundManager.Instance.PlaySound(SoundManager.Instance.soundDefinitions.playerContactMask);
    }

}
