using UnityEngine;

/// <summary>
/// Данный компонент позволит выделить зону, в которой работает CameraScrollAndZoom. 
/// </summary>
[RequireComponent(typeof(Collider))]
public class CameraScrollZoneCollider : MonoBehaviour 
{
	/// <summary>
	/// Counts enters minus exits, so overlapping triggers keep the zone active until the last one
	/// is left.
	/// </summary>
	private int _enters;
	
	public bool InZone
	{
		get { return _enters > 0; }
	}
	
	private void OnMouseEnter()
	{
		_enters++;
	}
	
	private void OnMouseExit()
	{
		_enters--;
	}
}
