// Part of the start (stubs/Player), which plays the engine's part: the Replay scene, as its root scripts on GameObjects.
using System.Linq;
using ReplaySystem;
using UnityEngine;
using UnityEngine.UI;
using static Wiring;

public static partial class World
{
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
}
