/*
 * Counts pointer enters minus exits on a UI graphic, so CameraScrollAndZoom sees the pointer as
 * inside while the count is positive. Awake turns off transitions and navigation so the Selectable
 * neither restyles nor takes focus.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Данный компонент позволит выделить зону, в которой работает CameraScrollAndZoom. 
/// </summary>
[RequireComponent(typeof(Image))]
public class CameraScrollZoneUI : Selectable
{
	private int _enters;
	
	public bool InZone
	{
		get { return _enters > 0; }
	}
	
	protected override void Awake()
	{
		base.Awake();
		transition = Selectable.Transition.None;
		navigation = new Navigation{ mode = Navigation.Mode.None };
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		_enters++;
	}
	
	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		_enters--;
	}
}
