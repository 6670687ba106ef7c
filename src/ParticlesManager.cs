using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Finds the scene's particle elements by name, in any letter case ("dust" finds "Dust").
/// </summary>
public static class ParticlesManager
{
    private static readonly Dictionary<string, ParticleElement> _elements = new Dictionary<string, ParticleElement>();

    /// <summary>
    /// Null when the active scene has no element of that name. A cached element destroyed with its
    /// scene is looked up again.
    /// </summary>
    public static ParticleElement Get(string name)
    {
        var key = name.ToLowerInvariant();
        ParticleElement element;
        if (_elements.TryGetValue(key, out element) && element != null)
            return element;

        foreach (var e in Object.FindObjectsOfType<ParticleElement>())
        {
            if (string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase))
            {
                _elements[key] = e;
                return e;
            }
        }
        return null;
    }
}
