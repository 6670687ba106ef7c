/*
 * Offsets and scales an object each frame from how far the main camera has moved and zoomed since
 * Start, weighted by a strength in -1..1; the setter clamps to the same range as the inspector
 * slider. LateUpdate uses the origins cached in Start.
 */
using System;
using UnityEngine;

public class Parallax : MonoBehaviour
{
    [SerializeField, Range(-1f, 1f)] 
    private float _strength;
    
    [SerializeField] 
    private float _zCoeff;

    private Transform _transform;
    private Vector3   _originPosition;
    private Vector3   _originScale;
    private Camera    _camera;
    private float     _cameraOriginOrtho;
    private Vector3   _cameraOriginPosition;
    private float     _orthoDiff;
    private Vector3   _cameraPositionDiff;
    private Vector3   _newPosition;

    public float Strength
    {
        get => _strength;
        set => _strength = Mathf.Clamp(value, -1, 1);
    }

    public float ZCoeff
    {
        get => _zCoeff;
        set => _zCoeff = value;
    }

    private static float Lerp(float start, float end, float value)
    {
        return start + value * (end - start);
    }

    private void Start()
    {
        _transform = transform;
        _originPosition = _transform.position;
        _originScale = _transform.localScale;
        _camera = Camera.main;
        _cameraOriginOrtho = _camera.orthographicSize;
        _cameraOriginPosition = _camera.transform.position;
    }

    private void LateUpdate()
    {
        if (float.IsNaN(_camera.orthographicSize)) return;
        _orthoDiff = _camera.orthographicSize / _cameraOriginOrtho;
        _cameraPositionDiff = _camera.transform.position - _cameraOriginPosition;
        // At zoom ratio 1 this is the origin plus strength times the camera's movement: strength 1
        // moves with the camera and 0 stays put; the second term spreads the object away from the
        // camera as the zoom changes.
        _newPosition = _originPosition + _strength * (_cameraPositionDiff + (_orthoDiff - 1f) * (_originPosition + _strength * _cameraPositionDiff - _camera.transform.position));
        _newPosition.z = _originPosition.z + _strength * _zCoeff;
        _transform.position = _newPosition;
        // Scale runs from unchanged at strength 0 to the full zoom ratio at 1, so doubling the
        // orthographic size doubles the scale.
        _transform.localScale = _originScale * Lerp(1f, _orthoDiff, _strength);
    }
}
