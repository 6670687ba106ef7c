/*
 * A screen-space overlay sits over a selected level item and lets the user move, rotate or resize
 * it by dragging handle buttons. Each press handler records the item's starting state and raises a
 * mode flag, and the matching release handler lowers it. Update reads the mouse in world space
 * every frame, applies whichever modes are raised, and clamps the item inside the camera's scroll
 * area. It then lays the overlay button and its collider over the item in canvas units. Show must
 * be called with an item before any handle works, and Hide clears the item so that Update returns
 * early.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BoxCollider))]
public class SelectedItemPanel : MonoBehaviour
{
	[SerializeField]
	private CameraScrollAndZoom _cameraScrollAndZoom;

	[SerializeField]
	private MyButton _selectedButton;

	[SerializeField]
	private GameObject _rotators;

	[SerializeField]
	private MyButton _rotatorButton;

	[SerializeField]
	private MyButton _snapRotatorButton;

	/// <summary>
	/// Step in degrees for snapped rotation. The angle is truncated toward zero to a multiple of
	/// it.
	/// </summary>
	[SerializeField]
	private int _rotationSnap = 15;

	[SerializeField]
	private GameObject _scalers;

	[SerializeField]
	private MyButton _scalerRButton;

	[SerializeField]
	private MyButton _scalerLButton;

	[SerializeField]
	private MyButton _scalerUButton;

	[SerializeField]
	private MyButton _scalerDButton;


	private Canvas _canvas;
	private RectTransform _canvasRect;
	private RectTransform _selectedButtonRect;
	private BoxCollider _collider;


	/// <summary>
	/// Mode flags are set on press and cleared on release. They are independent, and Update applies
	/// every one that is set in the same frame.
	/// </summary>
	private bool _canRotate;
	private bool _isSnapping;
	private bool _canScale;
	private bool _canMove;

	/// <summary>
	/// Item position, mouse position and scale are captured on press. Drags are computed from these
	/// rather than from the previous frame, so the item follows the total drag without accumulating
	/// error.
	/// </summary>
	private Vector3 _lastPos;
	private Vector3 _lastMousePos;
	private Vector3 _lastScale;
	/// <summary>
	/// Difference at press time between the cursor's direction from the item and the item's z
	/// rotation. It keeps the item from snapping to point at the cursor. Example: the cursor is at
	/// 30° and the item at 10°, so the shift is 20; moving the cursor to 90° gives a rotation of
	/// 70.
	/// </summary>
	private float _angleShift;
	private ScalerDir _scalerDir;
	private LevelItem _levelItem;

	private void Awake()
	{
		_canvas = GetComponentInParent<Canvas>();
		_canvasRect = _canvas.GetComponent<RectTransform>();
		_collider = GetComponent<BoxCollider>();

		_selectedButtonRect = _selectedButton.GetComponent<RectTransform>();

		_rotatorButton.AddOnDownListener(OnRotateMouseDownClicked);
		_rotatorButton.AddOnUpListener(OnRotateMouseUpClicked);

		_snapRotatorButton.AddOnDownListener(() =>
		{
			_isSnapping = true;
			OnRotateMouseDownClicked();
		});

		_snapRotatorButton.AddOnUpListener(() =>
		{
			_isSnapping = false;
			OnRotateMouseUpClicked();
		});

		_scalerRButton.AddOnDownListener(() =>
		{
			_scalerDir = ScalerDir.Right;
			OnScaleMouseDownClicked();
		});
		_scalerRButton.AddOnUpListener(OnScaleMouseUpClicked);

		_scalerLButton.AddOnDownListener(() =>
		{
			_scalerDir = ScalerDir.Left;
			OnScaleMouseDownClicked();
		});
		_scalerLButton.AddOnUpListener(OnScaleMouseUpClicked);

		_scalerUButton.AddOnDownListener(() =>
		{
			_scalerDir = ScalerDir.Up;
			OnScaleMouseDownClicked();
		});
		_scalerUButton.AddOnUpListener(OnScaleMouseUpClicked);

		_scalerDButton.AddOnDownListener(() =>
		{
			_scalerDir = ScalerDir.Down;
			OnScaleMouseDownClicked();
		});
		_scalerDButton.AddOnUpListener(OnScaleMouseUpClicked);

		_selectedButton.AddOnDownListener(OnMoveMouseDownClicked);
		_selectedButton.AddOnUpListener(OnMoveMouseUpClicked);

	}

	private void Update()
	{
		var mousePos = GetMousePosition();

		if (_levelItem == null)
		{
			return;
		}

		if (_canRotate)
		{
			var angle = GetAngle(mousePos - _levelItem.transform.position) - _angleShift;

			// Example of snapping with a step of 15: 37° becomes (int)2 * 15 = 30, and -37°
			// becomes -30, because the cast truncates toward zero.
			var rot = new Vector3(0, 0, _isSnapping ? ((int)(angle / _rotationSnap)) * _rotationSnap : angle);
			_levelItem.transform.eulerAngles = rot;
		}

		if (_canScale)
		{
			SetScale(mousePos);
		}

		// The position is clamped even when not moving, so the shift that scaling applies to the
		// position also stays inside the scroll area.
		var pos = _levelItem.transform.position;
		if (_canMove)
		{
			pos = _lastPos + mousePos - _lastMousePos;
		}

		pos.x = Mathf.Clamp(pos.x, _cameraScrollAndZoom.ScrollArea.xMin, _cameraScrollAndZoom.ScrollArea.xMax);
		pos.y = Mathf.Clamp(pos.y, _cameraScrollAndZoom.ScrollArea.yMin, _cameraScrollAndZoom.ScrollArea.yMax);

		_levelItem.transform.position = pos;

		// The item's world offset from the camera is converted to canvas units with GetCoeff, then
		// multiplied by the canvas scale factor to get a screen position. The Vector2 cast drops
		// z.
		_selectedButton.transform.position = (Vector2)(
				_canvas.transform.position
				+ (_levelItem.transform.position - _cameraScrollAndZoom.transform.position) * GetCoeff() * _canvas.scaleFactor);
		_selectedButton.transform.eulerAngles = _levelItem.transform.eulerAngles;
		// The button takes the item's world lossy scale as its size, converted to canvas units.
		// The collider below copies it in x and y and keeps its own z.
		_selectedButtonRect.sizeDelta = new Vector2(_levelItem.transform.lossyScale.x, _levelItem.transform.lossyScale.y) * GetCoeff();

		_collider.size = new Vector3(_selectedButtonRect.sizeDelta.x, _selectedButtonRect.sizeDelta.y, _collider.size.z);
	}

	public void Show(LevelItem levelItem)
	{
		_levelItem = levelItem;
		gameObject.SetActive(true);

		// Handles are shown only when the item allows that kind of edit.
		_rotators.SetActive(_levelItem.IsRotatable);
		_scalers.SetActive(_levelItem.IsScalable);
	}

	public void Hide()
	{
		_levelItem = null;
		gameObject.SetActive(false);
	}

	private Vector3 GetMousePosition()
	{
		// The screen point has z 0, so the result lies at the camera's depth. Differences between
		// two mouse positions cancel that z.
		return _cameraScrollAndZoom.Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));
	}

	/// <summary>
	/// Canvas units per world unit: half the canvas height divided by half the visible world
	/// height. Example: a canvas height of 1080 and an orthographic size of 5 give 108.
	/// </summary>
	private float GetCoeff()
	{
		return (_canvasRect.sizeDelta.y / 2) / (_cameraScrollAndZoom.Camera.orthographicSize);
	}

	/// <summary>
	/// Direction angle in degrees in the range -180 to 180. For example, (0, 1) gives 90.
	/// </summary>
	private float GetAngle(Vector2 vector)
	{
		return Mathf.Atan2(vector.y, vector.x) / Mathf.PI * 180;
	}

	/// <summary>
	/// Projects the mouse drag onto the item's local x or y axis and adds it to the scale captured
	/// at press. It then moves the item by part of the growth so the opposite edge stays put.
	/// Example with no rotation and no aspect: dragging the Right handle +2 in x gives size x +2
	/// and shifts x by 2*0.5 = 1. With aspect, both axes grow by 2, koef is 4, and 4*0.25 gives the
	/// same shift of 1.
	/// </summary>
	private void SetScale(Vector3 mousePos)
	{
		var size = Vector3.zero;
		var propCoef = _levelItem.IsAspect ? .25f : .5f;

		switch (_scalerDir)
		{
			case ScalerDir.Right:
			case ScalerDir.Left:
				var deltaXR = ((mousePos.x - _lastMousePos.x) * Mathf.Cos(_levelItem.transform.eulerAngles.z * Mathf.Deg2Rad)
					+ (mousePos.y - _lastMousePos.y) * Mathf.Sin(_levelItem.transform.eulerAngles.z * Mathf.Deg2Rad)) * (_scalerDir == ScalerDir.Right ? 1 : -1);

				size = (_levelItem.IsAspect ? new Vector3(deltaXR, deltaXR) : new Vector3(deltaXR, 0)) + _lastScale;

				// If either axis would drop to 1 or below, nothing is applied this frame and the
				// last applied scale and position remain.
				if (size.x <= 1 || size.y <= 1)
				{
					return;
				}

				var koefR = (size.x - _lastScale.x + size.y - _lastScale.y) * (_scalerDir == ScalerDir.Right ? 1 : -1);
				_levelItem.transform.position = new Vector3(
					_lastPos.x + koefR * propCoef * Mathf.Cos(_levelItem.transform.eulerAngles.z * Mathf.Deg2Rad),
					_lastPos.y + koefR * propCoef * Mathf.Sin(_levelItem.transform.eulerAngles.z * Mathf.Deg2Rad),
					_lastPos.z);

				break;

			case ScalerDir.Up:
			case ScalerDir.Down:
				// Up and Down use the local y axis (-sin, cos). The drag sign is flipped for Down,
				// the same way it is for Left.
				var deltaXU = ((_lastMousePos.x - mousePos.x) * Mathf.Sin(_levelItem.transform.eulerAngles.z * Mathf.Deg2Rad)
					+ (mousePos.y - _lastMousePos.y) * Mathf.Cos(_levelItem.transform.eulerAngles.z * Mathf.Deg2Rad)) * (_scalerDir == ScalerDir.Up ? 1 : -1);

				size = (_levelItem.IsAspect ? new Vector3(deltaXU, deltaXU) : new Vector3(0, deltaXU)) + _lastScale;

				if (size.x <= 1 || size.y <= 1)
				{
					return;
				}

				var koefU = (size.x - _lastScale.x + size.y - _lastScale.y) * (_scalerDir == ScalerDir.Up ? 1 : -1);
				_levelItem.transform.position = new Vector3(
						_lastPos.x - koefU * propCoef * Mathf.Sin(_levelItem.transform.eulerAngles.z * Mathf.Deg2Rad),
						_lastPos.y + koefU * propCoef * Mathf.Cos(_levelItem.transform.eulerAngles.z * Mathf.Deg2Rad),
						_lastPos.z);
				break;
		}

		_levelItem.transform.localScale = new Vector3(
			Mathf.Clamp(size.x, 1, Single.MaxValue),
			Mathf.Clamp(size.y, 1, Single.MaxValue),
			size.z);
	}

	/// <summary>
	/// Reads _levelItem, so it must run after Show.
	/// </summary>
	private void OnRotateMouseDownClicked()
	{
		_angleShift = GetAngle(GetMousePosition() - _levelItem.transform.position) - _levelItem.transform.eulerAngles.z;

		_canRotate = true;
	}

	private void OnRotateMouseUpClicked()
	{
		_canRotate = false;
	}

	/// <summary>
	/// Shared by all four scaler handles. The calling lambda has already set _scalerDir.
	/// </summary>
	private void OnScaleMouseDownClicked()
	{
		_lastPos = _levelItem.transform.position;
		_lastScale = _levelItem.transform.localScale;
		_lastMousePos = GetMousePosition();
		_canScale = true;
	}

	private void OnScaleMouseUpClicked()
	{
		_canScale = false;
	}

	private void OnMoveMouseDownClicked()
	{
		_lastPos = _levelItem.transform.position;
		_lastScale = _levelItem.transform.localScale;
		_lastMousePos = GetMousePosition();
		_canMove = true;
	}

	private void OnMoveMouseUpClicked()
	{
		_canMove = false;
	}
}
