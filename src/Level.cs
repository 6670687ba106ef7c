/*
 * Level prefab that collects its prop placeholders and spawners on Awake and numbers each
 * placeholder by its index. It relays placeholder clicks through an event and spawns its content
 * either fresh or from recorded ids for a replay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level : BaseShopElement
{
    /// <summary>
    /// Static, so all levels share it: one id array per spawner, in spawner order.
    /// </summary>
    public static List<int[]> SpawnIds = new List<int[]>();
    [SerializeField] private Vector2 _cameraPropsPosition;
    [SerializeField] private float _cameraPropsOrtho = 5f;

    public event Action<PropPlaceholder> PropPlaceholderClick;

    private void Awake()
    {
        // Instantiated copies carry a "(Clone)" suffix, which is removed here.
        Name = name.Replace("(Clone)", string.Empty);
        PropPlaceholders = GetComponentsInChildren<PropPlaceholder>();
        Spawners = GetComponentsInChildren<Spawner>();

        for (var i = 0; i < PropPlaceholders.Length; i++)
            PropPlaceholders[i].Init(this, i);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        // Outlines the props camera view as a square whose side is twice the ortho size, e.g. 10
        // for 5.
        Gizmos.DrawWireCube(_cameraPropsPosition, Vector2.one * _cameraPropsOrtho * 2f);
    }

    public string Name { get; private set; }
    public PropPlaceholder[] PropPlaceholders { get; private set; }
    public Spawner[] Spawners { get; private set; }
    public Vector2 CameraPropsPosition { get { return _cameraPropsPosition; } }
    public float CameraPropsOrtho { get { return _cameraPropsOrtho; } }

    public void SetPropPlaceholdersVisibility(bool isVisible)
    {
        for (var i = 0; i < PropPlaceholders.Length; i++)
        {
            if (isVisible)
                PropPlaceholders[i].Show();
            else
                PropPlaceholders[i].Hide();
        }
    }

    public void PerformPropPlaceholderClick(PropPlaceholder propPlaceholder)
    {
        if (PropPlaceholderClick != null)
            PropPlaceholderClick(propPlaceholder);
    }

    public void Spawn()
    {
        SpawnIds.Clear();
        for (var i = 0; i < Spawners.Length; i++)
            SpawnIds.Add(Spawners[i].Spawn());
    }

    public void SpawnForReplay(List<int[]> spawnIds)
    {
        if (spawnIds == null)
            return;

        // The given list must hold an entry for each spawner, matched by index.
        SpawnIds = spawnIds;
        for (var i = 0; i < Spawners.Length; i++)
            Spawners[i].SpawnForReplay(SpawnIds[i]);
    }
}
