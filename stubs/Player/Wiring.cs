// Part of the start (stubs/Player), which plays the engine's part: it fills a script's empty [SerializeField]
// references as a scene file would hold them — with the scene's existing object of that type, or with a blank
// placeholder child of the declared type named after the field. No scene files are written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Wiring
{
    private static readonly Assembly GameAssembly = typeof(App).Assembly;

    /// <summary>A root object carrying a script, its references filled.</summary>
    public static T Root<T>(string name) where T : Component => Fill(new GameObject(name).AddComponent<T>());

    /// <summary>A child object carrying a component, its references filled.</summary>
    public static T Child<T>(Component parent, string name) where T : Component => (T)Child(parent, name, typeof(T));

    public static Component Child(Component parent, string name, Type type)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return Fill(Add(go, type));
    }

    /// <summary>A prefab that is not part of the scene (Instantiate makes the copies).</summary>
    public static T Prefab<T>(string name) where T : Component => Host.MarkAsset(Fill(Add(new GameObject(name), typeof(T)) as T));

    private static Component Add(GameObject go, Type type)
    {
        var c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
        if (c is UnityEngine.EventSystems.UIBehaviour || c.GetComponent<Selectable>() != null)
            go.AddComponent<RectTransform>();
        return c;
    }

    /// <summary>Buttons carry a caption, as the game's button prefabs do.</summary>
    private static T Caption<T>(T c) where T : Component
    {
        if (c.GetComponent<Button>() != null && c.GetComponentInChildren<Text>(true) == null)
        {
            var caption = new GameObject("Text").AddComponent<Text>();
            caption.transform.SetParent(c.transform, false);
            caption.text = c.name;
        }
        return c;
    }

    public static T Fill<T>(T component, int depth = 0) where T : Component
    {
        if (depth > 6)
            return Caption(component);
        foreach (var f in Fields(component.GetType()))
        {
            var value = f.GetValue(component);
            var type = f.FieldType;
            if (type.IsArray && value == null)
                f.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value == null)
                f.SetValue(component, Activator.CreateInstance(type));
            if (value is Object o && o != null || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
                continue;
            var name = f.Name.TrimStart('_');
            if (type == typeof(Sprite))
                f.SetValue(component, Blank.Sprite(name));
            else if (type == typeof(AudioClip))
                f.SetValue(component, Blank.Clip(name));
            else if (type == typeof(GameObject))
                f.SetValue(component, Child(component, name, typeof(Transform)).gameObject);
            else if (typeof(Component).IsAssignableFrom(type))
                f.SetValue(component, Existing(type) ?? NewPart(component, name, type, f.Name.EndsWith("Prefab"), depth));
        }
        return Caption(component);
    }

    private static Component NewPart(Component owner, string name, Type type, bool prefab, int depth)
    {
        var go = new GameObject(name);
        if (prefab)
            Host.MarkAsset(go);
        else
            go.transform.SetParent(owner.transform, false);
        return Fill(Add(go, type), depth + 1);
    }

    /// <summary>The scene's own root object of a game script type or a camera, when there is one.</summary>
    private static Component Existing(Type type)
    {
        if (type.Assembly != GameAssembly && type != typeof(Camera))
            return null;
        return Object.FindObjectsOfType(type).OfType<Component>().FirstOrDefault(c => c.GetType() == type && c.transform.parent == null);
    }

    private static IEnumerable<FieldInfo> Fields(Type type)
    {
        for (var t = type; t != null && t.Assembly == GameAssembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)
                    yield return f;
    }

    /// <summary>Sets a field by name, for the few specifics a scene needs.</summary>
    public static T Set<T>(T component, string field, object value) where T : Component
    {
        for (var t = component.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f == null)
                continue;
            f.SetValue(component, value);
            return component;
        }
        throw new MissingFieldException(component.GetType().Name, field);
    }

    public static object Get(Component component, string field)
    {
        for (var t = component.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
                return f.GetValue(component);
        }
        throw new MissingFieldException(component.GetType().Name, field);
    }
}
