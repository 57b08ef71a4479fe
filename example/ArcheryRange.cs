// The archery range scene, built in code as the scene file would have held it; the art is missing,
// so meshes, clips and the cursor are blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ArcheryRange
{
    /// <summary>
    /// The key under which Commands registers and loads Build, also handed to the game as
    /// mainSceneName; both uses read this one constant, so they cannot drift apart.
    /// </summary>
    public const string SceneName = "ArcheryRange";

    private const int TargetsLayer = 8;

    /// <summary>
    /// Parallel to RingSizes by index, outermost ring first: ring 0 is 1.8 units square and worth
    /// 5, and ring 4 is 0.3 square and worth 100. MakeTarget walks RingScores.Length, so RingSizes
    /// must be at least as long.
    /// </summary>
    private static readonly int[] RingScores = { 5, 10, 25, 50, 100 };
    private static readonly float[] RingSizes = { 1.8f, 1.4f, 1.0f, 0.6f, 0.3f };

    #region The loaded scene's parts

    /// <summary>
    /// Each property below is set only while Build runs and keeps the last build's objects; before
    /// the first Build they are null, and Commands reads them to drive and print the scene.
    /// </summary>
    public static ArcheryMenuManager MenuManager { get; private set; }
    public static ArcheryMenu MainMenu { get; private set; }
    public static ArcheryPlayerController Bow { get; private set; }
    public static ConstrainedMouseLook Rig { get; private set; }
    public static GameObjectPool Pool { get; private set; }
    /// <summary>
    /// Order matters: BuildTargets configures entries 5, 6 and 7 by index and makes entries 0 to 2
    /// the warmup set.
    /// </summary>
    public static UpDownArcheryTargetController[] Targets { get; private set; }
    public static Transform[] TargetHolders { get; private set; }

    /// <summary>
    /// The buttons of each menu, wired to what they call.
    /// </summary>
    public static Dictionary<Menu, Dictionary<string, Action>> Buttons { get; private set; }

    #endregion

    /// <summary>
    /// The order of steps matters. The pool must exist before BuildPlayer, which takes the arrow
    /// prefab from its first configuration, and BuildPlayer must run before BuildMenus, which hands
    /// Bow to the HUD and the menu manager.
    /// </summary>
    public static void Build()
    {
        var game = Make("ArcheryGame").AddComponent<ArcheryGame>();
        game.timeLimit = 60;
        game.mainSceneName = SceneName;
        game.HeadShootCheer = new AudioClip("HeadShootCheer", 2);

        var soundPlayer = Engine.Prefab(Make("SoundPlayer"));
        soundPlayer.AddComponent<AudioSource>().playOnAwake = false;
        soundPlayer.AddComponent<SoundPlayer>();
        var arrowProp = Engine.Prefab(Make("ArrowProp"));
        arrowProp.AddComponent<MeshRenderer>();
        var flyingScore = Engine.Prefab(Make("FlyingScorePrefab"));
        flyingScore.AddComponent<MeshRenderer>();
        flyingScore.AddComponent<TextMesh>();
        var label = flyingScore.AddComponent<FlyingScore>();
        label.minimumInitialVelocity = new Vector3(-0.5f, 2, 0);
        label.maximumInitialVelocity = new Vector3(0.5f, 3, 0);
        label.gravity = new Vector3(0, -2, 0);
        Resources.Add("FlyingScorePrefab", flyingScore);
        var arrow = Engine.Prefab(Make("Arrow"));
        arrow.AddComponent<Rigidbody>();
        arrow.AddComponent<MeshRenderer>();
        arrow.AddComponent<TrailRenderer>();
        arrow.AddComponent<ArrowProjectile>().arrowPropPrefab = arrowProp;

        Pool = Make("GameObjectPool").AddComponent<GameObjectPool>();
        // Each entry is prefab, lifetime and minimum pool size, e.g. arrows get 5 and 10 and props
        // 20 and 30; the arrow must stay first, since BuildPlayer reads poolConfigurations[0] as
        // the projectile.
        Pool.poolConfigurations = new[]
        {
            PoolOf(arrow, 5, 10), PoolOf(arrowProp, 20, 30), PoolOf(flyingScore, 2, 10), PoolOf(soundPlayer, 3, 10)
        };

        var soundManager = Make("SoundManager");
        soundManager.AddComponent<AudioSource>().enabled = false;
        soundManager.AddComponent<SoundManager>().soundPlayerPrefab = soundPlayer;
        var music = Make("Music");
        var musicManager = music.AddComponent<ArcheryMusicManager>();
        musicManager.MainMenuPlayer = MusicPiece("MainMenuMusic", music.transform);
        musicManager.InGamePlayer = MusicPiece("InGameMusic", music.transform);

        BuildPlayer();
        BuildMenus();
        BuildTargets();

        Make("KongregateIntegration").AddComponent<KongregateIntegration>();
        Make("UnityAnalyticsIntegration").AddComponent<UnityAnalyticsIntegration>();
    }

    private static void BuildPlayer()
    {
        // Both cameras are children of the rig, so turning the rig turns both views; the bow hangs
        // from the first-person camera and follows it.
        var rig = Make("Player");
        var environmentCamera = Make("EnvironmentCamera", rig.transform);
        // In Unity, Camera.main is the camera tagged MainCamera, so the field of view Show prints
        // comes from this camera rather than the first-person one.
        environmentCamera.tag = "MainCamera";
        var fppCamera = Make("FppCamera", rig.transform);
        var bow = Make("Bow", fppCamera.transform, new Vector3(0.2f, -0.2f, 0.5f));
        var hands = Make("Hands", bow.transform);
        var animatedArrow = Make("AnimatedArrow", hands.transform);
        animatedArrow.AddComponent<MeshRenderer>();

        var animation = bow.AddComponent<Animation>();
        var clips = new[] { "idle", "to_position", "drawing", "release", "reload", "aiming" };
        var lengths = new[] { 1, 0.5f, 1, 0.3f, 0.6f, 1 };
        for (var i = 0; i < clips.Length; i++)
        {
            animation.AddClip(new AnimationClip(clips[i], lengths[i]), clips[i]);
        }

        bow.AddComponent<ShakingHandsBehaviour>().rotatedObject = hands;
        bow.AddComponent<AudioSource>().playOnAwake = false;
        Bow = bow.AddComponent<ArcheryPlayerController>();
        Bow.animation = animation;
        Bow.animatedArrow = animatedArrow;
        Bow.projectilePrefab = Pool.poolConfigurations[0].prefab;
        Bow.projectileStartPositionReference = Make("ProjectileStart", fppCamera.transform, new Vector3(0, 0, 1)).transform;
        Bow.environmentCamera = environmentCamera.AddComponent<Camera>();
        Bow.fppCamera = fppCamera.AddComponent<Camera>();
        Bow.drawingSound = new AudioClip("BowDrawing", 1);
        Bow.releaseSound = new AudioClip("BowRelease", 0.5f);
        Rig = rig.AddComponent<ConstrainedMouseLook>();
    }

    private static void BuildMenus()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        Buttons = new Dictionary<Menu, Dictionary<string, Action>>();
        MainMenu = MakeMenu<ArcheryMenu>("MainMenu", canvas.transform);
        var pauseMenu = MakeMenu<ArcheryMenu>("PauseMenu", canvas.transform);
        var hud = MakeMenu<ArcheryHud>("Hud", canvas.transform);
        hud.ShouldDisplayCursor = false;
        hud.ScoreText = MakeText("Score", hud.transform);
        hud.ScoreTextAnimator = hud.ScoreText.gameObject.AddComponent<Animator>();
        hud.TimeText = MakeText("Time", hud.transform);
        hud.CrosshairPanel = new GameObject("Crosshair", typeof(RectTransform));
        hud.CrosshairPanel.transform.parent = hud.transform;
        ((RectTransform)hud.CrosshairPanel.transform).sizeDelta = new Vector2(20, 20);
        hud.Player = Bow;
        var scoreBoard = MakeMenu<ArcheryScoreBoard>("ScoreBoard", canvas.transform);
        scoreBoard.ScoreText = MakeText("Score", scoreBoard.transform);
        scoreBoard.AccuracyText = MakeText("Accuracy", scoreBoard.transform);
        scoreBoard.HeadshotsText = MakeText("Headshots", scoreBoard.transform);
        scoreBoard.BullseyesText = MakeText("Bullseyes", scoreBoard.transform);

        MenuManager = canvas.AddComponent<ArcheryMenuManager>();
        MenuManager.CurrentMenu = MainMenu;
        MenuManager.PauseMenu = pauseMenu;
        MenuManager.Hud = hud;
        MenuManager.ScoreBoard = scoreBoard;
        MenuManager.cursorTexture = new Texture2D(1, 1);
        MenuManager.bow = Bow;

        // Commands.Click looks buttons up here by the open menu and the typed name, so a button
        // exists only if it is wired below; Replay on the scoreboard and Restart on the pause menu
        // call the same RestartGame.
        Buttons[MainMenu]["Start"] = MenuManager.StartGame;
        Buttons[pauseMenu]["Resume"] = MenuManager.UnpauseGame;
        Buttons[pauseMenu]["Restart"] = MenuManager.RestartGame;
        Buttons[scoreBoard]["Replay"] = MenuManager.RestartGame;
        foreach (var menu in new[] { MainMenu, pauseMenu })
        {
            menu.ToggleSoundText = MakeText("Sound", menu.transform);
            menu.ToggleMusicText = MakeText("Music", menu.transform);
            var subviews = Make("Subviews", menu.transform);
            menu.SubviewsAnimator = subviews.AddComponent<Animator>();
            menu.SensitivitySlider = Make("Sensitivity", subviews.transform).AddComponent<Slider>();
            Buttons[menu]["Sound"] = menu.ToggleSound;
            Buttons[menu]["Music"] = menu.ToggleMusic;
            // Each lambda captures its own menu, since a foreach variable is fresh on each pass in
            // C# 5 and later; Sensitivity opens the panel and Cancel closes it, while Commands
            // accepts Save and Cancel only while the panel shows.
            Buttons[menu]["Sensitivity"] = () => menu.ShowsSensitivity = true;
            Buttons[menu]["Save"] = menu.SaveSensitivity;
            Buttons[menu]["Cancel"] = () => menu.ShowsSensitivity = false;
        }
    }

    /// <summary>
    /// Targets stand on the ground (y -1.6) and lie down, turned 90 degrees back about X, until
    /// they rise; their rings are at eye height when up.
    /// </summary>
    private static void BuildTargets()
    {
        // Targets are placed in the local space of the director or the pair group; both roots sit
        // at the origin with no turn, so those positions are also world positions.
        var director = Make("TargetDirector");
        var pair = Make("TargetGroup", director.transform);
        // Worked example, Target1: at rotation 0 its rings are at y 0 (−1.6 plus the rings' 1.6);
        // lying at 90 degrees about X, the same offset points along +z, so the rings lie at y −1.6
        // and z about 23.2.
        Targets = new[]
        {
            MakeTarget("Target1", director.transform, new Vector3(0, -1.6f, 21.6f)),
            MakeTarget("Target2", director.transform, new Vector3(-4, -1.6f, 21.6f)),
            MakeTarget("Target3", director.transform, new Vector3(4, -1.6f, 21.6f)),
            MakeTarget("PairLeft", pair.transform, new Vector3(-9, -1.6f, 25)),
            MakeTarget("PairRight", pair.transform, new Vector3(-7, -1.6f, 25)),
            MakeTarget("Silhouette", director.transform, new Vector3(8, -1.6f, 25)),
            MakeTarget("DistantTarget", director.transform, new Vector3(0, -1.6f, 40)),
            MakeTarget("MovingTarget", director.transform, new Vector3(-10, -1.6f, 18))
        };
        pair.AddComponent<TargetGroup>();
        // The silhouette, entry 5, gets a head receiver worth 150 at local y 2.7, 1.1 above the
        // ring centre, in addition to its five rings.
        MakeReceiver<ArcheryTargetHitReceiver>("Head", Targets[5].transform, new Vector3(0, 2.7f, 0), new Vector3(0.5f, 0.5f, 0.05f), 150);
        Targets[6].IsDistantTarget = true;
        Targets[7].IsMovingTarget = true;
        Targets[7].destinationPosition = new Vector3(10, -1.6f, 18);
        Targets[7].moveSpeed = 4;
        Targets[7].shouldReturnToInitialPosition = true;

        var targetDirector = director.AddComponent<TargetDirector>();
        targetDirector.targetActivationInterval = 0.5f;
        targetDirector.WarmupTargets = new[] { Targets[0], Targets[1], Targets[2] };
        targetDirector.WarmupActivationCounts = 3;

        var obstacles = Make("Obstacles");
        // The ground's top face is at −2.1 + 0.5 = −1.6, level with the targets' feet; both
        // obstacles score 0, so MakeReceiver gives them the thud sound instead of the hit sound.
        MakeReceiver<HitReceiver>("Ground", obstacles.transform, new Vector3(0, -2.1f, 50), new Vector3(200, 1, 200), 0);
        MakeReceiver<HitReceiver>("Backstop", obstacles.transform, new Vector3(0, 5, 45), new Vector3(200, 20, 1), 0);
        obstacles.AddComponent<ArcheryObstacleTargetController>();
        TargetHolders = new[] { director.transform, obstacles.transform };
    }

    private static UpDownArcheryTargetController MakeTarget(string name, Transform parent, Vector3 position)
    {
        var target = Make(name, parent, position);
        // 90 degrees about X matches the downTargetRotation set below, so every target starts in
        // its down pose.
        target.transform.localEulerAngles = new Vector3(90, 0, 0);
        target.AddComponent<Rigidbody>();
        var upDown = target.AddComponent<TargetUpDownBehaviour>();
        upDown.rotationSpeed = 180;
        upDown.downTargetRotation = 90;
        upDown.upTargetRotation = 0;
        // Smaller, costlier rings sit 0.01 nearer the shooter per step, so ring 4 is 0.04 in front
        // of ring 0 and its front face is the nearest; each ring is named after its score, e.g.
        // "Ring100".
        for (var i = 0; i < RingScores.Length; i++)
        {
            var size = new Vector3(RingSizes[i], RingSizes[i], 0.05f);
            MakeReceiver<ArcheryTargetHitReceiver>("Ring" + RingScores[i], target.transform, new Vector3(0, 1.6f, -0.01f * i), size, RingScores[i]);
        }

        return target.AddComponent<UpDownArcheryTargetController>();
    }

    /// <summary>
    /// Generic over the receiver type, so the rings and the head get ArcheryTargetHitReceiver and
    /// the obstacles get plain HitReceiver; a score of 0 picks the ArrowThud clip, and any positive
    /// score picks TargetHit.
    /// </summary>
    private static void MakeReceiver<T>(string name, Transform parent, Vector3 position, Vector3 size, int score) where T : HitReceiver, new()
    {
        var part = Make(name, parent, position);
        part.layer = TargetsLayer;
        part.AddComponent<MeshRenderer>();
        part.AddComponent<BoxCollider>().size = size;
        var receiver = part.AddComponent<T>();
        receiver.scoreAward = score;
        receiver.hitSound = new AudioClip(score > 0 ? "TargetHit" : "ArrowThud", 0.4f);
        receiver.shouldSpawnProjectilePropOnHit = true;
    }

    /// <summary>
    /// Every menu gets a CanvasGroup because Commands.Click reads its interactable flag, and it
    /// also gets an empty button table keyed by the script, so Buttons must be created before the
    /// first call.
    /// </summary>
    private static T MakeMenu<T>(string name, Transform canvas) where T : Menu, new()
    {
        var menu = new GameObject(name, typeof(RectTransform));
        menu.transform.parent = canvas;
        menu.AddComponent<Animator>();
        menu.AddComponent<CanvasGroup>();
        var script = menu.AddComponent<T>();
        Buttons[script] = new Dictionary<string, Action>();
        return script;
    }

    private static Text MakeText(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    private static ArcheryMusicPiecePlayer MusicPiece(string name, Transform parent)
    {
        var piece = Make(name, parent);
        piece.AddComponent<Animator>();
        var player = piece.AddComponent<ArcheryMusicPiecePlayer>();
        var source = piece.AddComponent<AudioSource>();
        source.clip = new AudioClip(name, 120);
        source.loop = true;
        return player;
    }

    private static GameObjectPool.GameObjectPoolConfiguration PoolOf(GameObject prefab, float lifetime, int size)
    {
        return new GameObjectPool.GameObjectPoolConfiguration { prefab = prefab, lifetime = lifetime, minimumPoolSize = size };
    }

    /// <summary>
    /// The parent is set before the position, so the given position is local to the parent; with no
    /// parent the object lands at the scene root, and its local rotation is reset to none.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = position;
        gameObject.transform.localRotation = Quaternion.identity;
        return gameObject;
    }
}
