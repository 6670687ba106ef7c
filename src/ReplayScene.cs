/*
 * Builds and drives the replay viewer scene from the replay and dismount data stored on App. Awake
 * instantiates the doll, level, props, vehicle and pose, then hands the replay to the
 * ReplayManager. Start waits one frame, wires the playback controls and starts the replay paused.
 * Play and pause, rewind, fast-forward and the speed steps all work through Time.timeScale, with 0
 * meaning paused. Update keeps the slider on the replay time and switches to paused when the
 * manager stops playing. SaveDialog stores the current replay under a name the user enters, asking
 * again until the name is usable.
 */
using System.Collections;
using ReplaySystem;
using ReplaySystem.Models;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ReplayScene : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and never cleared here, so it points at the most recently awakened viewer.
    /// </summary>
    public static ReplayScene Instanse { get; private set; }

    [SerializeField] private ReplayManager _replayManager;
    [SerializeField] private CameraFollow _cameraFollow;

    [SerializeField] private Text _scoreText;

    [SerializeField] private Transform _floor;
    
    [SerializeField, Space(10f)] private Transform _controls;

    [SerializeField] private Button _showHideButton;
    [SerializeField] private Button _exitButton;

    [SerializeField, Space(10f)] private GameObject _playImage;
    [SerializeField] private GameObject _pauseImage;
    [SerializeField] private Button _playButton;
    [SerializeField] private MyButton _backwardsButton;
    [SerializeField] private MyButton _forwardsButton;
    [SerializeField] private Button _speedDownButton;
    [SerializeField] private Button _speedUpButton;
    [SerializeField] private Slider _slider;
    [SerializeField] private Text _timescaleText;
    [SerializeField] private Button _saveButton;

    private bool _controlsVisible = true;

    private Doll _doll;
    private Vector3 _controlsPosition;
    
    /// <summary>
    /// Playback speeds the speed buttons step through. The default index 2 selects 1, normal speed,
    /// which is also the only step where the doll's slow motion stays on.
    /// </summary>
    private float[] _speeds = new[] {0.2f, 0.5f, 1f};
    private int _defaultSpeedIndex = 2;
    private int _speedIndex;

    private ParticleSystem[] _particles;

    private bool _playing;
    private bool _rewinding;
    private bool _recording;
    
    private void Awake()
    {
        Instanse = this;
        
        Replay replay = App.Replay;
        
        // With no replay there is nothing to build, so no doll is created; Start checks for this
        // and leaves the scene empty.
        if (replay == null)
        {
            return;
        }
        
        DismountData data = App.ReplayData;
        
        // An empty doll name falls back to the first entry of App.DollNames.
        if (string.IsNullOrEmpty(data.DollName))
        {
            _doll = Instantiate(Resources.Load<Doll>("Dolls/" + App.DollNames[0]));
        }
        else
        {
            _doll = Instantiate(Resources.Load<Doll>("Dolls/" + data.DollName));
        }
        
        _doll.transform.SetParent(transform);

        Level level;
        
        if (replay.CustomLevel == null)
        {
            level = Instantiate(Resources.Load<Level>("Levels/" + data.LevelName));
        }
        else
        {
            level = replay.CustomLevel.Load(_floor);
        }
        
        level.transform.parent = transform;
        level.SetPropPlaceholdersVisibility(false);
        
        App.SetLevelColors(_cameraFollow.Camera, level.transform);
        
        // Prop index i is placed on level placeholder i, so PropNames and the level's
        // PropPlaceholders share one indexing. Empty names leave that slot empty.
        for (int i = 0; i < data.PropNames.Length; i++)
        {
            if (string.IsNullOrEmpty(data.PropNames[i]))
            {
                continue;
            }
            
            Prop prop = Instantiate(Resources.Load<Prop>("Props/" + data.PropNames[i]));

            prop.transform.position = level.PropPlaceholders[i].transform.position;
            prop.transform.parent = transform;
            prop.name = "prop" + i;

            Rigidbody[] rbs = prop.GetComponentsInChildren<Rigidbody>();

            // Making every rigidbody kinematic keeps physics from moving the props while the
            // replay plays.
            for (int j = 0; j < rbs.Length; j++)
            {
                rbs[j].isKinematic = true;
            }
        }
        
        level.SpawnForReplay(data.SpawnedIds);
        
        if (!string.IsNullOrEmpty(data.VehicleName))
        {
            Vehicle vehicle = Instantiate(Resources.Load<Vehicle>("Vehicles/" + data.VehicleName));
            vehicle.transform.parent = transform;
            
            _doll.SetPose(vehicle.Poses[data.PoseIndex]);
        }
        else
        {
            // Without a vehicle, PoseIndex selects from every pose under Poses/NoVehicle rather
            // than from a vehicle's Poses list.
            _doll.SetPose(Resources.LoadAll<DollPose>("Poses/NoVehicle/")[data.PoseIndex]);
        }
        
        _doll.ArrowEnd.gameObject.SetActive(false);

        _cameraFollow.Target = _doll.TransformToFollow;
        _replayManager.SetReplay(replay);
        
        MusicManager.Init();
        MusicManager.StopMusic(false);
        
    }

    private IEnumerator Start()
    {
        // Waiting until the end of the first frame lets the FindObjectsOfType calls below see the
        // objects Awake spawned. It also caches _particles before any button can call
        // StopParticles.
        yield return new WaitForEndOfFrame();
        
        AngularVelocity[] avs = FindObjectsOfType<AngularVelocity>();

        for (int i = 0; i < avs.Length; i++)
        {
            avs[i].enabled = false;
        }

        _particles = FindObjectsOfType<ParticleSystem>();

        _controlsPosition = _controls.transform.position;

        _showHideButton.onClick.AddListener(delegate
        { 
            _controlsVisible = !_controlsVisible;

            // Killing running tweens first lets a quick second click reverse the slide from
            // wherever it currently is. The tweens ignore time scale because Time.timeScale is 0
            // while paused.
            Go.killAllTweensWithTarget(_showHideButton.transform);
            Go.killAllTweensWithTarget(_controls);
            
            Go.to(_showHideButton.transform, 0.35f,
                new GoTweenConfig()
                    .eulerAngles(_controlsVisible ? Vector3.zero : Vector3.forward * -180f, false)
                    .setEaseType(GoEaseType.BackOut)
                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
            
            // Hidden controls sit 300 units below the position cached above, and they slide down
            // more slowly than they slide back up.
            Go.to(_controls, _controlsVisible ? 0.35f : 0.5f,
                new GoTweenConfig()
                    .position(_controlsVisible ? _controlsPosition : _controlsPosition + Vector3.down * 300f, false)
                    .setEaseType(GoEaseType.BackOut)
                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        });

        _exitButton.onClick.AddListener(delegate { Loading.Load(App.ReplayFromMenu ? "Menu" : "Game"); });
        _playButton.onClick.AddListener(delegate { SetPlaying(!_playing); });

        // Holding backwards pauses replay events and runs the Rewind coroutine at 4x time scale.
        // If the replay had stopped, it restarts it and jumps to 0.1 before the end so there is
        // something to rewind through.
        _backwardsButton.AddOnDownListener(delegate
        {
            StopParticles();
            
            _replayManager.IsEventsEnabled = false;
            
            StopAllCoroutines();

            Time.timeScale = 4f;
            
            _rewinding = true;
            
            if (!_replayManager.IsPlaying)
            {
                _replayManager.Play(false);
                _replayManager.ReplayTime = _replayManager.ReplayLength - 0.1f;
            }

            _doll.IsUseSlowMo = false;
            
            Go.killAllTweensWithTarget(_doll);
            StartCoroutine(Rewind(-2f));
        });
        
        // On release, speed returns to the current step, or stays at 0 if the viewer was paused.
        _backwardsButton.AddOnUpListener(delegate
        {
            _replayManager.IsEventsEnabled = true;
            
            _rewinding = false;
            
            StopAllCoroutines();
            
            Time.timeScale = _playing ? _speeds[_speedIndex] : 0f;
            _doll.IsUseSlowMo = _speedIndex == _defaultSpeedIndex;
        });
        
        // Fast-forward only raises Time.timeScale to 4 and lets the replay run on its own. Unlike
        // backwards, it starts no coroutine and does not restart a stopped replay.
        _forwardsButton.AddOnDownListener(delegate
        {
            StopAllCoroutines();
            
            Time.timeScale = 4f;
            
            _rewinding = true;
            
            _doll.IsUseSlowMo = false;
            
            Go.killAllTweensWithTarget(_doll);
        });
        
        _forwardsButton.AddOnUpListener(delegate
        {
            _replayManager.IsEventsEnabled = true;
            
            _rewinding = false;
            
            Time.timeScale = _playing ? _speeds[_speedIndex] : 0f;
            _doll.IsUseSlowMo = _speedIndex == _defaultSpeedIndex;
        });
        
        _speedDownButton.onClick.AddListener(delegate { SpeedIndex--; });
        _speedUpButton.onClick.AddListener(delegate { SpeedIndex++; });
        _saveButton.onClick.AddListener(SaveDialog);

        // A replay opened from the menu moves the save button 300 units left.
        if (App.ReplayFromMenu)
        {
            _saveButton.gameObject.transform.position += new Vector3(-300f, 0f, 0f);
        }
        
        App.TweenFromLeft(_showHideButton.transform, true);
        App.TweenFromBottom(_controls.transform, true);
        App.TweenFromTop(_slider.transform, true);
        App.TweenFromRight(_exitButton.transform, true);
        App.TweenFromRight(_scoreText.transform, true);
        App.TweenFromLeft(_saveButton.transform, true);
        
        // With no replay set Awake built no doll, and the scene stays empty.
        if (_doll == null)
        {
            yield break;
        }

        // Setting the speed here needs _doll, which is why this comes after the null check. The
        // replay then starts and is paused straight away, so the user sees the first frame and
        // presses play.
        SpeedIndex = _defaultSpeedIndex;
        
        _cameraFollow.SetPositionToTarget();

        _slider.maxValue = _replayManager.ReplayLength;
        _replayManager.Play(false);
        SetPlaying(false);
    }

    /// <summary>
    /// Out-of-range values are clamped: from index 2, SpeedIndex++ gives 3, which is clamped back
    /// to 2, and the up button is then disabled. While paused, the setter changes only the label
    /// and the buttons, and Time.timeScale stays at 0.
    /// </summary>
    private int SpeedIndex
    {
        get { return _speedIndex; }
        set
        {
            _speedIndex = Mathf.Clamp(value, 0, _speeds.Length - 1);
            _speedDownButton.interactable = _speedIndex > 0;
            _speedUpButton.interactable = _speedIndex < _speeds.Length - 1;

            if (_playing)
            {
                Time.timeScale = _speeds[_speedIndex];
            }

            _timescaleText.text = Sl.GetValue("ReplaySpeed") + _speeds[_speedIndex];
            
            _doll.IsUseSlowMo = _speedIndex == _defaultSpeedIndex;
            Go.killAllTweensWithTarget(_doll);
        }
    }

    private void SetPlaying(bool playing)
    {
        _playing = playing;

        if (playing)
        {
            // Once the replay has reached its end and stopped, pressing play restarts it.
            // Non-looping particles are cleared first so stale bursts do not remain.
            if (!_replayManager.IsPlaying)
            {
                _replayManager.Play(false);
                StopParticles();
            }

            // Assigning the current index to itself reapplies its time scale now that _playing is
            // true.
            SpeedIndex = _speedIndex;
            
            _playImage.SetActive(false);
            _pauseImage.SetActive(true);
        }
        else
        {
            Time.timeScale = 0f;
            
            _playImage.SetActive(true);
            _pauseImage.SetActive(false);
        }
    }

    private void Update()
    {
        // When the manager stops on its own, for example at the end of the replay, the viewer
        // switches to paused so the play icon reappears.
        if (!_replayManager.IsPlaying)
        {
            if (_playing)
            {
                SetPlaying(false);
            }
        }
        
        _slider.value = _replayManager.ReplayTime;
        
        // While _recording is set, a left mouse press restores the hidden UI and pauses playback.
        if (_recording && Input.GetMouseButton(0))
        {
            _recording = false;
            
            StopAllCoroutines();
            
            _showHideButton.gameObject.SetActive(true);
            _controls.gameObject.SetActive(true);
            _exitButton.gameObject.SetActive(true);
            _saveButton.gameObject.SetActive(true);
            _slider.gameObject.SetActive(true);
            
            SetPlaying(false);
        }
    }

    private void OnDestroy()
    {
        App.ReplayFromMenu = false;
        // Clearing App.Replay stops a later scene from reusing this replay.
        App.Replay = null;

        _showHideButton.onClick.RemoveAllListeners();
        _exitButton.onClick.RemoveAllListeners();
        _backwardsButton.RemoveAllListeners();
        _forwardsButton.RemoveAllListeners();
        _saveButton.onClick.RemoveAllListeners();
    }

    private void SaveDialog()
    {
        MessageBox.Show(Sl.GetValue("SaveReplayDialog"),
            new MessageBoxConfig().SetCancelButton(true).SetInputField(true).
                SetOnHideEndAction(delegate(bool ok, string text)
                {
                    if (!ok)
                    {
                        return;
                    }

                    // Both error branches reopen the dialog once their message closes, so the user
                    // keeps being asked until they cancel or a save is attempted. The existence
                    // check uses the raw text, not the corrected name.
                    if (string.IsNullOrEmpty(ReplayManager.CorrectName(text)))
                    {
                        MessageBox.Show(Sl.GetValue("ReplayEmptyDialog"), new MessageBoxConfig().
                            SetOnHideEndAction(delegate { SaveDialog(); }));
                        
                        return;
                    }
                    
                    if (ReplayManager.CheckReplayExist(text))
                    {
                        MessageBox.Show(string.Format(Sl.GetValue("ReplayExistsDialog"), text),
                            new MessageBoxConfig().SetOnHideEndAction(delegate { SaveDialog(); }));
                        
                        return;
                    }

                    if (ReplayManager.SaveReplay(text, App.Replay, App.ReplayData))
                    {
                        // After a successful save the entry is added to the in-memory list, which
                        // is re-sorted. The save button is hidden so the same replay cannot be
                        // saved twice.
                        App.ReplaysData.Add(text, App.ReplayData);
                        App.SortReplaysData();

                        _saveButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        MessageBox.Show(Sl.GetValue("NotEnoughMemoryDialog"), null);
                    }
                }));
    }

    /// <summary>
    /// Runs until StopAllCoroutines. Time.deltaTime is scaled, so at the time scale of 4 set by the
    /// backwards button, a speed of -2 moves the replay about 8 seconds back per real second. The
    /// result is clamped to the range from 0 to ReplayLength.
    /// </summary>
    private IEnumerator Rewind(float speed)
    {
        while (true)
        {
            if (_replayManager.IsPlaying)
            {
                _replayManager.ReplayTime = Mathf.Clamp(
                    _replayManager.ReplayTime + speed * Time.deltaTime,
                    0f, _replayManager.ReplayLength);
            }
            
            yield return new WaitForEndOfFrame();
        }
    }

    private void StopParticles()
    {
        for (int i = 0; i < _particles.Length; i++)
        {
            // Looping systems keep running. Only one-shot systems are cleared and stopped, so
            // their effects do not linger when the replay time jumps.
            if(_particles[i].loop) continue;
            
            _particles[i].Clear(true);
            _particles[i].Stop(true);
        }
    }
}
