/*
 * Runs a spinning saw hazard. It rotates a child, pitches looping audio by spin speed, and on
 * contact pushes bodies along the blade edge and damages doll parts. Active and idle sounds switch
 * on collision enter and exit, with _time as a minimum active-sound period that blocks both
 * switches until it runs out. While a game records a replay, each sound switch is logged as a
 * named event for playback.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Collider))]
public class Saw : MonoBehaviour
{

	private DollPart _part;
	private Vector3 _tempForce;
	[SerializeField]
	private Transform _rotate;
	[SerializeField]
	private TimeScaleDependedAudio _audio;
	[SerializeField]
	private AudioClip _idleSound;
	[SerializeField]
	private AudioClip _activeSound;
	[SerializeField]
	private float _damageMultiplier				= 1f;
	[SerializeField]
	private float _rotateSpeed					= -1200f;
	[SerializeField]
	private float _force						= 100f;
	[SerializeField]
	private float _activeSoundMinTime			= 0.1f;
	
	void Awake ()
	{
		if (_audio == null)
		{
			_audio	= GetComponentInChildren<TimeScaleDependedAudio>();
		}
	}

	IEnumerator Start ()
	{
		_audio.AudioSource.loop	= true;
		// A random start offset of up to 0.5 s keeps saws from playing in unison.
		yield return new WaitForSeconds(Random.Range(0f, 0.5f));
		PlayIdle();
	}
	
	void OnCollisionEnter (Collision collision)
	{
		PlayActive();
		Damage(collision, true);
	}

	void OnCollisionStay (Collision collision)
	{
		// Damage is skipped while paused. Collision enter still applies.
		if (Time.timeScale <= 0)
			return;
		Damage(collision, false);
	}

	void OnCollisionExit (Collision collision)
	{
		PlayIdle();
	}

	void Update ()
	{
		_rotate.Rotate(0, 0, _rotateSpeed * Time.deltaTime);
		if (_time > 0)
		{
			_time	-= Time.deltaTime;
		}
		// When the countdown goes past zero, it is clamped and the idle sound resumes. This covers
		// a collision that ended while the active sound was locked.
		if (_time < 0)
		{
			_time	= 0;
			PlayIdle();
		}
		float speed				= Mathf.Abs(_rotateSpeed) / 1200f;
		// Pitch is 0.5 + 0.5 × speed, where speed = |rotateSpeed| / 1200. At 1200 the pitch is 1,
		// at 600 it is 0.75, and a stopped saw is silent at pitch 0.
		_audio.Pitch			= speed > 0 ? speed + (1f - speed) * 0.5f : 0f;
	}

	private float _time;
	public float RotateSpeed						{ get { return _rotateSpeed; } set { _rotateSpeed = value; } }

	public void PlayIdle ()
	{
		if (_time > 0)
			return;
		_audio.AudioSource.clip		= _idleSound;
		_audio.AudioSource.Play();
		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(ReplaySystem.ReplayManager.GetGameObjectPath (transform), "PlayIdle", Game.Instanse.ReplayManager.RecordTime);
		}
	}

	public void PlayActive ()
	{
		// An active sound already playing inside its minimum time is not restarted.
		if (_time > 0)
			return;
		_time		= _activeSoundMinTime;
		_audio.AudioSource.clip		= _activeSound;
		_audio.AudioSource.Play();
		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(ReplaySystem.ReplayManager.GetGameObjectPath (transform), "PlayActive", Game.Instanse.ReplayManager.RecordTime);
		}
	}

	private void Damage (Collision collision, bool enter)
	{
		// Swapping the normal's components gives the tangent. A normal (x, y) becomes (y, -x), so
		// the push follows the blade edge, and the spin direction sets its sign.
		_tempForce	= new Vector3(collision.contacts[0].normal.y, -collision.contacts[0].normal.x);
		_tempForce.Normalize();
		_tempForce		*= Mathf.Sign(_rotateSpeed) * _force;

		collision.rigidbody.AddForce(_tempForce);
		// The torque sign is opposite to the spin direction.
		collision.rigidbody.AddTorque(0, 0, Mathf.Sign(-_rotateSpeed) * _force);
		Debug.DrawLine(collision.contacts[0].point, collision.contacts[0].point + _tempForce, Color.magenta);
		
		_part	= collision.gameObject.GetComponent<DollPart>();
		if (_part == null)
		{
			return;
		}
		// Damage is the doll's MinDamage plus impact speed times the multiplier, truncated to int.
		// For example, 10 + 5 × 1 gives 15.
		_part.Damage((int)(_part.Doll.MinDamage + collision.relativeVelocity.magnitude * _damageMultiplier), new[] {collision.contacts[0].point}, 3f);
		// Only the first contact counts toward a saws goal, so staying in contact does not add
		// more.
		if (enter && Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.Saws)
		{
			App.UserData.GoalValue.Add(1);
		}
	}
}
