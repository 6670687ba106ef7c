// Part of the start (stubs/Player), which plays the engine's part: the Game scene, the levels, dolls, poses, vehicles, props and particles.
using System.Linq;
using ReplaySystem;
using UnityEngine;
using UnityEngine.UI;
using static Wiring;

public static partial class World
{
    private static void GameScene()
    {
        var game = RunScene<Game>("Game");
        var back = Make<ParallaxBackGenerator>("backGenerator", game.transform);
        Set(game, "_backGenerator", Fill(back));
        back.gameObject.SetActive(false);
        Fill(game);
        Get<Component>(game, "_freeCoinsWindow").gameObject.SetActive(false);
    }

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
            Set(vehicle, "_addDollHoldersBreakForce", 500);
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
}
