// Part of the start (stubs/Player), which plays the engine's part: the Menu scene, as its root scripts on GameObjects.
using System.Linq;
using ReplaySystem;
using UnityEngine;
using UnityEngine.UI;
using static Wiring;

public static partial class World
{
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
        var editorLock = Node("editorLock", main.transform);
        Set(main, "_editorLock", editorLock);
        Set(main, "_editorLockCoinsText", Child<Text>(editorLock.transform, "editorLockCoinsText"));
        Set(main, "_editorLockImage", Node("editorLockImage", editorLock.transform).transform);
        Set(main, "_showBack", false);
        Fill(main);
        options.gameObject.SetActive(false);

        var levels = Make<LevelsScreen>("LevelsScreen", manager.transform);
        var levelPanel = Make<LevelSelectPanel>("levelSelectPanel", levels.transform);
        Set(levelPanel, "_elementPrefab", Tile<LevelScrollElement>("LevelElement"));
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
        Set(customPanel, "_elementPrefab", Tile<CustomLevelScrollElement>("CustomLevelElement"));
        Set(custom, "_customeLevelSelectPanel", Fill(customPanel));
        Fill(custom);

        var replays = Make<ReplaysScreen>("ReplaysScreen", manager.transform);
        var replayPanel = Make<ReplaySelectPanel>("replaySelectPanel", replays.transform);
        var replayElement = new GameObject("ReplayElement", typeof(RectTransform));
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
        Get<Component>(manager, "_whiteBack").gameObject.SetActive(false);
    }

    /// <summary>A list tile prefab whose price and lock image sit on the lock, so a bought level shows no price.</summary>
    private static T Tile<T>(string name) where T : ScrollElement
    {
        var tile = new GameObject(name, typeof(RectTransform)).AddComponent<T>();
        Set(tile, "_text", Child<Text>(tile, "text"));
        var tileLock = Node("lock", tile.transform);
        Set(tile, "_lock", tileLock);
        Set(tile, "_lockImage", Child<Image>(tileLock.transform, "lockImage"));
        Set(tile, "_buyPrice", Child<Text>(tileLock.transform, "buyPrice"));
        return Host.MarkAsset(Fill(tile));
    }
}
