/*
 * Drives the whole game through xunit tests. Each test instance captures console output, boots the
 * game and joins two gamepad players. It then sends input actions, moves players and steps frames
 * with Run, and asserts on physics, transforms, UI text and logged sound lines. The players and
 * the captured writer are the state that the helpers below share.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Scenes;

// One class, so one test at a time: each boots the game and joins Red and Blue.
public class GameTests
{
    /// <summary>
    /// Sound and contact checks search this text, so it must be installed before anything can log.
    /// </summary>
    private readonly System.IO.StringWriter output = new();
    private readonly PlayerController red, blue;

    public GameTests()
    {
        // The redirect comes before Boot and Join, so any lines those calls write are captured
        // too.
        System.Console.SetOut(output);
        Boot();
        // Join order sets the index. Red is index 0 and Blue is index 1, which is why the second
        // player is named Blue and shows Score1.
        red = Join("Gamepad", new Gamepad());
        blue = Join("Gamepad", new Gamepad());
    }

    /// <summary>
    /// It runs one frame before the start and two after, so a test's first input arrives after the
    /// start reset has been simulated.
    /// </summary>
    private void StartMatch()
    {
        Run(1);
        GameManager.Instance.StartMatch();
        Run(2);
    }

    /// <summary>
    /// Button actions such as Jump, Pause and Attack pass no value, so value stays null.
    /// </summary>
    private static void Send(PlayerController player, string action, object value = null) =>
        player.GetComponent<PlayerInput>().Trigger(action, value);

    /// <summary>
    /// Only x and z vary between tests, and the height is always 0.5.
    /// </summary>
    private static void Place(PlayerController player, float x, float z) => player.transform.position = new Vector3(x, 0.5f, z);

    /// <summary>
    /// Physics and rotation give float results, so vectors match within 0.01 rather than exactly.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f);

    /// <summary>
    /// This is an exact Vector3 comparison, so it holds only if the reset copies the slot position
    /// exactly.
    /// </summary>
    private static bool AtSlot(PlayerController player) =>
        PlayerDefinition.StartPositions[player.Index].transform.position.Equals(player.transform.position);

    /// <summary>
    /// For example, Score(0) reads the text of the object named "Score0".
    /// </summary>
    private static string Score(int index) => GameObject.Find("Score" + index).GetComponent<Text>().text;

    [Fact]
    public void BootLoadsUIThenGameAndFreezesTime()
    {
        // A lower instance ID is read here as earlier creation.
        Assert.True(UIManager.Instance.GetInstanceID() < GameManager.Instance.GetInstanceID());
        Assert.True(GameObject.Find("LoadingScreen") == null && Time.timeScale == 0);
    }

    [Fact]
    public void JoinTakesNameMaterialsAndSlot()
    {
        Run(1);
        Assert.True(blue.Name == "Blue" && blue.MeshRendererSet.meshRenders[0].material.name == "Blue" && AtSlot(blue) && !blue.rigid.useGravity && GameObject.Find("Score1") != null);
    }

    [Fact]
    public void KeyboardPlayerStaysOnlyAfterF1()
    {
        // The keyboard join made before F1 yields null. After F1 and one frame, a second join is
        // kept.
        PlayerController rejected = Join("Keyboard&Mouse", Keyboard.current);
        Keyboard.current.Press(Key.F1);
        Run(1);
        PlayerController kept = Join("Keyboard&Mouse", Keyboard.current);
        Run(1);
        Assert.True(rejected == null && kept != null);
    }

    [Fact]
    public void MatchStartResetsAndReleasesPlayers()
    {
        Run(1);
        // Starting at 3 means Score(0) reading "0" shows that StartMatch resets the score.
        red.Score = 3;
        GameManager.Instance.StartMatch();
        Assert.True(Score(0) == "0" && AtSlot(red) && red.rigid.useGravity && Time.timeScale == 1);
        Transform model = red.leanFromInput.transform;
        // The model must face the origin in the horizontal plane. For example, a model at x = 2, z
        // = 0 faces (-1, 0, 0).
        Near(new Vector3(-model.position.x, 0, -model.position.z).normalized, model.forward);
    }

    [Fact]
    public void MoveForcesAlongStickAndLeans()
    {
        StartMatch();
        Send(red, "Move", new Vector2(1, 0));
        Run(30);
        // Thirty frames of a full right stick bring x velocity to about 5 and leave z at zero. The
        // lean tilts the model's up vector below a y of 0.99.
        Assert.InRange(red.rigid.linearVelocity.x, 4.5f, 5.5f);
        Assert.True(red.rigid.linearVelocity.z == 0 && (red.leanFromInput.transform.rotation * Vector3.up).y < 0.99f);
    }

    [Fact]
    public void LevelSoundOnSideHitNotOnFloorBelow()
    {
        StartMatch();
        Run(10);
        // Ten frames on the floor log no level contact. A box one unit to the side logs it within
        // two frames.
        Assert.DoesNotContain("playerContactLevel", output.ToString());
        new GameObject("Wall").AddComponent<BoxCollider>().transform.position = red.transform.position + new Vector3(1, 0, 0);
        Run(2);
        Assert.Contains("playerContactLevel", output.ToString());
    }

    [Fact]
    public void LookTurnsAndSmallStickKeepsHeading()
    {
        // Looking right sets the heading, and the later 0.05 stick is too small to change it.
        Send(red, "Look", new Vector2(1, 0));
        Run(1);
        Send(red, "Look", new Vector2(0, 0.05f));
        Run(1);
        Near(new Vector3(1, 0, 0), GameObject.Find("Look").transform.forward);
    }

    [Fact]
    public void JumpOnlyWhenGroundedAndTimeRuns()
    {
        StartMatch();
        Send(red, "Jump");
        // A grounded jump sets y velocity to 5 at once. While airborne, a second jump leaves
        // velocity unchanged, and after pausing a jump gives 0.
        Assert.True(red.rigid.linearVelocity.y == 5 && output.ToString().Contains("Sound: playerJump"));
        Run(20);
        float rising = red.rigid.linearVelocity.y;
        Send(red, "Jump");
        Assert.Equal(rising, red.rigid.linearVelocity.y);
        Run(60);
        GameManager.Instance.PauseGame();
        Send(red, "Jump");
        Assert.Equal(0, red.rigid.linearVelocity.y);
    }

    /// <summary>
    /// Red stands at z = -2. With Blue at x = ±0.5, the matching fist hits and pushes Blue to z
    /// velocity 5 within a reach of 1.5. With Blue at x = 3, nothing is hit, the glove reaches up
    /// to 3.7 and no push occurs.
    /// </summary>
    [Theory]
    [InlineData("Attack", "rightFist", 0.5f, 5, 1.5f)]
    [InlineData("Attack1", "leftFist", -0.5f, 5, 1.5f)]
    [InlineData("Attack", "rightFist", 3, 0, 3.7f)]
    public void GloveHitsOrTurnsAtMaxRangeThenReturns(string action, string fist, float x, float push, float maxReach)
    {
        StartMatch();
        Place(red, 0, -2);
        Place(blue, x, 0);
        Run(1);
        Transform glove = GameObject.Find(fist).transform, hand = glove.parent;
        float reach = 0;
        Send(red, action);
        // Over 40 frames, the largest hand-to-glove distance is kept as the reach.
        for (int frame = 0; frame < 40; frame++, Run(1)) reach = Mathf.Max(reach, Vector3.Distance(hand.position, glove.position));
        Assert.InRange(reach, maxReach - 1.2f, maxReach);
        Assert.Equal(push, blue.rigid.linearVelocity.z, 1);
        // Once the punch is over, the glove is parented back to the hand and sits at its position.
        Assert.True(glove.parent == hand);
        Near(hand.position, glove.position);
    }

    /// <summary>
    /// Players 0.95 apart are pushed apart at 5 each. If Red is debuffed, Red gets half (2.5) and
    /// Blue gets double (10).
    /// </summary>
    [Theory, InlineData(false, 5, 5), InlineData(true, 2.5f, 10)]
    public void BumpPushesApartHarderAgainstDebuffed(bool redDebuffed, float redPush, float bluePush)
    {
        StartMatch();
        if (redDebuffed) red.SetDebuff(GameObject.Find("Mask").GetComponent<Debuff>());
        Place(red, 0, 0);
        Place(blue, 0.95f, 0);
        Run(2);
        Assert.Equal(-redPush, red.rigid.linearVelocity.x, 2);
        Assert.Equal(bluePush, blue.rigid.linearVelocity.x, 2);
        Assert.True(output.ToString().Contains("Sound: playerContactPlayer") && GameObject.Find("HitVFX(Clone)") != null);
    }

    [Fact]
    public void MaskGivesDebuffAndResetClearsIt()
    {
        StartMatch();
        // Clearing the output leaves only the sounds from the mask contact for the check below.
        output.GetStringBuilder().Clear();
        Place(red, 0, 3.5f);
        Run(2);
        Assert.True(GameObject.Find("DebuffIndicator") != null && output.ToString().Contains("Sound: playerContactMask"));
        red.ResetToStartPosition();
        Assert.True(GameObject.Find("DebuffIndicator") == null);
    }

    [Fact]
    public void PauseTogglesInMatchOnly()
    {
        Send(red, "Pause");
        Assert.False(GameManager.Instance.Paused);
        StartMatch();
        Send(red, "Pause");
        Assert.True(GameManager.Instance.Paused && Time.timeScale == 0 && GameObject.Find("PauseScreen") != null);
        Send(red, "Pause");
        Assert.True(!GameManager.Instance.Paused && Time.timeScale == 1 && GameObject.Find("PauseScreen") == null);
    }

    [Fact]
    public void LastOneInBoundsScoresAndRoundRestarts()
    {
        // Green falls first, which scores nobody. When Blue falls, Red is the last one in bounds
        // and scores 1, and the restart revives Green and returns Blue to its slot. With Red left
        // alone, falling neither kills Red nor scores.
        PlayerController green = Join("Gamepad", new Gamepad());
        StartMatch();
        Place(green, 0, -20);
        Run(5);
        Assert.True(!green.Alive && red.Score == 0);
        Place(blue, 0, -20);
        Run(1);
        Assert.True(Score(0) == "1" && green.Alive && AtSlot(blue));
        Object.Destroy(blue.gameObject);
        Object.Destroy(green.gameObject);
        Run(1);
        Place(red, 0, -20);
        Run(1);
        Assert.True(red.Alive && red.Score == 1);
    }

    [Fact]
    public void RumbleStopsAndFollowsLostDevice()
    {
        StartMatch();
        PlayerInput input = red.GetComponent<PlayerInput>();
        Gamepad gamepad = (Gamepad)input.devices[0];
        // The 0.2 second rumble has stopped by frame 15. Rumble is ignored while the device is
        // lost and works again once it is regained.
        red.Rumble(1, 1, 0.2f);
        Assert.Equal(1, gamepad.lowFrequencyMotorSpeed);
        Run(15);
        Assert.Equal(0, gamepad.lowFrequencyMotorSpeed);
        input.LoseDevice();
        red.Rumble(1, 1, 1);
        Assert.Equal(0, gamepad.lowFrequencyMotorSpeed);
        input.RegainDevice();
        red.Rumble(1, 1, 1);
        Assert.Equal(1, gamepad.lowFrequencyMotorSpeed);
    }

    [Fact]
    public void FollowerDetachesFollowsAndGoes()
    {
        Transform follower = GameObject.Find("Follower").transform;
        Run(1);
        // After one frame the follower has no parent and matches Red's position. Unity's
        // overloaded null check then reports it destroyed once Red is gone.
        Assert.True(follower.parent == null && follower.position.Equals(red.transform.position));
        Object.Destroy(red.gameObject);
        Run(2);
        Assert.True(follower == null);
    }

    [Fact]
    public void LeanEasesClearsAndSetsLookAndLean()
    {
        Run(1);
        LeanFromInput lean = red.leanFromInput;
        // Red is marked dead and time is set running so the lean eases freely. An input of (3, 0)
        // settles at -20° about z, and disabling then enabling the object returns it upright.
        red.Alive = false;
        Time.timeScale = 1;
        lean.SetLeanInput(new Vector2(3, 0));
        Run(60);
        Near(Quaternion.Euler(0, 0, -20) * Vector3.up, lean.transform.localRotation * Vector3.up);
        lean.gameObject.SetActive(false);
        lean.gameObject.SetActive(true);
        Run(60);
        Near(Vector3.up, lean.transform.localRotation * Vector3.up);
        lean.SetLookAndLean(new Vector2(1, 0), new Vector2(0, 1));
        // The expected forward (0.94, -0.34, 0) is cos 20° and -sin 20°, a 20° tilt applied at
        // once.
        Near(new Vector3(0.94f, -0.34f, 0), lean.transform.forward);
    }
}
