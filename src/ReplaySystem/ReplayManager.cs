/*
 * Records child replay elements into a Replay, saves and loads replays as binary files, and plays
 * them back through a legacy Animation clip. StartRecord asks every BaseReplayElement under this
 * object to build its curves, then the Record coroutine keys them at a fixed rate until
 * StopRecord, while AddEvent logs timed messages alongside. SetReplay turns a Replay into an
 * AnimationClip whose curves drive the recorded properties and whose animation events call
 * PlayEvent, which forwards each event to its target by SendMessage. Recording and playback
 * exclude each other: every playback control passes through CheckForReplayReady, which refuses
 * while recording or when no replay is set.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ReplaySystem.Models;
using UnityEngine;

namespace ReplaySystem
{
    [AddComponentMenu("Replay System/Replay Manager")]
    [RequireComponent(typeof(Animation))]
    public class ReplayManager : MonoBehaviour
    {
        #region Fields
        
        /// <summary>
        /// Shared by all save and load calls, and created on first use by whichever of them runs
        /// first.
        /// </summary>
        private static BinaryFormatter _formatter;

        private Animation _animation;
        /// <summary>
        /// Fetches the Animation on first access and turns off playAutomatically so the legacy
        /// component does not start a clip on its own.
        /// </summary>
        private Animation Animation
        {
            get
            {
                if (_animation == null)
                {
                    _animation = GetComponent<Animation>();
                    _animation.playAutomatically = false;
                }
                return _animation;
            }
        }

        private BaseReplayElement[] _replayElements;
        private float _startTime;
        private Replay _recordingReplay;
        private AnimationState _state;

        private bool _wasPlaying;
        
        [SerializeField]
        private bool _debug;

        #endregion
        #region Properties

        public Replay Replay { get; private set; }
        /// <summary>
        /// Reads the backing field rather than the Animation property, so it reports false until
        /// some call has fetched the component.
        /// </summary>
        public bool IsPlaying { get { return _animation != null && _animation.isPlaying; } }
        public float ReplayTime 
        {
            get 
            { 
                return _state == null ? 0 : _state.time; 
            } 
            set 
            { 
                if (!CheckForReplayReady()) return;
                // The time is clamped to the clip length. With a 10 s replay, 12 becomes 10 and -1
                // becomes 0.
                _state.time = Mathf.Clamp(value, 0, _state.length);
            } 
        }

        public float ReplaySpeed
        {
            get
            {
                return _state == null ? 0 : _state.speed;
            }
            set
            {
                if (!CheckForReplayReady()) return;
                _state.speed = value;
            }
        }

        public float ReplayLength { get { return _state == null ? 0 : _state.length; } }
        public bool IsEventsEnabled { get; set; }

        public bool IsRecording { get; private set; }
        /// <summary>
        /// Seconds since recording began, shifted by the startTime passed to StartRecord.
        /// </summary>
        public float RecordTime { get { return Time.time - _startTime; } }

        #endregion

        /// <summary>
        /// Builds the full root/.../self path by walking up the parents, then drops the first
        /// segment so the path is relative to the top-level object: Root/Level/Player gives
        /// Level/Player. A root object has no '/', so IndexOf returns -1 and the whole name is
        /// kept. Clip curves and PlayEvent's transform.Find resolve paths from this manager's
        /// object, so the paths line up when the manager sits on the top-level object.
        /// </summary>
        public static string GetGameObjectPath(Transform transform)
        {
            string path = transform.name;
            while (transform.parent != null)
            {
                transform = transform.parent;
                path = transform.name + "/" + path;
            }
            path = path.Substring(path.IndexOf('/') + 1, path.Length - path.IndexOf('/') - 1);
            return path;
        }

        #region Save/Load

        /// <summary>
        /// Strips the name through CorrectName, writes the replay to &lt;name&gt;.rpl under
        /// persistentDataPath and, when additionalData is not null, writes it to &lt;name&gt;.add
        /// beside it. Any failure is logged and returns false; a .rpl already written stays on disk
        /// if the .add write then fails. When additionalData is omitted, T cannot be inferred, so
        /// callers must name it.
        /// </summary>
        public static bool SaveReplay<T>(string name, Replay replay, T additionalData = null) where T: class
        {
            name = CorrectName(name);
            try
            {
                if (_formatter == null)
                {
                    _formatter = new BinaryFormatter();
                }
                using (FileStream fileStream = File.Create(Application.persistentDataPath + "/" + name + ".rpl"))
                {
                    _formatter.Serialize(fileStream, replay);
                }
                if (additionalData != null)
                {
                    using (FileStream fileStream = File.Create(Application.persistentDataPath + "/" + name + ".add"))
                    {
                        _formatter.Serialize(fileStream, additionalData);
                    }
                }
                Debug.Log("SAVE REPLAY " + name);
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// The existence checks apply CorrectName themselves, so the raw name can be passed in.
        /// When the .rpl is missing nothing is deleted, not even a leftover .add.
        /// </summary>
        public static void DeleteReplay(string name)
        {
            if (!CheckReplayExist(name))
            {
                return;
            }
            name = CorrectName(name);
            File.Delete(Application.persistentDataPath + "/" + name + ".rpl");
            if (CheckReplayAdditionalDataExist(name))
            {
                File.Delete(Application.persistentDataPath + "/" + name + ".add");
            }
            Debug.Log("DELETE REPLAY " + name);
        }

        /// <summary>
        /// Returns null when no file exists. Read and deserialization errors are not caught and
        /// reach the caller.
        /// </summary>
        public static Replay LoadReplay(string name)
        {
            if (!CheckReplayExist(name))
            {
                return null;
            }
            name = CorrectName(name);
            if (_formatter == null)
            {
                _formatter = new BinaryFormatter();
            }
            using (FileStream fileStream = File.Open(Application.persistentDataPath + "/" + name + ".rpl", FileMode.Open))
            {
                Debug.Log("LOAD REPLAY " + name);
                return (Replay)_formatter.Deserialize(fileStream);
            }
        }

        /// <summary>
        /// Mirrors LoadReplay for the .add file. The cast throws if the stored object is not a T.
        /// </summary>
        public static T LoadReplayAdditionalData<T>(string name) where T : class
        {
            if (!CheckReplayAdditionalDataExist(name))
            {
                return null;
            }
            name = CorrectName(name);
            if (_formatter == null)
            {
                _formatter = new BinaryFormatter();
            }
            using (FileStream fileStream = File.Open(Application.persistentDataPath + "/" + name + ".add", FileMode.Open))
            {
                Debug.Log("LOAD REPLAY ADDITIONAL DATA " + name);
                return (T)_formatter.Deserialize(fileStream);
            }
        }

        public static bool CheckReplayExist(string name)
        {
            return File.Exists(Application.persistentDataPath + "/" + CorrectName(name) + ".rpl");
        }

        public static bool CheckReplayAdditionalDataExist(string name)
        {
            return File.Exists(Application.persistentDataPath + "/" + CorrectName(name) + ".add");
        }

        /// <summary>
        /// Names come back without their extension. Names saved through SaveReplay already pass
        /// CorrectName unchanged, so they can go straight to LoadReplay or DeleteReplay.
        /// </summary>
        public static string[] LoadReplaysNames()
        {
            string[] files = Directory.GetFiles(Application.persistentDataPath, "*.rpl", SearchOption.TopDirectoryOnly);
            string[] names = new string[files.Length];

            for (int i = 0; i < files.Length; i++)
            {
                names[i] = Path.GetFileNameWithoutExtension(files[i]);
            }

            return names;
        }

        /// <summary>
        /// Keeps only letters, digits and spaces, so "Run #2/final" becomes "Run 2final". This
        /// keeps separators and dots from reaching the file paths built from the name.
        /// </summary>
        public static string CorrectName(string text)
        {
            string result = string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                if (char.IsLetterOrDigit(text[i]) || text[i] == ' ')
                {
                    result += text[i];
                }
            }
            return result;
        }

        #endregion

        #region UnityMessages

        private void Awake()
        {
            // Events are on by default; clearing IsEventsEnabled makes PlayEvent ignore clip
            // events.
            IsEventsEnabled = true;
        }

        private void OnGUI()
        {
            if (!_debug)
            {
                return;
            }
            GUI.color = new Color(0.1f, 0.1f, 0.1f);
            GUILayout.Label("Is Playing: " + IsPlaying);
            GUILayout.Label("Playing time: " + ReplayTime.ToString("F2") + "/" + ReplayLength.ToString("F2"));
        }

        private void Update()
        {
            // Detects that playback started by Play has stopped with the state time back at 0. The
            // time is then parked at the end so the next Play sees time >= length and rewinds to
            // the start.
            if (_wasPlaying && !IsPlaying && ReplayTime == 0)
            {
                Stop();
                _wasPlaying = false;
                ReplayTime = ReplayLength;
            }
        }

        #endregion

        #region Record

        /// <summary>
        /// Starting twice only logs a warning. Elements are collected including inactive ones, and
        /// each builds its curves before they are appended to the new Replay. The clock is set so
        /// RecordTime begins at startTime: with Time.time 30 and startTime 5, _startTime is 25.
        /// </summary>
        public void StartRecord(CustomLevel customLevel, int framerate = 15, float startTime = 0)
        {
            if (IsRecording)
            {
                Debug.LogWarning("Record is already started");
                return;
            }
            IsRecording = true;
            _recordingReplay = new Replay(customLevel);

            _replayElements = GetComponentsInChildren<BaseReplayElement>(true);
            for (int i = 0; i < _replayElements.Length; i++)
            {
                _replayElements[i].PrepareToRecord();
                _recordingReplay.Curves.AddRange(_replayElements[i].GetCurves());
            }
            Debug.Log("START RECORD");
            _startTime = Time.time - startTime;
            StartCoroutine(Record(framerate));
        }

        /// <summary>
        /// Registers an element created after StartRecord. The running coroutine rereads
        /// _replayElements every tick, so it samples this element from the next tick on. This
        /// requires a started recording, because before StartRecord both _replayElements and
        /// _recordingReplay are null.
        /// </summary>
        public void AddElement(BaseReplayElement element)
        {
            Array.Resize(ref _replayElements, _replayElements.Length + 1);
            _replayElements[_replayElements.Length - 1] = element;
            element.PrepareToRecord();
            _recordingReplay.Curves.AddRange(element.GetCurves());
        }

        public void AddEvent(string relativePath, string methodName, object parameter = null)
        {
            if (!IsRecording)
            {
                Debug.LogWarning("Cant add " + relativePath + " method " + methodName + ". Record is not started");
                return;
            }
            // The event is stamped with the current RecordTime, the same time base as the curve
            // keys.
            _recordingReplay.Events.Add(new ReplayEvent(RecordTime, relativePath, methodName, parameter));
        }

        /// <summary>
        /// Receives the clip's animation events. The index is the intParameter set in
        /// GetAnimationClip and selects the entry in Replay.Events. The stored path is resolved
        /// from this object with transform.Find, and the method is invoked by SendMessage with the
        /// saved parameter.
        /// </summary>
        public void PlayEvent(int index)
        {
            if (!IsEventsEnabled)
            {
                return;
            }
            if (IsRecording)
            {
                Debug.LogWarning("Can't play event during recording");
                return;
            }
            var replayEvent = Replay.Events[index];
            Transform target = transform.Find(replayEvent.GameObjectPath);
            if (target == null)
            {
                Debug.LogWarning("Can't play event " + replayEvent.MethodName + ". Can't find " + replayEvent.GameObjectPath);
                return;
            }
            target.SendMessage(replayEvent.MethodName, replayEvent.MethodParameter);
        }

        public Replay StopRecord()
        {
            if (!IsRecording)
            {
                return null;
            }
            IsRecording = false;

            // Ends the Record coroutine, and also any other coroutine started on this component.
            StopAllCoroutines();

            Debug.Log("STOP RECORD");
            // The recording is returned as is: nothing is saved or set for playback here, so the
            // caller passes it to SaveReplay or SetReplay.
            return _recordingReplay;
        }

        /// <summary>
        /// Samples every element immediately, then once every 1/framerate seconds (15 gives about
        /// 0.067 s), until StopAllCoroutines ends it. An exception from one element is swallowed so
        /// the rest are still keyed on that tick.
        /// </summary>
        private IEnumerator Record(int framerate)
        {
            float frameTime = 1f / framerate;
            while (true)
            {
                for (int i = 0; i < _replayElements.Length; i++)
                {
                    try
                    {
                        _replayElements[i].AddKey(RecordTime);
                    }
                    catch
                    {

                    }
                }
                yield return new WaitForSeconds(frameTime);
            }
        }

        #endregion
        #region Play

        /// <summary>
        /// Removes the previous clip under the fixed name "Replay" before the new clip is built and
        /// added, and passing null only removes the old clip. _state is looked up after AddClip
        /// because the "Replay" state exists only once the clip has been added.
        /// </summary>
        public void SetReplay(Replay replay)
        {
            if (Replay != null)
            {
                Animation.RemoveClip("Replay");
            }
            Replay = replay;
            if (replay == null)
            {
                return;
            }
            AnimationClip animationClip = GetAnimationClip(Replay);
            Animation.AddClip(animationClip, "Replay");

            _state = Animation["Replay"];

            Destroy(animationClip);
        }

        public void Play(bool fromStart = false)
        {
            if (!CheckForReplayReady())
            {
                return;
            }
            Debug.Log("PLAY REPLAY");
            // Animation.Stop rewinds, so a requested restart, or a replay that has reached its
            // end, plays from 0; otherwise the state's current time is kept.
            if (fromStart || _state.time >= _state.length)
            {
                Animation.Stop();
            }
            Animation.Play("Replay");
            // Lets Update notice when this playback ends.
            _wasPlaying = true;
        }

        public void Stop()
        {
            if (!CheckForReplayReady())
            {
                return;
            }
            Debug.Log("STOP REPLAY");
            Animation.Stop();
        }

        /// <summary>
        /// Each replay event becomes an animation event that calls PlayEvent with its list index,
        /// so event 3 at 2.5 s calls PlayEvent(3) at 2.5 s. Each ReplayCurve's keys become an
        /// AnimationCurve bound by path, component type and property name.
        /// </summary>
        private AnimationClip GetAnimationClip(Replay replay)
        {
            AnimationClip animationClip = new AnimationClip();
            for (int i = 0; i < replay.Events.Count; i++)
            {
                animationClip.AddEvent(new AnimationEvent()
                {
                    time = replay.Events[i].Time,
                    functionName = "PlayEvent",
                    intParameter = i
                });
            }
            foreach (var curve in replay.Curves)
            {
                AnimationCurve animationCurve = new AnimationCurve();
                foreach (var key in curve.Keys)
                {
                    animationCurve.AddKey(key.Time, key.Value);
                }
                animationClip.SetCurve(curve.GameObjectPath, curve.Type, curve.PropertyName, animationCurve);
            }
            // Rotation components were keyed separately; this adjusts quaternion signs between
            // keys so interpolation takes the short way round.
            animationClip.EnsureQuaternionContinuity();
            return animationClip;
        }

        /// <summary>
        /// Shared gate for the playback controls: it fails with a warning while recording or when
        /// no replay is set.
        /// </summary>
        private bool CheckForReplayReady()
        {
            if (IsRecording)
            {
                Debug.LogWarning("Can't play record during recording");
                return false;
            }
            if (Replay == null)
            {
                Debug.LogWarning("Replay is not setted");
                return false;
            }
            return true;
        }

        #endregion
    }
}
