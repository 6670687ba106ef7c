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

    /// <summary>A scene whose root script records or plays a run: the following camera, the floor, the particles,
    /// and the root carrying the ReplayManager beside the script, so recorded paths start at the root.</summary>
    private static T RunScene<T>(string rootName) where T : MonoBehaviour
    {
        Fill(MainCamera().gameObject.AddComponent<CameraFollow>());
        var floor = Floor();
        Particles();
        var root = new GameObject(rootName);
        root.AddComponent<ReplayManager>();
        return Set(root.AddComponent<T>(), "_floor", floor.transform);
    }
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
