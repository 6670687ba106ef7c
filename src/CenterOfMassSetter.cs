/*
 * In Awake, parents the assigned marker to this body and uses its local position as the
 * Rigidbody's center of mass. The marker is drawn in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CenterOfMassSetter : MonoBehaviour 
{
	[SerializeField] private Transform _center;
	
	private void Awake()
	{
		if (_center == null)
			return;
		
		_center.parent = transform;
		GetComponent<Rigidbody>().centerOfMass = _center.transform.localPosition;
	}
	
	private void OnDrawGizmos()
	{
		if (_center == null)
			return;
		
		Color color = Color.magenta;
		color.a = 0.5f;
		Gizmos.color = color;
		Gizmos.DrawWireSphere(_center.transform.position, 0.15f);
	}
}
