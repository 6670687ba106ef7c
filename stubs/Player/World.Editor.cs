// Part of the start (stubs/Player), which plays the engine's part: the LevelEditor scene and the editor's items.
using System.Linq;
using ReplaySystem;
using UnityEngine;
using UnityEngine.UI;
using static Wiring;

public static partial class World
{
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
        var slider = Child<Slider>(properties.transform, "slider");
        Set(properties, "_slider", slider);
        Set(properties, "_sliderText", Child<Text>(slider, "sliderText"));
        Set(editor, "_levelEditorItemPropertiesPanel", Fill(properties));

        var optionsPanel = Make<LevelEditorOptionsPanel>("levelEditorOptionsPanel", canvas.transform);
        Set(editor, "_levelEditorOptionsPanel", Fill(optionsPanel));
        optionsPanel.gameObject.SetActive(false);
        Set(editor, "_levelEditorOptionsButton", Child<Button>(canvas.transform, "levelEditorOptionsButton"));
        Fill(editor);
    }
    private static void EditorItems()
    {
        var order = 0;
        foreach (var name in new[] { "Block", "Saw", "Crate" })
        {
            var item = EditorItem(name, null, order++, name != "Crate");
            // Above the smallest size the scale handles accept, as the game's item prefabs are.
            item.transform.localScale = new Vector3(2, 2, 1);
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
