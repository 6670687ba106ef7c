/*
 * Pans the camera by mouse or touch drag and zooms it by wheel, keys or a two-finger pinch,
 * keeping the world point under the cursor fixed while zooming. Update runs in a fixed order: it
 * clears the moving flag, applies zoom, reads the cursor in world space, and handles pinch and
 * press. It then pans by the gap between the last and current world cursor positions, clamped to
 * ScrollArea. Zoom sets the moving flag, which lets zoom-to-cursor reuse the pan step. Releasing
 * after a drag starts an inertia coroutine.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Скроллинг \ зум с помощью мыши (или тачскрина), колесика мыши и кнопок.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraScrollAndZoom : MonoBehaviour 
{
	// скроллинг
	
	[SerializeField] private float _scrollZ;
	/// <summary>
	/// The pointer must move this many screen pixels from the press before dragging starts, so taps
	/// do not pan.
	/// </summary>
	[SerializeField] private float _scrollThreshold = 10;
	[SerializeField] private Rect _scrollArea = new Rect(-50, -50, 100, 100);
	[SerializeField] private bool _inertia;
	[SerializeField] private float _inertiaRate = 1;
	// зум
	[SerializeField] private CameraZoomType _zoomType;
	[SerializeField] private bool _isZoomToCursor = true;
	[SerializeField] private bool _isZoomByMouseWheel = true;
	[SerializeField] private KeyCode _zoomInKey;
	[SerializeField] private KeyCode _zoomOutKey;
	[SerializeField] private float _minZoom = 1;
	[SerializeField] private float _maxZoom = 100;
	[SerializeField] private float _mouseWheelZoomSpeed = 1;
	[SerializeField] private float _keysZoomSpeed = 10;
	[SerializeField] private float _touchesZoomSpeed = 1;
	[SerializeField] private bool _isLinearZoomSpeed;
	[SerializeField] private CameraScrollZoneCollider _scrollZoneCollider;
	[SerializeField] private CameraScrollZoneUI _scrollZoneUI;
	
	private Camera _camera;
	
	private int _touches;
	private Vector2 _cursorPosition;
	private Vector2 _lastCursorPosition;
	private Vector2 _startCursorPosition2D;
	private bool _breakThreshold;
	private Vector2 _cursorPosition2D;
	private Vector2 _lastCursorPosition2D;
	private float _lastPinch;
	private bool _isMoving;
	private bool _isScrollStart;
	private bool _isStartInZone = true;
	private Vector2 _scrollShift;
	private float _zoomShift;
	
	public Camera Camera
	{
		get { return _camera == null ? _camera = GetComponent<Camera>() : _camera; }
	}
	
	public float ScrollZ { get { return _scrollZ; } set { _scrollZ = value; } }
	public float ScrollThreshold { get { return _scrollThreshold; } set { _scrollThreshold = value; } }
	public Rect ScrollArea { get { return _scrollArea; } set { _scrollArea = value; } }
	public bool Inertia { get { return _inertia; } set { _inertia = value; } }
	public float InertiaRate { get { return _inertiaRate; } set { _inertiaRate = value; } }
	public CameraZoomType ZoomType { get { return _zoomType; } set { _zoomType = value; } }
	public bool IsZoomToCursor { get { return _isZoomToCursor; } set { _isZoomToCursor = value; } }
	public bool IsZoomByMouseWheel { get { return _isZoomByMouseWheel; } set { _isZoomByMouseWheel = value; } }
	public KeyCode ZoomInKey { get { return _zoomInKey; } set { _zoomInKey = value; } }
	public KeyCode ZoomOutKey { get { return _zoomOutKey; } set { _zoomOutKey = value; } }
	public float MinZoom { get { return _minZoom; } set { _minZoom = value; } }
	public float MaxZoom { get { return _maxZoom; } set { _maxZoom = value; } }
	public float MouseWheelZoomSpeed { get { return _mouseWheelZoomSpeed; } set { _mouseWheelZoomSpeed = value; } }
	public float KeysZoomSpeed { get { return _keysZoomSpeed; } set { _keysZoomSpeed = value; } }
	public float TouchesZoomSpeed { get { return _touchesZoomSpeed; } set { _touchesZoomSpeed = value; } }
	public bool IsLinearZoomSpeed { get { return _isLinearZoomSpeed; } set { _isLinearZoomSpeed = value; } }
	/// <summary>
	/// With no zone components assigned, the whole screen counts. Otherwise the pointer must be
	/// inside at least one zone.
	/// </summary>
	public bool PointerInZone
	{
		get
		{
			if ((_scrollZoneCollider == null) && (_scrollZoneUI == null))
				return true;
			
			return ((_scrollZoneCollider != null) && _scrollZoneCollider.InZone) || ((_scrollZoneUI != null) && _scrollZoneUI.InZone);
		}
	}
	
	private void Update() 
	{
		// когда перестали скроллить
		if (_isMoving && Input.GetMouseButtonUp(0))
		{
			// Started by name so that a new press can stop it by the same name.
			StartCoroutine("InertiaScroll");
		}
		
		// Cleared before the zoom calls below, because Zoom sets it to request a zoom-to-cursor
		// pan in this same frame.
		_isMoving = false;
		_isScrollStart = false;
		
		// zoom
		
		if (_isZoomByMouseWheel && PointerInZone)
		{
			// Wheel up lowers the zoom value and wheel down raises it. Key zoom below is scaled by
			// deltaTime.
			if (Input.mouseScrollDelta.y > 0)
			{
				Zoom(-_mouseWheelZoomSpeed);
			}
			else if (Input.mouseScrollDelta.y < 0)
			{
				Zoom(_mouseWheelZoomSpeed);
			}
		}
		
		if (Input.GetKey(_zoomInKey)) 
		{
			Zoom(-_keysZoomSpeed * Time.deltaTime);
		}
		
		if (Input.GetKey(_zoomOutKey))
		{
			Zoom(_keysZoomSpeed * Time.deltaTime);
		}
		
		// scroll
		
		_cursorPosition2D = Input.mousePosition;
		_cursorPosition = Camera.ScreenToWorldPoint(new Vector3(_cursorPosition2D.x, _cursorPosition2D.y, _scrollZ));
		
		// pinch strength (zoom)
		if (_touches != Input.touchCount)
		{
			_lastCursorPosition2D = _cursorPosition2D;
			_lastCursorPosition = _cursorPosition;
			_touches = Input.touchCount;

			if (Input.touchCount >= 2) 
			{
				_lastPinch = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
			}
		}
		
		if (Input.touchCount >= 2 && PointerInZone) 
		{
			float currentPinch = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);

			// A shrinking pinch raises the zoom value and a spreading pinch lowers it, normalised
			// by screen height. Closing by 108 px on a 1080 px screen at speed 1 gives +2.
			Zoom((_lastPinch - currentPinch) * _touchesZoomSpeed * 20 / Screen.height);
			
			_lastPinch = currentPinch;
		}
		
		if (Input.GetMouseButtonDown(0)) 
		{
			_isScrollStart = true;
			_startCursorPosition2D = _cursorPosition2D;
			_breakThreshold = false;
			_lastCursorPosition2D = _cursorPosition2D;
			_lastCursorPosition = _cursorPosition;
			
			StopCoroutine("InertiaScroll");
		}
		
		if (Input.GetMouseButton(0) || (Input.touchCount > 0))
		{
			// Once the threshold is crossed, _breakThreshold keeps the drag active for the rest of
			// the press.
			if (_breakThreshold || (Vector2.Distance(_startCursorPosition2D, _cursorPosition2D) > _scrollThreshold))
			{
				_breakThreshold = true;
				_isMoving = true;
			}
		}
		else if (_isMoving)
		{
			// Moving without a press means Zoom requested a pan. The last world cursor is
			// corrected by where the previous screen position now maps. With a still mouse, the
			// pan then equals the pre-zoom world point minus the post-zoom one, so that point
			// stays under the cursor.
			_lastCursorPosition -= (Vector2)(Camera.ScreenToWorldPoint(new Vector3(_lastCursorPosition2D.x, _lastCursorPosition2D.y, _scrollZ)) - (Vector3)_cursorPosition);
		}
		
		if ((_scrollZoneCollider != null) || (_scrollZoneUI != null)) 
		{
			if (_isScrollStart)
			{
				_isStartInZone = PointerInZone;
			}
			
			// The drag is cancelled if the press began outside every zone or the pointer has since
			// left them.
			if (_isMoving && (!_isStartInZone || !PointerInZone))
			{
				_isMoving = false;
			}
		}
		
		if (_isMoving)
		{
			// The camera moves opposite the drag: a cursor going from world x 0 to 1 gives a shift
			// of -1. The cursor's world position then advances by the same shift, since the camera
			// moved under it.
			_scrollShift = _lastCursorPosition - _cursorPosition;
			Vector3 pos = transform.position + (Vector3)_scrollShift;
			pos.x = Mathf.Clamp(pos.x, _scrollArea.xMin, _scrollArea.xMax);
			pos.y = Mathf.Clamp(pos.y, _scrollArea.yMin, _scrollArea.yMax);
			transform.position = pos;
			_cursorPosition += _scrollShift;
		}

		_lastCursorPosition2D = _cursorPosition2D;
		_lastCursorPosition = _cursorPosition;
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(_scrollArea.center, _scrollArea.size);
	}
	
	public void Zoom(float amount)
	{
		float orZoom = GetZoom();

		if (!_isLinearZoomSpeed)
		{
			// чем дальше тем быстрее зумим
			float m = 1 + Mathf.InverseLerp(_minZoom, _maxZoom, orZoom + amount) * 2; // от 1.0f до 3.0f
			amount *= m;
			_zoomShift = amount;
		}

		// Amounts past either limit stop at that limit.
		SetZoom(Mathf.Clamp(orZoom + amount, _minZoom, _maxZoom));
		
		// zoom to cursor
		
		if (_isZoomToCursor) {
			_isMoving = true;
		}
	}
	
	private float GetZoom()
	{
		switch (_zoomType)
		{
			case CameraZoomType.Orthographic:
				return Camera.orthographicSize;
			case CameraZoomType.PositionZ:
				return Camera.transform.position.z;
			case CameraZoomType.FieldOfView:
				return Camera.fieldOfView;
		}
		
		return 0;
	}
	
	private void SetZoom(float zoom)
	{
		switch (_zoomType)
		{
			case CameraZoomType.Orthographic:
				Camera.orthographicSize = zoom;
				break;
			case CameraZoomType.PositionZ:
				// PositionZ zoom changes only z, leaving x and y to the pan code.
				transform.position = new Vector3(transform.position.x, transform.position.y, zoom);
				break;
			case CameraZoomType.FieldOfView:
				Camera.fieldOfView = zoom;
				break;
		}
	}
	
	// разбрасываем
	private IEnumerator InertiaScroll()
	{
		// Without inertia, releasing simply ends the drag.
		if (!_inertia)
			yield break;
		
		while (_scrollShift.sqrMagnitude > 0.001f)
		{
			// Each frame removes rate × deltaTime of the remaining shift; rate 1 at 50 fps cuts it
			// by 2% per frame. The glide stops once the squared length is 0.001 or less.
			_scrollShift -= _scrollShift * _inertiaRate * Time.deltaTime;

			Vector3 pos = transform.position + (Vector3)_scrollShift;
			pos.x = Mathf.Clamp(pos.x, _scrollArea.xMin, _scrollArea.xMax);
			pos.y = Mathf.Clamp(pos.y, _scrollArea.yMin, _scrollArea.yMax);
			transform.position = pos;

			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Способ зума камеры.
	/// </summary>
	public enum CameraZoomType
	{
		/// <summary>
		/// Ортографический размер.
		/// </summary>
		Orthographic,
		/// <summary>
		/// Позиция Z.
		/// </summary>
		PositionZ,
		/// <summary>
		/// Угол обзора.
		/// </summary>
		FieldOfView
	};
}
