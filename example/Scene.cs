/*
 * Assembles in code the object tree the game runs on and returns its GameManager, ready for
 * Program to step frame by frame. Build first clears Engine and seeds Random, so that every run
 * starts from the same state. It then creates each object through Make, which attaches the listed
 * components and gives any SpriteRenderer the shared blank sprite. Control, Body, Enemy and Clip
 * add fixed settings on top of Make for touch controls, physical bodies, tagged enemies and
 * one-second clips. The static fields carry the prefab root, the sprite and the debris and
 * explosion prefabs between these helpers, so Body can only be called after those two prefabs
 * exist.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene that the Unity editor would hold: the camera, GameManager, HUD, touch controls
/// and every prefab, with every public field wired. Art and sound are blank placeholders.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Parent of every template object; because it stays inactive, nothing under it passes the
    /// engine's active-in-hierarchy check, so nothing there is awoken, started or updated.
    /// </summary>
    static GameObject prefabs;
    /// <summary>
    /// Read by Make for every SpriteRenderer, so it must be created before the first Make call in
    /// Build.
    /// </summary>
    static Sprite blankSprite;
    /// <summary>
    /// Body copies this and the explosion prefab into every Explosive, so both must exist before
    /// the player is built.
    /// </summary>
    static GameObject debrisPrefab;
    static GameObject explosionPrefab;

    public static GameManager Build()
    {
        // Drops the components, pending destroys, input state and frame count left by an earlier
        // build, so a second Build starts again at time zero.
        Engine.Reset();
        // Fixed seed, so every UnityEngine.Random draw made after this repeats from run to run.
        UnityEngine.Random.InitState(1);
        // A 32 by 32 pixel rect at 32 pixels per unit makes a sprite one world unit square,
        // pivoted at its centre.
        blankSprite = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f), 32);

        // The scene is built under an inactive root and activated at the end, as Unity loads a
        // scene; prefabs stay under a root that is never activated.
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        GameObject cameraObject = Make("Main Camera", scene, typeof(Camera), typeof(FollowObject), typeof(AutoAdjustFOV));
        // At z = -10 the camera sits in front of the plane at z = 0, where every body moves.
        cameraObject.transform.position = new Vector3(0, 0, -10);
        Camera camera = cameraObject.GetComponent<Camera>();
        FollowObject follow = cameraObject.GetComponent<FollowObject>();
        follow.offset = new Vector2(0, 4);
        follow.followSpeed = 4;
        follow.velocityInfluence = 0.25f;
        cameraObject.GetComponent<AutoAdjustFOV>().theCamera = camera;

        // The object carries two AudioSources: the first is wired as the sound-effect source and
        // the second as the music source.
        GameManager gameManager = Make("GameManager", scene, typeof(GameManager), typeof(AudioSource), typeof(AudioSource)).GetComponent<GameManager>();
        gameManager.gameCamera = camera;
        gameManager.audioSourceSFX = gameManager.GetComponents<AudioSource>()[0];
        gameManager.audioSourceMusic = gameManager.GetComponents<AudioSource>()[1];
        // Every public AudioClip field of GameManager gets a clip named after that field, so a
        // printed sound line names the field that played. A new clip field is filled without any
        // change here.
        foreach (var field in typeof(GameManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            field.SetValue(gameManager, Clip(field.Name));
        }
        // Program's status line reports the child count of this Enemies object as the number of
        // enemies.
        gameManager.enemyContainer = Make("Enemies", scene);
        gameManager.debrisContainer = Make("Debris", scene);

        // The min and generated sets keep PlayerConstants' defaults; only the max set gets
        // explicit numbers.
        gameManager.playerConstants_min = ScriptableObject.CreateInstance<PlayerConstants>();
        gameManager.playerConstants_generated = ScriptableObject.CreateInstance<PlayerConstants>();
        PlayerConstants max = ScriptableObject.CreateInstance<PlayerConstants>();
        max.walkVelocity = 12;
        max.sprintVelocity = 15;
        max.maxChangeMPS = 30;
        max.ballTouchWeight_walk = 0.2f;
        max.ballTouchWeight_sprint = 0.3f;
        max.loseVelocityOnBallTouchFactor = 0.15f;
        gameManager.playerConstants_max = max;

        // The three texts are children of the HUD. The popup template goes under the inactive
        // prefab root, so it never runs by itself.
        HUDDataManager hud = Make("HUD", scene, typeof(RectTransform), typeof(HUDDataManager)).GetComponent<HUDDataManager>();
        hud.gameManager = gameManager;
        hud.scoreText = Make("ScoreText", hud.gameObject, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        hud.comboDistanceText = Make("ComboDistanceText", hud.gameObject, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        hud.comboMultiplierText = Make("ComboMultiplierText", hud.gameObject, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        hud.popupMessageTextPrefab = Make("Popup", prefabs, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(TextFader));
        gameManager.hudDataManager = hud;

        // The pad's pivot is its bottom-right corner, as VirtualJoystickDpad.OnDrag assumes.
        GameObject touchControls = Make("TouchControls", scene, typeof(RectTransform));
        // Engine's hit test puts a control's bottom-left corner at position minus pivot times
        // size. For the pad that is (400 - 1*300, 50 - 0*300) = (100, 50), so it covers x 100 to
        // 400 and y 50 to 350 in screen pixels.
        gameManager.virtualJoystickDpad = Control<VirtualJoystickDpad>("Dpad", touchControls, new Vector2(400, 50), new Vector2(300, 300), new Vector2(1, 0));
        gameManager.virtualJoystickDpad.joystickImage = gameManager.virtualJoystickDpad.GetComponent<Image>();
        // With a centre pivot, this button covers x 1450 to 1650 and y 50 to 250; the second
        // button spans x 1700 to 1900, still inside the 1920-pixel screen width.
        gameManager.virtualJoystickButton1 = Control<VirtualJoystickButton>("Button1", touchControls, new Vector2(1550, 150), new Vector2(200, 200), new Vector2(0.5f, 0.5f));
        gameManager.virtualJoystickButton1.joystickImage = gameManager.virtualJoystickButton1.GetComponent<Image>();
        gameManager.virtualJoystickButton2 = Control<VirtualJoystickButton>("Button2", touchControls, new Vector2(1800, 150), new Vector2(200, 200), new Vector2(0.5f, 0.5f));
        gameManager.virtualJoystickButton2.joystickImage = gameManager.virtualJoystickButton2.GetComponent<Image>();

        // Built before any Body, since every Explosive takes this object as its debris template.
        debrisPrefab = Make("Debris", prefabs, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(DestroyTemporally), typeof(DestroyOnRemoteness));
        debrisPrefab.GetComponent<DestroyOnRemoteness>().subject = cameraObject;
        debrisPrefab.GetComponent<DestroyOnRemoteness>().maxDistance = 30;
        explosionPrefab = Make("Explosion", prefabs, typeof(Explode), typeof(AudioSource), typeof(Rigidbody2D));

        gameManager.playerPrefab = Body("Player", null, 0.5f);
        Make("DebugHint", gameManager.playerPrefab, typeof(SpriteRenderer));

        // The stub physics reports a meeting when the distance between centres is less than the
        // sum of the radii. So this 0.3 ball and a 0.5 player meet when their centres are under
        // 0.8 units apart.
        GameObject ball = Body("Ball", typeof(BallController), 0.3f);
        ball.AddComponent<AudioSource>();
        BallController ballController = ball.GetComponent<BallController>();
        ballController.radialProgressBar = Make("RadialProgressBar", ball, typeof(BallRadialProgressBar));
        BallRadialProgressBar progressBar = ballController.radialProgressBar.GetComponent<BallRadialProgressBar>();
        // Needs progressVRadials to have eight slots already. Each segment is a child of the bar
        // object, which is itself a child of the ball.
        for (int i = 0; i < 8; i++)
        {
            progressBar.progressRadials[i] = Make("Radial" + i, ballController.radialProgressBar, typeof(SpriteRenderer));
        }
        // The ball's clips are set by name here, unlike GameManager's, which are found by
        // reflection.
        ballController.enemyTouchSound = Clip("enemyTouchSound");
        ballController.playerTouchSound = Clip("playerTouchSound");
        ballController.playerPassSound = Clip("playerPassSound");
        gameManager.ballPrefab = ball;

        // Every enemy is a Body of radius 0.5 tagged Enemy. Homebound and the four seeker and
        // dasher variants get a DebugHint child; projectile and graviton do not.
        HomeboundEnemy homebound = Enemy<HomeboundEnemy>("HomeboundEnemy");
        homebound.debugHint = Make("DebugHint", homebound.gameObject, typeof(SpriteRenderer));
        ProjectileEnemy projectile = Enemy<ProjectileEnemy>("ProjectileEnemy");
        GravitonEnemy graviton = Enemy<GravitonEnemy>("GravitonEnemy");
        // The 4-way variants set directions to 4; the 8-way ones keep the script's default value.
        SimpleSeekerEnemy seeker4 = Enemy<SimpleSeekerEnemy>("SimpleSeekerEnemy4way");
        seeker4.directions = 4;
        seeker4.debugHint = Make("DebugHint", seeker4.gameObject, typeof(SpriteRenderer));
        SimpleSeekerEnemy seeker8 = Enemy<SimpleSeekerEnemy>("SimpleSeekerEnemy8way");
        seeker8.debugHint = Make("DebugHint", seeker8.gameObject, typeof(SpriteRenderer));
        SimpleDasherEnemy dasher4 = Enemy<SimpleDasherEnemy>("SimpleDasherEnemy4way");
        dasher4.directions = 4;
        dasher4.debugHint = Make("DebugHint", dasher4.gameObject, typeof(SpriteRenderer));
        SimpleDasherEnemy dasher8 = Enemy<SimpleDasherEnemy>("SimpleDasherEnemy8way");
        dasher8.debugHint = Make("DebugHint", dasher8.gameObject, typeof(SpriteRenderer));

        // The upgrade has no Rigidbody2D, so it only meets objects that have one. Its 1.5 trigger
        // radius reaches a 0.5-radius player whose centre is under 2 units away, and that pair
        // receives OnTriggerEnter2D rather than OnCollisionEnter2D.
        GameObject upgrade = Make("Upgrade", prefabs, typeof(UpgradeScript), typeof(SpriteRenderer), typeof(CircleCollider2D));
        upgrade.GetComponent<CircleCollider2D>().isTrigger = true;
        upgrade.GetComponent<CircleCollider2D>().radius = 1.5f;
        upgrade.GetComponent<UpgradeScript>().caption = Make("Caption", upgrade, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
        upgrade.GetComponent<UpgradeScript>().statPointSpritePrefab = Make("StatPoint", prefabs, typeof(SpriteRenderer));

        // The section templates share enemy prefabs: the graviton goes to three section kinds, and
        // the homebound enemy only to the lattice section.
        TestDistrict district = Make("District", prefabs, typeof(TestDistrict)).GetComponent<TestDistrict>();
        district.emptySectionPrefab = Make("EmptySection", prefabs, typeof(EmptySection)).GetComponent<EmptySection>();
        district.upgradeSectionPrefab = Make("UpgradeSection", prefabs, typeof(UpgradeSection)).GetComponent<UpgradeSection>();
        district.upgradeSectionPrefab.upgradePrefab = upgrade;
        district.seekerSectionPrefab = Make("SeekerSection", prefabs, typeof(SeekerSection)).GetComponent<SeekerSection>();
        district.seekerSectionPrefab.simpleSeekerEnemy4wayPrefab = seeker4;
        district.seekerSectionPrefab.simpleSeekerEnemy8wayPrefab = seeker8;
        district.dasherSectionPrefab = Make("DasherSection", prefabs, typeof(DasherSection)).GetComponent<DasherSection>();
        district.dasherSectionPrefab.simpleDasherEnemy4wayPrefab = dasher4;
        district.dasherSectionPrefab.simpleDasherEnemy8wayPrefab = dasher8;
        district.gravitonSectionPrefab = Make("GravitonSection", prefabs, typeof(GravitonSection)).GetComponent<GravitonSection>();
        district.gravitonSectionPrefab.gravitonEnemyPrefab = graviton;
        district.latticeSectionPrefab = Make("LatticeSection", prefabs, typeof(LatticeSection)).GetComponent<LatticeSection>();
        district.latticeSectionPrefab.homeboundEnemyPrefab = homebound;
        district.latticeSectionPrefab.gravitonEnemyPrefab = graviton;
        district.diagonalRainSectionPrefab = Make("DiagonalRainSection", prefabs, typeof(DiagonalRainSection)).GetComponent<DiagonalRainSection>();
        district.diagonalRainSectionPrefab.projectileEnemyPrefab = projectile;
        district.diagonalRainSectionPrefab.gravitonEnemyPrefab = graviton;
        // The background is the district's only child; its size is 120 by 120 world units, against
        // the 1-unit sprite.
        district.background = Make("Background", district.gameObject, typeof(SpriteRenderer), typeof(LoopWithCamera));
        district.background.GetComponent<SpriteRenderer>().sprite = blankSprite;
        district.background.GetComponent<SpriteRenderer>().size = new Vector2(120, 120);
        gameManager.testDistrictPrefab = district;

        // Activated last, so the Awake and OnEnable of everything under the root run only after
        // every reference has been wired; the prefab root is not under it and stays inactive.
        scene.SetActive(true);
        return gameManager;
    }

    /// <summary>
    /// RectTransform goes into the constructor so that a UI object has it in place of a plain
    /// Transform from the start. All other types are added after parenting, in the order given, and
    /// any SpriteRenderer gets the blank sprite.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        GameObject gameObject = new GameObject(name, components.Where(type => type == typeof(RectTransform)).ToArray());
        gameObject.transform.SetParent(parent.transform);
        foreach (Type type in components.Where(type => type != typeof(RectTransform)))
        {
            gameObject.AddComponent(type);
        }
        if (gameObject.GetComponent<SpriteRenderer>() != null)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = blankSprite;
        }
        return gameObject;
    }

    /// <summary>
    /// Places a UI control at a screen point. The size and pivot matter because Engine's touch hit
    /// test reads them to find the area the control covers.
    /// </summary>
    static T Control<T>(string name, GameObject parent, Vector2 position, Vector2 size, Vector2 pivot) where T : Component
    {
        GameObject control = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(T));
        control.transform.position = position;
        (control.transform as RectTransform).sizeDelta = size;
        (control.transform as RectTransform).pivot = pivot;
        return control.GetComponent<T>();
    }

    /// <summary>
    /// A moving, colliding, explosive body, as the player, the ball and every enemy are.
    /// </summary>
    static GameObject Body(string name, Type script, float radius)
    {
        GameObject body = Make(name, prefabs, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Explosive));
        // Null adds no script beyond the shared parts, which is how the player prefab is built.
        if (script != null)
        {
            body.AddComponent(script);
        }
        body.GetComponent<CircleCollider2D>().radius = radius;
        body.GetComponent<Explosive>().debrisPrefab = debrisPrefab;
        body.GetComponent<Explosive>().explosionPrefab = explosionPrefab;
        return body;
    }

    /// <summary>
    /// Returns the added script, typed, which is what the section template fields below take.
    /// </summary>
    static T Enemy<T>(string name) where T : Component
    {
        GameObject enemy = Body(name, typeof(T), 0.5f);
        enemy.tag = "Enemy";
        return enemy.GetComponent<T>();
    }

    /// <summary>
    /// 44100 samples at 44100 Hz on one channel make a one-second clip that is not streamed; its
    /// name is what a printed sound line shows.
    /// </summary>
    static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }
}
