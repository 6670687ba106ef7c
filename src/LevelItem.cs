/*
 * Object placed in the level editor. It holds per-prefab settings such as order, rotation, scaling
 * and speed limits, and tracks overlaps with other level items to show an intersection marker. It
 * also reports clicks that were not drags and pushes its speed to child Saw and AngularVelocity
 * components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (Collider))]
public class LevelItem : MonoBehaviour
{
    [SerializeField] private int _order;
    [SerializeField] private bool _isAspect;
    [SerializeField] private bool _isIntersectable;
    [SerializeField] private bool _isRotatable;
    [SerializeField] private bool _isScalable;
    [SerializeField] private bool _isStickmanZone;
    [SerializeField] private bool _isKinematic;
    [SerializeField] private int _defaultSpeed;
    [SerializeField] private int _maxSpeed;
    [SerializeField] private float _speedMultiplier;
    [SerializeField] private Transform _content;
    [SerializeField] private GameObject _intersectedSprite;
    [SerializeField] private bool _isAllowParticles;

    private bool _isIntersected;
    private Vector2 _startMousePosition;
    private bool _canClick;

    private readonly List<Collider> _collidersEnter = new List<Collider>();

    private void Awake()
    {
        Collider = GetComponent<Collider>();
        // Children start at the default speed, clamped to the allowed range.
        SetCurrentSpeed(DefaultSpeed);
    }

    private IEnumerator Start()
    {
        // Items that allow particles keep them; all others switch off every child particle system
        // once the first frame ends.
        if (_isAllowParticles)
            yield break;

        yield return new WaitForEndOfFrame();

        var particles = GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles)
            particle.gameObject.SetActive(false);
    }

    private void Update()
    {
        // More than 10 pixels of cursor travel since the press turns the click into a drag.
        if (_canClick && Vector2.Distance(Input.mousePosition, _startMousePosition) > 10)
            _canClick = false;

        // Destroyed colliders equal null and are dropped, since no trigger exit comes for them.
        _collidersEnter.RemoveAll(c => c == null);

        // The marker follows the overlap list once per frame rather than on each trigger call.
        IsIntersected = _collidersEnter.Count > 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Items marked intersectable track no overlaps.
        if (IsIntersectable)
            return;

        if (_collidersEnter.Contains(other))
            return;

        // Only colliders whose own object has a LevelItem count, each once.
        var levelItem = other.transform.GetComponent<LevelItem>();
        if (levelItem != null)
            _collidersEnter.Add(other);
    }

    private void OnTriggerExit(Collider other)
    {
        if (IsIntersectable)
            return;

        _collidersEnter.Remove(other);
    }

    public event System.Action<LevelItem> OnLevelItemClicked;

    private void OnMouseDown()
    {
        _canClick = true;
        _startMousePosition = Input.mousePosition;
    }

    private void OnMouseUpAsButton()
    {
        // Unity sends this only when the mouse is released over the same collider; _canClick
        // filters out drags.
        if (OnLevelItemClicked != null && _canClick)
            OnLevelItemClicked(this);
    }

    public void SetItem(Vector3 position, Vector3 rotation, Vector3 scale, int speed = 0)
    {
        transform.position = position;
        transform.eulerAngles = rotation;
        transform.localScale = scale;

        SetCurrentSpeed(speed);
        // The self-assignment reruns the setter so the marker matches the current state.
        IsIntersected = IsIntersected;
    }

    public int Order { get { return _order; } }
    public string Name { get { return name.Replace("(Clone)", string.Empty); } }
    public bool IsAspect { get { return _isAspect; } }
    public bool IsIntersectable { get { return _isIntersectable; } }

    public bool IsIntersected
    {
        get { return _isIntersected; }
        private set
        {
            _isIntersected = value;

            // Intersectable items never touch their marker.
            if (_isIntersectable)
                return;

            if (_isIntersected && !_intersectedSprite.activeSelf)
                _intersectedSprite.SetActive(true);
            else if (!_isIntersected && _intersectedSprite.activeSelf)
                _intersectedSprite.SetActive(false);
        }
    }

    public bool IsRotatable { get { return _isRotatable; } }
    public bool IsScalable { get { return _isScalable; } }
    public bool IsStickmanZone { get { return _isStickmanZone; } }
    public int DefaultSpeed { get { return _defaultSpeed; } }
    public int MaxSpeed { get { return _maxSpeed; } }
    public int CurrentSpeed { get; private set; }
    public Transform Content { get { return _content; } }
    public Collider Collider { get; private set; }
    public bool IsKinematic { get { return _isKinematic; } }

    public void SetCurrentSpeed(int speed)
    {
        // With max 5, 8 becomes 5 and -8 becomes -5; max 0 forces 0.
        CurrentSpeed = Mathf.Clamp(speed, -MaxSpeed, MaxSpeed);
        // GetComponentInChildren also finds a component on this object itself. Speed 3 with
        // multiplier 20 spins at 60.
        var saw = GetComponentInChildren<Saw>();
        if (saw != null)
            saw.RotateSpeed = CurrentSpeed * _speedMultiplier;

        var angularVelocity = GetComponentInChildren<AngularVelocity>();
        if (angularVelocity != null)
            angularVelocity.Velocity = CurrentSpeed * _speedMultiplier;
    }
}
