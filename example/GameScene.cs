using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the engine's scene and prefab assets hold: the game's objects with their
/// fields filled, then awakens them. Art and sound are blank placeholders.
/// </summary>
public static class GameScene
{
    const float LandLength = 40f, LandWidth = 8f, LastLandLength = 60f;

    public static void Build(int seed)
    {
        Engine.Reset(seed);

        var manager = new GameObject("GameManager", typeof(GDataBank), typeof(GGameManager), typeof(GPlayerSpawner),
            typeof(GStageMaker), typeof(GSoundController), typeof(AudioSource));
        var maps = new GameObject("Maps");
        manager.GetComponent<GGameManager>().mapsFolder = maps.transform;
        manager.GetComponent<GPlayerSpawner>().playerPrefab = MakePlayer();
        BuildSounds(manager);
        BuildStageMaker(manager.GetComponent<GStageMaker>(), maps.transform);
        BuildCameraRig();
        BuildCanvas();

        Engine.StartScene();
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Prefab(GameObject go)
    {
        Engine.MakePrefab(go);
        return go;
    }

    static void BuildSounds(GameObject manager)
    {
        var sound = manager.GetComponent<GSoundController>();
        AudioSource Source(string name)
        {
            var source = Child(manager, name, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
            source.clip = AudioClip.Create(name, 1f);
            return source;
        }
        sound.flyingTallyUpStartSound = Source("flyingTallyUpStartSound");
        sound.flyingTallyUpFinishSound = Source("flyingTallyUpFinishSound");
        sound.stageStackClearSound = Source("stageStackClearSound");
        sound.stageClearSound = Source("stageClearSound");
        sound.flyingSphereSound = Source("flyingSphereSound");
        sound.dieSound = Source("dieSound");
        sound.landingSound = Source("landingSound");
        sound.inGameStartSound = Source("inGameStartSound");
        sound.combo1 = Source("combo1");
        sound.combo2 = Source("combo2");
        sound.combo3 = Source("combo3");
        sound.bouncySound = Source("bouncySound");
        sound.breakSound = Source("breakSound");
        sound.boostingSound = Source("boostingSound");
        sound.pinAndPinSound = new[] { Source("pinAndPinSound1"), Source("pinAndPinSound2") };
        sound.pinAndSphereSound = new[] { Source("pinAndSphereSound1"), Source("pinAndSphereSound2") };
        sound.audioPlayer = Prefab(new GameObject("AudioPlayer", typeof(AudioSource))).GetComponent<AudioSource>();
        sound.backgroundMusic = new[] { AudioClip.Create("music1", 4f), AudioClip.Create("music2", 4f), AudioClip.Create("music3", 4f) };
    }

    static GameObject MakePlayer()
    {
        var player = new GameObject("Player", typeof(SphereCollider), typeof(Rigidbody), typeof(GPlayerMover)) { tag = "Player" };
        player.GetComponent<SphereCollider>().radius = 1f;
        player.GetComponent<Rigidbody>().mass = 10f;
        player.GetComponent<Rigidbody>().isKinematic = true;
        var mover = player.GetComponent<GPlayerMover>();
        mover.gravityScale = 3f;
        mover.perfectEffect = new ParticleSystem[3];
        for (int i = 0; i < 3; i++)
            mover.perfectEffect[i] = Child(player, "PerfectEffect" + (i + 1), Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        mover.landingEffect = Child(player, "LandingEffect", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        return Prefab(player);
    }

    static GameObject MakeLand(string name, int type, float length, Action<LandInformation> settings)
    {
        var land = new GameObject(name, typeof(BoxCollider), typeof(LandInformation)) { tag = "Land" };
        land.GetComponent<BoxCollider>().size = new Vector3(LandWidth, 2, length);
        var info = land.GetComponent<LandInformation>();
        info.thisType = type;
        info.boosterEnablePercent = 0;
        settings(info);
        return land;
    }

    static GameObject Trigger(GameObject parent, string name, Vector3 localCenter, Vector3 size, string tag, Type script)
    {
        var zone = Child(parent, name, localCenter, typeof(BoxCollider), script);
        zone.tag = tag;
        zone.GetComponent<BoxCollider>().size = size;
        zone.GetComponent<BoxCollider>().isTrigger = true;
        return zone;
    }

    // A course land: a fall zone below it, sized by DieCollider once MapMake gives it the length.
    static GameObject CourseLand(string name, int type, Action<LandInformation> settings)
    {
        var land = MakeLand(name, type, LandLength, settings);
        Trigger(land, "FallZone", Vector3.zero, new Vector3(1, 1, 1), "Untagged", typeof(DieCollider));
        return land;
    }

    static void BuildStageMaker(GStageMaker maker, Transform maps)
    {
        maker.landParent = maps;
        maker.backgroundObjectParent = maps;
        maker.prefabList = new List<int>();
        maker.backgroundDistance = 8;
        maker.centerDistance = 12;
        maker.shortSpectrum_RandomMinY_nextLandY = 2;
        maker.shortSpectrum_RandomMaxY_nextLandY = 5;
        maker.normalSpectrum_RandomMinY_nextLandY = 9;
        maker.normalSpectrum_RandomMaxY_nextLandY = 14;
        maker.deepSpectrum_RandomMinY_nextLandY = 14;
        maker.deepSpectrum_RandomMaxY_nextLandY = 18;
        maker.deepSpectrumPercent = 20;

        maker.startLandPrefab = Prefab(MakeLand("StartLand", 0, LandLength, info => { }));

        var plain = CourseLand("PlainLand", 0, info =>
        {
            info.randomX = 2; info.nextLandZ = 24; info.perfectZone = true; info.perfectGap = 1.5f;
            info.warigariEnable = true; info.boosterEnablePercent = 10;
        });
        var trampoline = CourseLand("TrampolineLand", 1, info => { info.randomX = 1; info.nextLandZ = 10; info.EnableFlyingtime = true; });
        var boost = CourseLand("BoostLand", 5, info => { info.nextLandZ = 54; info.EnableFlyingtime = true; });
        Trigger(boost, "JumpZone", new Vector3(0, 1, LandLength / 2 + 2.6f), new Vector3(LandWidth, 8, 2.8f), "Untagged", typeof(Jump));
        var bumper = CourseLand("BumperLand", 2, info => { info.nextLandZ = 64; });
        var gatter = CourseLand("GatterLand", 4, info => { info.nextLandZ = 24; info.makeAmount = 2; });
        Trigger(gatter, "GatterZone", new Vector3(0, 2, 0), new Vector3(LandWidth, 3, LandLength), "Untagged", typeof(OnTriggerGatter));
        maker.landPrefab = new[] { Prefab(plain), Prefab(trampoline), Prefab(gatter), Prefab(bumper), Prefab(boost) };

        maker.backgroundPrefab = new[] { Prefab(new GameObject("Scenery1")), Prefab(new GameObject("Scenery2")) };
        maker.lastLandPrefab = Prefab(MakeLastLand());
        maker.pinGroup_lastLand = new[] { Prefab(MakePins()) };

        var booster = new GameObject("Booster", typeof(SpriteRenderer));
        booster.GetComponent<SpriteRenderer>().sprite = Sprite.Create("booster", new Vector3(1, 1, 0));
        booster.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        // Lying flat, the zone's local z points down, so a centre at -1 lifts it over the land.
        Trigger(booster, "BoosterZone", new Vector3(0, 0, -1), new Vector3(1, 0.3f, 3), "BoosterZone", typeof(BoosterZone));
        maker.boostPrefab = Prefab(booster);

        var perfect = new GameObject("PerfectSprite", typeof(SpriteRenderer));
        perfect.GetComponent<SpriteRenderer>().sprite = Sprite.Create("perfect", new Vector3(1, 1, 0));
        maker.perfectSprite = Prefab(perfect);
    }

    // Built turned as it is placed (180 degrees about y), so a world offset dz from the near edge
    // is local z = L/2 - dz.
    static GameObject MakeLastLand()
    {
        var land = MakeLand("LastLand", 3, LastLandLength, info => info.isLastLand = true);
        Vector3 At(float dz, float y) => new Vector3(0, y, LastLandLength / 2 - dz);
        Trigger(land, "CameraChangeZone", At(-0.5f, 20), new Vector3(20, 40, 5), "Untagged", typeof(CameraChangeZone));
        Trigger(land, "CameraStopZone", At(-0.5f, 20), new Vector3(20, 40, 5), "Untagged", typeof(CameraStopZone));
        Trigger(land, "NextStageZone", At(32, 20), new Vector3(20, 40, 56), "Untagged", typeof(NextStageZone));
        land.GetComponent<LandInformation>().pinGroupSpawnPoint = Child(land, "PinGroupSpawnPoint", At(4.2f, 1.6f));
        var pinText = Child(land, "PinScoreText", At(20, 8), typeof(TextMeshPro));
        pinText.tag = "PinScoreText";
        pinText.GetComponent<TextMeshPro>().fontSize = 20;
        return land;
    }

    static GameObject MakePins()
    {
        var group = new GameObject("PinGroup") { tag = "PinParent" };
        // A triangle of six, its point towards the arriving ball.
        float[,] spots = { { 0, 0 }, { -0.6f, 1.1f }, { 0.6f, 1.1f }, { -1.2f, 2.2f }, { 0, 2.2f }, { 1.2f, 2.2f } };
        for (int i = 0; i < spots.GetLength(0); i++)
        {
            var pin = Child(group, "Pin" + (i + 1), new Vector3(spots[i, 0], 0, spots[i, 1]), typeof(SphereCollider), typeof(Rigidbody), typeof(BowlingPinInfo));
            pin.tag = "Pin";
            pin.GetComponent<SphereCollider>().radius = 0.5f;
        }
        return group;
    }

    static void BuildCameraRig()
    {
        var rig = new GameObject("CameraRig", typeof(GCameraController));
        var controller = rig.GetComponent<GCameraController>();
        var main = Child(rig, "Main Camera", new Vector3(0, 6, -14), typeof(Camera), typeof(MainCameraFix));
        main.tag = "MainCamera";
        main.transform.localRotation = Quaternion.Euler(new Vector3(15, 0, 0));
        main.GetComponent<Camera>().fieldOfView = 80;
        main.GetComponent<MainCameraFix>().cameraMoveRange = 0.5f;
        main.GetComponent<MainCameraFix>().cameraLerpAmount = 0.1f;
        // Far to the side of the course, so nothing rolls into the swipe plate.
        var rayCamera = Child(rig, "RayCamera", new Vector3(500, 0, 0), typeof(Camera));
        var plate = Child(rayCamera, "SwipePlate", new Vector3(0, 0, 5), typeof(BoxCollider));
        plate.tag = "SwipePlate";
        plate.GetComponent<BoxCollider>().size = new Vector3(100, 100, 0.1f);
        controller.RayCamera = rayCamera.GetComponent<Camera>();
        controller.downParticle = Child(rig, "DownParticle", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        controller.strikeParticle = new[]
        {
            Child(rig, "StrikeParticle1", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
            Child(rig, "StrikeParticle2", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>()
        };
        controller.swipeSensitivitiy = 4f;
        controller.inGameMin = -7f;
        controller.inGameMax = 7f;
        controller.cameraMoveSpeed = 2f;
    }

    static T UI<T>(GameObject parent, string name, bool shown = true) where T : Component
    {
        var go = Child(parent, name, Vector3.zero, typeof(RectTransform), typeof(T));
        go.SetActive(shown);
        return go.GetComponent<T>();
    }

    static TextMeshProUGUI Text(GameObject parent, string name, string text, bool shown = true)
    {
        var t = UI<TextMeshProUGUI>(parent, name, shown);
        t.SetText(text);
        return t;
    }

    static void BuildCanvas()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler),
            typeof(ResolutionManager), typeof(GUiController), typeof(ProgressBar));
        var resolution = canvas.GetComponent<ResolutionManager>();
        resolution.targetWidth = 1080;
        resolution.targetHeight = 1920;
        resolution.canvasScaler = canvas.GetComponent<CanvasScaler>();
        canvas.GetComponent<ProgressBar>().fillProduct = UI<Image>(canvas, "ProgressFill");

        var ui = canvas.GetComponent<GUiController>();
        ui.thisUICanvas = canvas.GetComponent<Canvas>();
        ui.Image_Title = UI<Image>(canvas, "Title");
        ui.tutorialBar = UI<Image>(canvas, "Tutorial");
        ui.Image_BestScore = UI<Image>(canvas, "BestScoreImage");
        ui.text_BestScore = Text(canvas, "BestScore", "0");
        ui.text_Score = Text(canvas, "Score", "0", false);
        ui.scroeIs = Text(canvas, "ScoreIs", "SCORE", false);
        ui.text_Stage = Text(canvas, "Stage", "STAGE");
        ui.text_FlyingScore = Text(canvas, "FlyingScore", "", false);
        ui.blackPan = UI<Image>(canvas, "BlackPan", false);
        ui.whitePan = UI<Image>(canvas, "WhitePan", false);
        // The message template is in the scene but clear; each copy is made opaque.
        ui.text_Message = Text(canvas, "Message", "");
        ui.text_Message.color = new Color(1, 1, 1, 0);
        ui.button_Restart = Child(canvas, "RestartButton", Vector3.zero, typeof(RectTransform), typeof(Image));
        ui.button_Restart.SetActive(false);
        ui.progressBar = UI<Slider>(canvas, "ProgressSlider", false);
        ui.messageBowl_inCanvas = Child(canvas, "MessageBowl", Vector3.zero, typeof(RectTransform)).transform;

        var bar = UI<StageBar>(canvas, "StageBar");
        bar.stageStackRects = new Image[5];
        for (int i = 0; i < 5; i++) bar.stageStackRects[i] = UI<Image>(bar.gameObject, "StageSlot" + (i + 1));
        bar.text_presentStage = Text(bar.gameObject, "PresentStage", "");
        bar.text_nextStage = Text(bar.gameObject, "NextStage", "");
        bar.fillStatus_small = Sprite.Create("fillStatus_small", new Vector3(40, 40, 0));
        bar.emptyStatus_small = Sprite.Create("emptyStatus_small", new Vector3(40, 40, 0));
        bar.fillStatus_large = Sprite.Create("fillStatus_large", new Vector3(60, 60, 0));
        bar.emptyStatus_large = Sprite.Create("emptyStatus_large", new Vector3(60, 60, 0));
        ui.stageBar = bar;

        ui.backgroundMap = new Material { name = "BackgroundMap" };
        ui.bodyMaterial = new Material { name = "Body" };
        ui.bacgroundMapColor = new[] { new Color32(120, 200, 255, 255), new Color32(255, 190, 120, 255), new Color32(170, 255, 170, 255) };
        ui.landBodyColorReal = new[] { new Color32(40, 90, 200, 255), new Color32(200, 90, 40, 255), new Color32(40, 160, 60, 255) };
        ui.fogAndCameraColor = new[] { new Color32(200, 230, 255, 255), new Color32(255, 230, 200, 255), new Color32(220, 255, 220, 255) };
    }
}
