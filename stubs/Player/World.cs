// Part of the start (stubs/Player), which plays the engine's part: the blank placeholder prefabs and sprites under
// the Resources paths the game loads, and the five scenes built as their root scripts on GameObjects. Nothing here
// is drawn; the shapes only carry the names, components and references the game's code reads.
using System.Linq;
using ReplaySystem;
using UnityEngine;
using UnityEngine.UI;
using static Wiring;

public static partial class World
{
    private static bool _registered;

    public static void Register()
    {
        if (_registered)
            return;
        _registered = true;
        using (Host.Building())
        {
            Menus();
            Levels();
            Actors();
            EditorItems();
        }
        Host.RegisterScene("First", () => Root<FirstScene>("FirstScene"));
        Host.RegisterScene("Menu", MenuScene);
        Host.RegisterScene("Game", GameScene);
        Host.RegisterScene("Replay", ReplayScene);
        Host.RegisterScene("LevelEditor", LevelEditorScene);
    }

    private static GameObject Node(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    private static T Shop<T>(T element, int price) where T : BaseShopElement => Set(element, "_price", price);

    /// <summary>A sprite-drawn ground with a box collider, coloured by App.SetLevelColors.</summary>
    private static Ground Ground(string name, Transform parent, Vector3 position, Vector3 scale)
    {
        var go = Node(name, parent, position);
        go.transform.localScale = scale;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider>();
        return go.AddComponent<Ground>();
    }

    // ---- menus and layers kept across scenes ----

    private static void Menus()
    {
        var music = Prefab<MusicManager>("MusicManager");
        Set(music, "_tracks", new[] { Blank.Clip("Track1", 4), Blank.Clip("Track2", 4), Blank.Clip("Track3", 4) });
        Host.RegisterResource("MusicManager", music);

        Host.RegisterResource("Loading", Prefab<Loading>("Loading"));

        var box = new GameObject("MessageBox").AddComponent<MessageBox>();
        var content = Node("content", box.transform).transform;
        Set(box, "_content", content);
        foreach (var button in new[] { "ok", "cancel", "additional" })
        {
            var b = Child<Button>(content, button + "Button");
            Set(box, "_" + button + "Button", b);
            Set(box, "_" + button + "ButtonText", b.GetComponentInChildren<Text>());
        }
        Host.MarkAsset(Fill(box));
        Host.RegisterResource("MessageBox", box);

        for (var i = 0; i < 3; i++)
            Host.RegisterResource("ParallaxElements/" + i, Blank.Sprite(i.ToString()));
    }

    private static T Get<T>(Component c, string field) => (T)Wiring.Get(c, field);
}

/// <summary>Blank art for the placeholders: a white sprite, a silent clip of some length.</summary>
public static class Blank
{
    public static Sprite Sprite(string name)
    {
        var sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    public static AudioClip Clip(string name, float seconds = 2f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
}

public static partial class World
{
    private static T Make<T>(string name, Transform parent = null) where T : Component => Node(name, parent).AddComponent<T>();

    private static Camera MainCamera()
    {
        var camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = 10;
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    private static SpriteRenderer Floor() => Make<SpriteRenderer>("floor");

    private static void MenuScene()
    {
        var follow = Fill(MainCamera().gameObject.AddComponent<CameraFollow>());
        var level = Node("level");
        Ground("ground", level.transform, new Vector3(0, -3, 0), new Vector3(60, 1, 1));
        Floor();
        Particles();
        var menu = Make<MainMenu>("MainMenu");
        var doll = Object.Instantiate(Resources.Load<Doll>("Dolls/" + DollName));
        var vehicle = Object.Instantiate(Resources.Load<Vehicle>("Vehicles/" + CarName));
        Set(menu, "_level", level.transform);
        Set(menu, "_doll", doll);
        Set(menu, "_vehicle", vehicle);
        Set(menu, "_props", new[] { Node("prop1", menu.transform), Node("prop2", menu.transform) });
        Fill(menu);

        var manager = Make<MenuScreensManager>("MenuScreens");
        var main = Make<MainScreen>("MainScreen", manager.transform);
        var options = Node("optionsButtons", main.transform).AddComponent<RectTransform>();
        Set(main, "_optionsButtonsTransform", options);
        foreach (var name in new[] { "sound", "slowmo", "statistics", "backup", "customization" })
            Set(main, "_" + name + "Button", Child<Button>(options, name + "Button"));
        Fill(main);
        options.gameObject.SetActive(false);

        var levels = Make<LevelsScreen>("LevelsScreen", manager.transform);
        var levelPanel = Make<LevelSelectPanel>("levelSelectPanel", levels.transform);
        Set(levelPanel, "_elementPrefab", Prefab<LevelScrollElement>("LevelElement"));
        var levelContent = Node("content", levelPanel.transform).AddComponent<RectTransform>();
        Set(levelPanel, "_content", levelContent);
        Set(levelPanel, "_comingSoon", Node("comingSoon", levelContent).AddComponent<RectTransform>());
        Set(levels, "_levelSelectPanel", Fill(levelPanel));
        Fill(levels);

        var custom = Make<CustomLevelsScreen>("CustomLevelsScreen", manager.transform);
        var customPanel = Make<CustomLevelSelectPanel>("customLevelSelectPanel", custom.transform);
        var customContent = Node("content", customPanel.transform).AddComponent<RectTransform>();
        Set(customPanel, "_content", customContent);
        Set(customPanel, "_newCustomlevelButton", Child<Button>(customContent, "newCustomLevelButton"));
        Set(custom, "_customeLevelSelectPanel", Fill(customPanel));
        Fill(custom);

        var replays = Make<ReplaysScreen>("ReplaysScreen", manager.transform);
        var replayPanel = Make<ReplaySelectPanel>("replaySelectPanel", replays.transform);
        var replayElement = new GameObject("ReplayElement");
        replayElement.AddComponent<Button>();
        Set(replayPanel, "_elementPrefab", Host.MarkAsset(Fill(replayElement.AddComponent<ReplayScrollElement>())));
        Set(replays, "_replaySelectPanel", Fill(replayPanel));
        Fill(replays);

        var statistics = Make<StatisticsScreen>("StatisticsScreen", manager.transform);
        var statItem = Child<Text>(statistics.transform, "statItem");
        Child<Text>(statItem.transform, "value");
        statItem.gameObject.SetActive(false);
        Set(statistics, "_statItem", statItem);
        Fill(statistics);

        var customization = Make<CustomizationScreen>("CustomizationScreen", manager.transform);
        var parallax = Node("parallax", customization.transform);
        for (var i = 0; i < 3; i++)
            Child<Image>(parallax.transform, "layer" + i);
        Set(customization, "_parallax", parallax.transform);
        Set(customization, "_level", level.transform);
        Fill(customization);

        Set(manager, "_screens", new BaseMenuScreen[] { main, levels, custom, replays, statistics, customization });
        Fill(manager);
    }

    private static void GameScene()
    {
        Fill(MainCamera().gameObject.AddComponent<CameraFollow>());
        var floor = Floor();
        Particles();
        var root = new GameObject("Game");
        root.AddComponent<ReplayManager>();
        var game = root.AddComponent<Game>();
        Set(game, "_floor", floor.transform);
        var back = Make<ParallaxBackGenerator>("backGenerator", root.transform);
        Set(game, "_backGenerator", Fill(back));
        back.gameObject.SetActive(false);
        Fill(game);
        Get<Component>(game, "_freeCoinsWindow").gameObject.SetActive(false);
    }

    private static void ReplayScene()
    {
        Fill(MainCamera().gameObject.AddComponent<CameraFollow>());
        var floor = Floor();
        Particles();
        var root = new GameObject("ReplayScene");
        root.AddComponent<ReplayManager>();
        var scene = root.AddComponent<global::ReplayScene>();
        Set(scene, "_floor", floor.transform);
        Fill(scene);
    }

    private static void LevelEditorScene()
    {
        var scroll = MainCamera().gameObject.AddComponent<CameraScrollAndZoom>();
        var canvas = Make<Canvas>("Canvas");
        canvas.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        Set(scroll, "_scrollZoneUI", Child<CameraScrollZoneUI>(canvas.transform, "scrollZone"));
        Fill(scroll);
        Set(scroll, "_scrollZoneCollider", null);

        var editor = Make<LevelEditor>("LevelEditor");
        var zone = EditorItem("StickmanZone", editor.transform, 0, false);
        Set(zone, "_isStickmanZone", true);
        Set(editor, "_stickmanZone", zone);
        Set(editor, "_grid", Make<SpriteRenderer>("grid"));

        var selected = Make<SelectedItemPanel>("selectedItemPanel", canvas.transform);
        var rotators = Node("rotators", selected.transform);
        Set(selected, "_rotators", rotators);
        foreach (var name in new[] { "rotator", "snapRotator" })
            Set(selected, "_" + name + "Button", Child<MyButton>(rotators.transform, name + "Button"));
        var scalers = Node("scalers", selected.transform);
        Set(selected, "_scalers", scalers);
        foreach (var dir in new[] { "R", "L", "U", "D" })
            Set(selected, "_scaler" + dir + "Button", Child<MyButton>(scalers.transform, "scaler" + dir + "Button"));
        Set(editor, "_selectedItemPanel", Fill(selected));

        var items = Make<LevelEditorItemPanel>("levelEditorItemPanel", canvas.transform);
        items.gameObject.AddComponent<RectTransform>();
        var icon = Child<LevelItemIcon>(items.transform, "itemIcon");
        icon.gameObject.SetActive(false);
        Set(items, "_item", icon);
        Set(editor, "_levelEditorItemPanel", Fill(items));

        var properties = Make<LevelEditorItemPropertiesPanel>("levelEditorItemPropertiesPanel", canvas.transform);
        properties.gameObject.AddComponent<RectTransform>();
        Set(editor, "_levelEditorItemPropertiesPanel", Fill(properties));

        var optionsPanel = Make<LevelEditorOptionsPanel>("levelEditorOptionsPanel", canvas.transform);
        Set(editor, "_levelEditorOptionsPanel", Fill(optionsPanel));
        optionsPanel.gameObject.SetActive(false);
        Set(editor, "_levelEditorOptionsButton", Child<Button>(canvas.transform, "levelEditorOptionsButton"));
        Fill(editor);
    }
}

public static partial class World
{
    public const string DollName = "Stickman", CarName = "Car";

    private static readonly string[] Parts =
        { "spine2", "spine1", "spine3", "head", "armLU", "armLL", "armRU", "armRL", "legLU", "legLL", "footL", "legRU", "legRL", "footR" };

    // Each part's joint partner (spine2 is the centre and has no joint) and its place in the standing pose.
    private static readonly string[] Joints =
        { null, "spine2", "spine2", "spine1", "spine1", "armLU", "spine1", "armRU", "spine3", "legLU", "legLL", "spine3", "legRU", "legRL" };

    private static readonly float[] Heights = { 0, 0.5f, -0.5f, 1.2f, 0.6f, 0, 0.6f, 0, -1, -1.8f, -2.4f, -1, -1.8f, -2.4f };

    private static void Actors()
    {
        foreach (var (name, price) in new[] { (DollName, 0), ("Robot", 80) })
        {
            var doll = Shop(new GameObject(name).AddComponent<Doll>(), price);
            var bodies = Parts.Select((p, i) => Body(p, doll.transform, new Vector3(0, Heights[i], 0), new Vector3(0.3f, 0.5f, 0.3f))).ToArray();
            for (var i = 0; i < Parts.Length; i++)
            {
                if (Joints[i] != null)
                    bodies[i].gameObject.AddComponent<HingeJoint>().connectedBody = bodies[System.Array.IndexOf(Parts, Joints[i])];
                var part = bodies[i].gameObject.AddComponent<DollPart>();
                bodies[i].drag = 2;
                if (Parts[i] == "head")
                    Set(part, "_isVital", true);
            }
            Set(doll, "_transformToFollow", bodies[0].transform);
            Set(doll, "_arrowEnd", Node("ArrowEnd", doll.transform, new Vector3(3, 3, 0)).transform);
            Host.RegisterResource("Dolls/" + name, doll);
        }
        Host.RegisterResource("Poses/NoVehicle/Stand", Pose("Stand"));
        Host.RegisterResource("Poses/NoVehicle/Dive", Pose("Dive", 30));

        Host.RegisterResource("Vehicles/None", Shop(new GameObject("None").AddComponent<Vehicle>(), 0));
        foreach (var (name, price) in new[] { (CarName, 0), ("Bike", 300) })
        {
            var vehicle = Shop(new GameObject(name).AddComponent<Vehicle>(), price);
            var body = Body("body", vehicle.transform, Vector3.zero, new Vector3(3, 1, 1));
            body.isKinematic = true;
            body.gameObject.AddComponent<VehiclePart>();
            foreach (var (wheel, x) in new[] { ("wheelBack", -1f), ("wheelFront", 1f) })
            {
                var w = Node(wheel, vehicle.transform, new Vector3(x, -0.6f, 0));
                w.AddComponent<SphereCollider>();
                w.AddComponent<HingeJoint>().connectedBody = body;
                w.GetComponent<HingeJoint>().breakForce = 5000;
                w.AddComponent<Rigidbody>().isKinematic = true;
                Set(w.AddComponent<VehicleWheel>(), "_torqueCoefficient", x < 0 ? 1f : 0f);
                w.AddComponent<ReplayElement2D>();
            }
            var engine = Make<EngineAudio>("engineAudio", vehicle.transform);
            engine.AudioSource.clip = Blank.Clip("engine");
            Set(vehicle, "_engineAudio", engine);
            vehicle.gameObject.AddComponent<VehicleReplayElement>();
            Host.RegisterResource("Vehicles/" + name, vehicle);
            var pose = Pose("Sit", 60);
            Set(pose, "_holders", new[] { new DollPose.Holder { Part = "spine3", Body = "body" } });
            Host.RegisterResource("Poses/" + name + "/Sit", pose);
        }

        Host.RegisterResource("Props/None", Shop(new GameObject("None").AddComponent<Prop>(), 0));
        var crate = Shop(new GameObject("Crate").AddComponent<Prop>(), 0);
        Body("crate", crate.transform, Vector3.zero, Vector3.one);
        Host.RegisterResource("Props/Crate", crate);
        var tnt = Shop(new GameObject("TNT").AddComponent<Prop>(), 50);
        Body("tnt", tnt.transform, Vector3.zero, Vector3.one).gameObject.AddComponent<Bomb>();
        Host.RegisterResource("Props/TNT", tnt);
    }

    /// <summary>A recorded body: sprite, box collider, rigidbody and replay element.</summary>
    private static Rigidbody Body(string name, Transform parent, Vector3 position, Vector3 scale)
    {
        var go = Node(name, parent, position);
        go.transform.localScale = scale;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<ReplayElement2D>();
        return go.AddComponent<Rigidbody>();
    }

    private static DollPose Pose(string name, float lean = 0)
    {
        var pose = new GameObject(name).AddComponent<DollPose>();
        for (var i = 0; i < Parts.Length; i++)
            Node(Parts[i], pose.transform, new Vector3(0, Heights[i], 0)).transform.localEulerAngles = new Vector3(0, 0, lean);
        return pose;
    }

    private static void Particles()
    {
        foreach (var name in new[] { "Dust", "WheelDust", "Crash", "FireWorks" })
            Make<ParticleSystem>(name).gameObject.AddComponent<ParticleElement>();
    }

    private static void Levels()
    {
        foreach (var (name, price) in new[] { ("Level1", 0), ("Level2", 100), ("Level3", 5000) })
        {
            var level = Shop(new GameObject(name).AddComponent<Level>(), price);
            Set(level, "_cameraPropsPosition", new Vector2(6, 0));
            Ground("ground", level.transform, new Vector3(0, -3, 0), new Vector3(80, 1, 1));
            Ground("bumper", level.transform, new Vector3(20, 0, 0), new Vector3(1, 6, 1)).gameObject.AddComponent<Bouncy>();
            for (var i = 0; i < 2; i++)
            {
                var placeholder = Node("placeholder" + i, level.transform, new Vector3(5 + 5 * i, -2, 0));
                placeholder.AddComponent<SpriteRenderer>();
                placeholder.AddComponent<BoxCollider>();
                placeholder.AddComponent<PropPlaceholder>();
            }
            Saw(level.transform, new Vector3(12, -2, 0));
            var spawner = Make<Spawner>("spawner", level.transform);
            spawner.transform.localPosition = new Vector3(8, 10, 0);
            var falling = Host.MarkAsset(Body("rock", null, Vector3.zero, Vector3.one));
            Set(spawner, "_prefabs", new[] { falling });
            Set(spawner, "_amount", 3);
            Host.RegisterResource("Levels/" + name, level);
            Host.RegisterResource("LevelIcons/" + name, Blank.Sprite(name));
        }
    }

    private static Saw Saw(Transform parent, Vector3 position)
    {
        var saw = Node("saw", parent, position);
        saw.AddComponent<SphereCollider>();
        var audio = Make<TimeScaleDependedAudio>("audio", saw.transform);
        var component = saw.AddComponent<Saw>();
        Set(component, "_rotate", Node("blade", saw.transform).transform);
        Set(component, "_audio", audio);
        return Fill(component);
    }

    private static void EditorItems()
    {
        var order = 0;
        foreach (var name in new[] { "Block", "Saw", "Crate" })
        {
            var item = EditorItem(name, null, order++, name != "Crate");
            var content = Get<Transform>(item, "_content");
            if (name == "Block")
                Ground("block", content, Vector3.zero, Vector3.one);
            else if (name == "Saw")
            {
                Saw(content, Vector3.zero);
                Set(item, "_maxSpeed", 10);
                Set(item, "_defaultSpeed", 5);
                Set(item, "_speedMultiplier", -120f);
            }
            else
                Body("crate", content, Vector3.zero, Vector3.one);
            Host.RegisterResource("LevelEditorItems/" + name, item);
            Host.RegisterResource("LevelEditorItemsIcons/" + name, Blank.Sprite(name));
        }
    }

    /// <summary>An editor item: its level content, the intersection marker, handles allowed.</summary>
    private static LevelItem EditorItem(string name, Transform parent, int order, bool kinematic)
    {
        var item = Make<LevelItem>(name, parent);
        Set(item, "_order", order);
        Set(item, "_isRotatable", true);
        Set(item, "_isScalable", true);
        Set(item, "_isKinematic", kinematic);
        Set(item, "_content", Node(name.ToLowerInvariant(), item.transform).transform);
        var marker = Node("intersected", item.transform);
        marker.SetActive(false);
        Set(item, "_intersectedSprite", marker);
        return item;
    }
}
