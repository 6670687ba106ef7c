/*
 * Smoothly moves an orthographic camera toward a target, widens its view as the target pulls
 * ahead, and adds a fading random shake. Each Update damps the position, adds the shake offset,
 * damps the orthographic size, and then rescales a vignette sprite to match. Awake records the
 * starting size, and every zoom value and vignette ratio is measured from it.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class CameraFollow : MonoBehaviour 
{
	[SerializeField] private Transform _target;
	[SerializeField] private bool _isFollowTarget;
	[SerializeField] private SpriteRenderer _vignette;
	[SerializeField] private float _time = 1;
	[SerializeField] private float _zoom = 0.1f;
	
	private Transform _transform;
	private Vector3 _velocity;
	private Vector3 _newPosition;
	
	private float _originOrtho;
	private float _newOrtho;
	private float _orthoVelocity;
	
	private Vector3 _vignetteScale;
	
	private float _shakeStrength;
	
	public Camera Camera { get; private set;}
	
	private void Awake()
	{
		_transform = transform;
		Camera = GetComponent<Camera>();
		
		_originOrtho = OrthoSize;
	}
	
	private void Start()
	{
		// The vignette is widened by this camera's aspect over baseAspect. A camera at exactly
		// baseAspect keeps its width; one at three quarters of it narrows the sprite to 75%.
		float baseAspect = 1.7777778f;
			
		_vignetteScale = _vignette.transform.localScale;
		_vignetteScale.x *= Camera.aspect / baseAspect;
		_vignette.transform.localScale = _vignetteScale;
	}

	private void Update()
	{
		if (_target == null)
			return;

		if (IsFollowTarget)
		{
			_newPosition = Vector3.SmoothDamp(_transform.position, _target.position, ref _velocity, _time); 
			_newPosition.z = _transform.position.z;
			
			// shake
			if ((_shakeStrength > 0) && (Time.timeScale > 0))
				_newPosition += new Vector3(Random.Range(-_shakeStrength, _shakeStrength), Random.Range(-_shakeStrength, _shakeStrength));
			
			_transform.position = _newPosition;
				
			// zoom
			float delta = ((Vector2)(_target.position - _newPosition)).magnitude;
			// The planar gap left between target and camera sets the wanted size: origin 5, _zoom
			// 0.1 and a gap of 2 give 6.
			_newOrtho = _originOrtho * (1 + delta * _zoom);
			OrthoSize = Mathf.SmoothDamp(OrthoSize, _newOrtho, ref _orthoVelocity, _time);
		}
		
		if (!float.IsNaN(OrthoSize))
		{
			// Scale follows size over starting size, so size 6 over origin 5 gives 1.2 times the
			// Start-time scale.
			_vignette.transform.localScale = _vignetteScale * (OrthoSize / _originOrtho);
		}
	}
	
	public bool IsFollowTarget
	{
		get { return _isFollowTarget; }
		set { _isFollowTarget = value; }
	}
	
	public float OrthoSize
	{
		get { return Camera.orthographicSize; }
		set { Camera.orthographicSize = value; }
	}
	
	public Transform Target { get { return _target; } set { _target = value; } }
	
	public void SetPositionToTarget()
	{
		if (_target == null)
			return;
		
		_newPosition = _target.position;
		_newPosition.z = _transform.position.z;
		_transform.position = _newPosition;
		
		OrthoSize = _originOrtho;
	}
	
	/// <summary>
	/// Тряска камеры. Нужно включить следование за целью (чтобы тряска работала, цель не обязательно должна существовать).
	/// </summary>
	/// <param name="duration">Длительность тряски в секундах.</param>
	/// <param name="strength">Сила тряски.</param>
	public void Shake(float duration, float strength)
	{
		StartCoroutine(ShakeCoroutine(duration, strength));
	}
	
	private IEnumerator ShakeCoroutine(float duration, float strength)
	{
		float time = 0;
		_shakeStrength = strength;
		
		while (time < duration)
		{
			yield return new WaitForEndOfFrame();
			// Strength falls linearly to zero over the duration; halfway through a 0.5 shake it is
			// 0.25.
			_shakeStrength = Mathf.Lerp(strength, 0, time / duration);
			time += Time.deltaTime;
		}

		_shakeStrength = 0;
	}
}
