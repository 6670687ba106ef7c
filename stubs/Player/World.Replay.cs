// Part of the start (stubs/Player), which plays the engine's part: the Replay scene, as its root scripts on GameObjects.
using static Wiring;

public static partial class World
{
    private static void ReplayScene() => Fill(RunScene<global::ReplayScene>("ReplayScene"));
}
