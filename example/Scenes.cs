/*
 * Builds the game's scenes in code: Boot clears the world, registers the UI and game scene
 * builders, creates the loading and boot managers and runs two frames, and Join builds a fresh
 * player per call for PlayerInput.Join. Private fields are filled by name through Set's
 * reflection, so each name must match a field of the target.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part: the boot, UI and game scenes' objects and the player prefab, built in code.
public static class Scenes
{
    // Clears the world, builds the boot scene, runs BootManager.
    public static void Boot()
    {
        EngineLoop.Reset();
        // The keys must match SceneManagerService.Scene's names, because that service loads scenes
        // by scene.ToString().
        SceneManager.Builders["UIScene"] = BuildUI;
        SceneManager.Builders["GameScene"] = BuildGame;
        GameObject loading = Make("LoadingManager");
        loading.AddComponent<LoadingManager>().Set("loadingScreen", Make("LoadingScreen", loading.transform));
        Make("BootManager").AddComponent<BootManager>();
        Run(2);
    }

    public static void Run(int frames)
    {
        for (int frame = 0; frame < frames; frame++) EngineLoop.RunFrame();
    }

    public static PlayerController Join(string controlScheme, InputDevice device) =>
        PlayerInput.Join(BuildPlayer(), controlScheme, device).GetComponent<PlayerController>();

    private static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject gameObject = new(name);
        gameObject.transform.SetParent(parent);
        // SetParent keeps the world position, so the coordinates are assigned afterwards as local
        // ones; with no parent they are world coordinates.
        gameObject.transform.localPosition = new Vector3(x, y, z);
        return gameObject;
    }

    private static void BuildUI()
    {
        GameObject ui = Make("UIManager"), pause = Make("PauseScreen", ui.transform);
        pause.AddComponent<ScreenBase>().Type = ScreenBase.ScreenType.Pause;
        pause.SetActive(false);
        // Four score texts, indices 0 to 3 only, start hidden until UIManager.EnablePlayerScore
        // shows one.
        Text[] scores = Enumerable.Range(0, 4).Select(index => Make("Score" + index, ui.transform).AddComponent<Text>()).ToArray();
        foreach (Text text in scores) text.gameObject.SetActive(false);
        ui.AddComponent<UIManager>().Set("screens", new[] { pause.GetComponent<ScreenBase>() }).Set("playerScores", scores);
    }

    private static void BuildGame()
    {
        Make("GameManager").AddComponent<GameManager>();
        GameObject sound = Make("SoundManager");
        // The AudioSource goes on before SoundManager, whose Awake runs during AddComponent on
        // this active object and reads it.
        sound.AddComponent<AudioSource>();
        SoundDefinitions clips = new SoundDefinitions();
        // Each name is a SoundDefinitions field, so every field gets a clip named after itself; a
        // name with no such field makes Set throw.
        foreach (string clip in new[] { "playerContactLevel", "playerContactPlayer", "playerJump", "playerContactMask" })
            clips.Set(clip, new AudioClip { name = clip });
        sound.AddComponent<SoundManager>().soundDefinitions = clips;
        // The arena's floor, on the ground layer, its top at y = 0.
        GameObject floor = Make("Floor", null, 0, -0.5f);
        // Layer 6 is the one the players' groundMask, 1 << 6, selects.
        floor.layer = 6;
        floor.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        for (int slot = 0; slot < 4; slot++)
            Make("Start" + slot, null, slot % 2 * 4 - 2, 0.5f, slot / 2 * 4 - 2).AddComponent<PlayerDefinition>();
        Make("KeyboardJoiner").AddComponent<KeyboardJoiner>();
        GameObject mask = Make("Mask", null, 0, 0.5f, 3.5f);
        mask.AddComponent<SphereCollider>().isTrigger = true;
        mask.AddComponent<Debuff>();
    }

    // The player prefab, built inactive: the input manager activates it on a join.
    public static GameObject BuildPlayer()
    {
        PlayerColors colors = new PlayerColors();
        colors.Names = new[] { "Red", "Blue", "Green", "Yellow" };
        colors.MaterialSets = colors.Names.Select(name => new MaterialSet { Materials = new[] { new Material { name = name } } }).ToArray();
        GameObject root = Make("Player"), follower = Make("Follower", root.transform), model = Make("Model", follower.transform);
        // Deactivated before any script is added, so no Awake runs until PlayerInput.Join has set
        // the index, scheme and device and activates it.
        root.SetActive(false);
        root.AddComponent<Rigidbody>();
        root.AddComponent<SphereCollider>();
        root.AddComponent<PlayerInput>();
        PlayerController controller = root.AddComponent<PlayerController>();
        root.AddComponent<PlayerHealth>().maxDistance = 12;
        follower.AddComponent<HardFollowScript>().Set("targetTransform", root.transform);
        Transform look = Make("Look", follower.transform).transform;
        controller.rigid = root.GetComponent<Rigidbody>();
        controller.moveScale = 10;
        controller.moveScaleAir = 3;
        controller.leanFromInput = model.AddComponent<LeanFromInput>();
        controller.MeshRendererSet = new MeshRendererSet { meshRenders = new[] { model.AddComponent<MeshRenderer>() } };
        // HitVFX is made at the world root, outside the player's tree.
        controller.Set("_playerColors", colors).Set("lookTransform", look).Set("groundMask", new LayerMask { value = 1 << 6 })
            .Set("debuffIndicator", Make("DebuffIndicator", model.transform, 0, 1)).Set("hitVFXPrefab", Make("HitVFX"))
            .Set("rayCastOrigin", Make("RayCastOrigin", follower.transform, 0, -0.25f).transform);
        // The hands sit in front of the marble, outside it.
        foreach ((string fist, float x) in new[] { ("leftFist", -0.5f), ("rightFist", 0.5f) })
        {
            GameObject glove = Make(fist, Make("Hand", look, x, 0, 0.75f).transform);
            glove.AddComponent<Rigidbody>().useGravity = false;
            glove.AddComponent<SphereCollider>().radius = 0.15f;
            controller.Set(fist, glove.AddComponent<PunchGlove>());
        }
        return root;
    }
}
