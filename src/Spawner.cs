/*
 * Drops a batch of random prefabs from a zone. Spawn picks every prefab index up front and returns
 * them, then releases the bodies over time with random offsets, delays and downward speeds. It
 * registers those that have replay elements. SpawnForReplay rebuilds the same prefabs from those
 * indices as kinematic bodies for playback.
 */
using UnityEngine;
using System.Collections;
using ReplaySystem;

public class Spawner : MonoBehaviour
{
	private int[] _ids;
	[SerializeField]
	private Rigidbody[] _prefabs;
	[SerializeField]
	private Vector2 _zone			= Vector2.one;
	[SerializeField]
	private float _minStartSpeed;
	[SerializeField]
	private float _maxStartSpeed	= 10;
	[SerializeField]
	private int _amount				= 10;
	[SerializeField]
	private float _minDelay;
	[SerializeField]
	private float _maxDelay			= 1f;

	void OnDrawGizmos ()
	{
		Gizmos.color	= Color.black;
		Gizmos.DrawWireCube(transform.position, _zone);
	}

	public int[] Spawn ()
	{
		// Random.Range with int bounds excludes the upper bound, so each index is a valid position
		// in _prefabs.
		_ids	= new int[_amount];
		for (int i = 0; i < _ids.Length; i++)
		{
			_ids[i]	= Random.Range(0, _prefabs.Length);
		}
		StartCoroutine(DoSpawn());
		// The ids are returned before spawning finishes, so the caller can store the selection at
		// once.
		return _ids;
	}

	public void SpawnForReplay (int[] ids)
	{
		// ids must hold at least _amount entries.
		for (int i = 0; i < _amount; i++)
		{
			Rigidbody spawned		= Instantiate(_prefabs[ids[i]], transform.position, Quaternion.Euler(0, 0, Random.Range(0, 360)));
			// These names match the ones DoSpawn gives, so the replay objects have the same
			// hierarchy paths.
			spawned.name			= "spawned" + i;
			spawned.transform.parent	= transform;
			// Kinematic bodies are moved by playback rather than by physics.
			spawned.isKinematic		= true;
		}
	}

	IEnumerator DoSpawn ()
	{
		for (int i = 0; i < _amount; i++)
		{
			// The offset is uniform within ±half the zone on each axis, around the spawner.
			Rigidbody spawned	= Instantiate(_prefabs[_ids[i]], transform.position + new Vector3(Random.Range(-_zone.x * 0.5f, _zone.x * 0.5f), Random.Range(-_zone.y * 0.5f, _zone.y * 0.5f)), Quaternion.Euler(0, 0, Random.Range(0, 360)));
			spawned.name		= "spawned" + i;
			spawned.transform.parent	= transform;
			// VelocityChange sets the start speed directly, so it does not depend on the body's
			// mass.
			spawned.AddForce(Vector3.down * Random.Range(_minStartSpeed, _maxStartSpeed), ForceMode.VelocityChange);
			BaseReplayElement replayElement	= spawned.GetComponent<BaseReplayElement>();
			if (replayElement != null && Game.Instanse != null)
			{
				Game.Instanse.ReplayManager.AddElement (replayElement);
			}
			yield return new WaitForSeconds(Random.Range(_minDelay, _maxDelay));
		}
	}
}
