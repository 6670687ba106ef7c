/*
 * Runs one dismount round: it builds the doll, level, props and optional vehicle from names kept
 * in static fields, wires the on-screen buttons, starts the physics run, counts down once the doll
 * stops, and then records score, goal progress, statistics and replay data. Awake resolves the
 * goal and the default pose list, and the Start coroutine spawns objects and registers listeners.
 * StartSimulation hands control to the doll and vehicle, and the doll's MoveStart and MoveEnd
 * events start and cancel the EndCountDown coroutine. The static pose index, prop names, vehicle
 * name, doll name and manual-mode flag outlive the instance, so reloading the scene with
 * Loading.Load restores the previous setup until Clear resets most of them. Window selections pass
 * through WindowOnElementClick, which handles purchases, and then SelectWindowElement, which swaps
 * the object and stores its name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ReplaySystem;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// The AudioSource fetched in Awake plays the fireworks sound in FireWorks, so the component must
/// be present.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Game : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points at the newest Game once a scene has loaded.
    /// </summary>
    public static Game Instanse { get; private set; }
    /// <summary>
    /// The static fields below survive scene reloads, which is how a RESET through
    /// Loading.Load("Game") keeps the chosen pose, props, vehicle, doll and mode.
    /// </summary>
    private static int _poseIndex;
    /// <summary>
    /// One entry per level prop placeholder; a null or empty entry means that placeholder has no
    /// prop.
    /// </summary>
    private static string[] _propNames;
    /// <summary>
    /// Null or empty means no vehicle; SelectWindowElement stores an empty string when "None" is
    /// picked.
    /// </summary>
    private static string _vehicleName;
    /// <summary>
    /// Real time at which played seconds were last added in OnDestroy; it only grows by whole
    /// seconds.
    /// </summary>
    private static float _lastTime;
    /// <summary>
    /// Clear does not reset this, so the chosen doll stays chosen after returning to the menu.
    /// </summary>
    private static string _dollName;
    /// <summary>
    /// Incremented once per finished dismount in EndCountDown and reset by the free-coins callback;
    /// Start shows the free-coins button once it reaches 5.
    /// </summary>
    private static int _dismountsToVideo;
    /// <summary>
    /// Toggled only by ChangeManualMode; manual mode swaps the play button for the accelerate and
    /// stop buttons.
    /// </summary>
    private static bool _isManualMode;


    [SerializeField]
    [Space(10)]
    private CameraFollow _cameraFollow;
    [SerializeField]
    private ReplayManager _replayManager;
    [SerializeField]
    [Space(10)]
    private ScorePanel _scorePanel;
    [SerializeField]
    private Text _tipText;
    [SerializeField]
    private MyButton _playButton;
    [SerializeField]
    private MyButton _ejectButton;
    [SerializeField]
    private PowerBar _powerBar;
    [SerializeField]
    private Button _prevButton;
    [SerializeField]
    private Button _nextButton;
    [SerializeField]
    private Button _charButton;
    [SerializeField]
    private Button _propsButton;
    [SerializeField]
    private Text _propsTitle;
    [SerializeField]
    private Button _changeModeButton;
    [SerializeField]
    private MyButton _stopButton;
    [SerializeField]
    private MyButton _accelerateButton;
    [SerializeField]
    private GameObject _autoModeImage;
    [SerializeField]
    private GameObject _manualModeImage;
    [SerializeField]
    private GameObject _manualModeLock;
    [SerializeField]
    private Button _vehicleButton;
    [SerializeField]
    private Button _freeCoinsButton;
    [SerializeField]
    private FreeCoinsWindow _freeCoinsWindow;
    [SerializeField]
    private Window _window;
    [SerializeField]
    private Text _endCountText;
    [SerializeField]
    private SpriteRenderer _white;
    [SerializeField]
    private EndScreen _endScreen;
    [SerializeField]
    private GoalPanel _goalPanel;
    [SerializeField]
    private DynamicText _coinsText;
    [SerializeField]
    private Button _pauseButton;
    [SerializeField]
    private Button _replayButton;
    [SerializeField]
    private Indicator _newVehiclesIndicator;
    [SerializeField]
    private Indicator _newPropsIndicator;
    [SerializeField]
    private Indicator _newCharsIndicator;
    [SerializeField]
    private Transform _floor;
    [SerializeField]
    private ParallaxBackGenerator _backGenerator;

    [SerializeField]
    [Space(10)]
    private AudioClip _fireworksSound;

    public ReplayManager ReplayManager { get { return _replayManager; } }
    public Vehicle Vehicle { get; private set; }
    public ScorePanel ScorePanel { get { return _scorePanel; } }
    /// <summary>
    /// The getter reads the displayed counter rather than user data, so the two only agree because
    /// the setter writes both.
    /// </summary>
    public int Coins
    {
        get { return _coinsText.Value; }
        set
        {
            _coinsText.Value = value;
            // Each assignment saves at once, so purchases through this property persist
            // immediately.
            App.UserData.Coins.SetAndSave(value);
        }
    }
    public Goal Goal { get; private set; }
	public Doll Doll { get; private set; }
	public Level Level { get; private set; }

    /// <summary>
    /// Poses used when there is no vehicle or it is disabled; otherwise the vehicle's own Poses
    /// array is used.
    /// </summary>
    private DollPose[] _poses;
    /// <summary>
    /// True while the camera shows the level's prop placeholders; most button handlers ignore input
    /// while it is set.
    /// </summary>
    private bool _propsMode;
    /// <summary>
    /// Placeholder last clicked; SelectWindowElement uses its Index when a prop is chosen.
    /// </summary>
    private PropPlaceholder _propPlaceholder;
    /// <summary>
    /// Instance array, so it is rebuilt on every scene load, while _propNames carries the choices
    /// across loads.
    /// </summary>
    private Prop[] _props;
    /// <summary>
    /// Set when the countdown finishes; after that, doll move events no longer restart or cancel
    /// the countdown.
    /// </summary>
    private bool _completed;
    private AudioSource _audio;
    private bool _isManualModeOpened;
    /// <summary>
    /// Tip color captured in Awake, before any fading, so ShowTip and HideTip can restore full
    /// opacity.
    /// </summary>
    private Color _tipColor;

    /// <summary>
    /// Raised from StartSimulation once the doll, level and vehicle have all been started.
    /// </summary>
    public event Action StartDismount;

    /// <summary>
    /// Resets the carried-over setup before going to the menu; _dollName, _dismountsToVideo and
    /// _lastTime are left as they are.
    /// </summary>
    public void Clear()
    {
        _poseIndex = 0;
        _propNames = null;
        _vehicleName = null;
        _isManualMode = false;
    }

    [ContextMenu("Complete Goal")]
    public void CompleteGoal()
    {
        // Writes a large value into the goal progress; it is only saved if EndCountDown later
        // calls Save.
        if (Goal != null)
            App.UserData.GoalValue.Set(9999999);
    }
    /// <summary>
    /// Starts a run at the given power, which is the power bar value or 1 from the accelerate
    /// button, and retitles the play button so a second press reloads the scene.
    /// </summary>
    private void StartSimulation(float powerRange)
    {
        _playButton.Text = Sl.GetValue("RESET");
        // Recording starts before anything moves, so the replay covers the whole run.
        _replayManager.StartRecord(App.CustomLevel, 15);
        if (!App.IsNullOrDisabled(Vehicle))
        {
            // Subscribed before Doll.StartSimulate so that the vehicle's handler is in place
            // before the doll starts simulating.
            Doll.HoldersBreakForce += Vehicle.AddDollHoldersBreakForce;
        }
        Doll.StartSimulate(powerRange);
        if (!App.IsNullOrDisabled(Vehicle))
        {
            App.TweenFromLeft(_ejectButton.transform, false);
        }
        // The level spawns after the doll starts and before the vehicle does.
        Level.Spawn();
        if (!App.IsNullOrDisabled(Vehicle))
        {
            Vehicle.StartSimulate(powerRange, _isManualMode);
        }

        if (StartDismount != null)
            StartDismount();

        // Start counts are kept only for built-in levels, not custom ones.
        if (App.CustomLevel == null)
            App.UserData.AddStatistics(StatisticsName.StartsCount, 1);

        if (Vehicle != null)
            App.TweenToBottom(_changeModeButton.transform);
        App.TweenToBottom(_prevButton.transform);
        App.TweenToBottom(_nextButton.transform);
        App.TweenToBottom(_charButton.transform);
        App.TweenToBottom(_propsButton.transform);
        App.TweenToBottom(_vehicleButton.transform);
        if (_freeCoinsButton.gameObject.activeSelf)
            App.TweenToLeft(_freeCoinsButton.transform);

        // Quits unless the persistent data path contains all three fixed substrings; a single
        // missing one is enough to quit.
        if (
            (!Application.persistentDataPath.Contains("RalsaNor"))
        || (!Application.persistentDataPath.Contains("Stickman"))
        || (!Application.persistentDataPath.Contains("Dismount")))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Fades the tip from transparent to _tipColor over 0.5 s after Loading.FadeTime; the
    /// TimeScaleIndependentUpdate setting keeps it running while Time.timeScale is 0.
    /// </summary>
    private void ShowTip()
    {
        _tipText.gameObject.SetActive(true);
        Color tipColor = _tipColor;
        _tipText.color = new Color(tipColor.r, tipColor.g, tipColor.b, 0);
        Go.to(_tipText, 0.5f, new GoTweenConfig().colorProp("color", tipColor)
            .setDelay(Loading.FadeTime)
            .setEaseType(GoEaseType.Linear)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    private void HideTip()
    {
        // Pending animations on the tip are killed first, so a delayed fade-in from ShowTip cannot
        // bring the tip back after it has been hidden.
        Go.killAllTweensWithTarget(_tipText);
        Color baseColor = _tipColor;
        Color hiddenColor = new Color(_tipText.color.r, _tipText.color.g, _tipText.color.b, 0);
        Go.to(_tipText, 0.25f, new GoTweenConfig().colorProp("color", hiddenColor)
            .setEaseType(GoEaseType.Linear)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
            .onComplete(tween =>
            {
                // Restoring the full color after deactivating means the next ShowTip starts from
                // the right color.
                _tipText.gameObject.SetActive(false);
                _tipText.color = baseColor;
            }));
    }

    /// <summary>
    /// Runs before Start and before other scripts read Instanse; App.Init comes before any
    /// App.UserData access below.
    /// </summary>
    private void Awake()
	{
		Instanse = this;

        _audio = GetComponent<AudioSource>();
        _tipColor = _tipText.color;
        App.Init();

        // Seeds the random generator with the current millisecond, a value from 0 to 999.
        UnityEngine.Random.seed = DateTime.Now.Millisecond;
		_poses = Resources.LoadAll<DollPose>("Poses/NoVehicle/");

	    if (App.CustomLevel == null)
        {
            // Picks the saved goal index if it is in range, otherwise no goal: with 3 goals, index
            // 2 gives the last goal and index 3 gives null, which means all goals are done.
            Goal = App.UserData.GoalIndex.Value < App.Goals.Count ? App.Goals[App.UserData.GoalIndex.Value] : null;
        }

		// Reset on every load, so a scene always starts at normal speed.
		Time.timeScale = 1;
		MusicManager.Init();
		MusicManager.StopMusic(false);

        // The first doll in App.DollNames is the default until another is chosen.
        if (string.IsNullOrEmpty(_dollName))
            _dollName = App.DollNames[0];

	    _isManualModeOpened = App.UserData.GetItemBuyStatus("Manual Mode");
	    // The lock icon shows until manual mode has been bought.
	    _manualModeLock.gameObject.SetActive(!_isManualModeOpened);
    }

    /// <summary>
    /// A coroutine so it can wait one frame before the entrance animations; listeners are all
    /// registered before that wait.
    /// </summary>
    private IEnumerator Start()
	{
        _endCountText.gameObject.SetActive(false);
        _white.gameObject.SetActive(false);
		_endScreen.gameObject.SetActive(false);
		_replayButton.gameObject.SetActive(false);
		_freeCoinsButton.gameObject.SetActive(false);
        
		// A doll already in the scene takes priority; otherwise the doll named by _dollName is
		// loaded from Resources.
		Doll = FindObjectOfType<Doll>() ?? Instantiate(Resources.Load<Doll>("Dolls/" + _dollName));
		Doll.transform.SetParent(transform);
		_cameraFollow.Target = Doll.TransformToFollow;
        if (App.CustomLevel == null)
        {
            Level = FindObjectOfType<Level>() ?? Instantiate(Resources.Load<Level>("Levels/" + App.CurrentLevelName));
            Level.SetPropPlaceholdersVisibility(false);
        }
        else
        {
            // Custom levels are built on _floor and get the generated parallax background.
            Level = App.CustomLevel.Load(_floor);
            _backGenerator.gameObject.SetActive(true);
        }
        Level.transform.parent = transform;
        App.SetLevelColors(_cameraFollow.Camera, Level.transform);

        Color backColor = App.BackGroundColors[App.UserData.BackGroundColor.Value];
        // Takes the saved background color but keeps the overlay's own alpha, which is the target
        // of the fade-in at the end of a run.
        _white.color = new Color(backColor.r, backColor.g, backColor.b, _white.color.a);

        if (_propNames == null || _propNames.Length != Level.PropPlaceholders.Length)
        {
            // Sized from the level's placeholder count. Later loads of a level with as many
            // placeholders reuse the static array.
            _propNames = new string[Level.PropPlaceholders.Length];
        }
		if (_props == null)
        {
            _props = new Prop[Level.PropPlaceholders.Length];
        }
		// Rebuilds props chosen in earlier runs at their placeholders, skipping empty slots.
		for (int i = 0; i < _propNames.Length; i++)
		{
			if (string.IsNullOrEmpty(_propNames[i]))
            {
                continue;
            }
			_props[i] = Instantiate(Resources.Load<Prop>("Props/" + _propNames[i]));
		    _props[i].transform.position = Level.PropPlaceholders[i].transform.position;
			_props[i].transform.parent = transform;
			// Uses the same "prop" + index naming as SelectWindowElement.
			_props[i].name = "prop" + i;
		}
        // A level without placeholders disables the props button and moves it 500 units down, off
        // screen.
        if (_props.Length == 0)
        {
            _propsButton.interactable = false;
            _propsButton.transform.position += Vector3.down * 500;
        }
        if (!string.IsNullOrEmpty(_vehicleName))
        {
			Vehicle = Instantiate(Resources.Load<Vehicle>("Vehicles/" + _vehicleName));
			Vehicle.transform.parent = transform;
		}

        _playButton.Text = Sl.GetValue("START");
		_ejectButton.gameObject.SetActive(false);
		// The click has three meanings: leave props mode (DONE), start the run (START), or reload
		// the scene (RESET) while the doll is simulating.
		_playButton.AddOnClickListener(() =>
		{
			if (_propsMode)
            {
                _propsMode = false;
                Level.SetPropPlaceholdersVisibility(false);
	            _cameraFollow.IsFollowTarget = true;
                App.TweenFromBottom(_prevButton.transform, false);
                App.TweenFromBottom(_nextButton.transform, false);
                App.TweenFromBottom(_charButton.transform, false);
                App.TweenFromBottom(_propsButton.transform, false);
				App.TweenFromBottom(_vehicleButton.transform, false);
                App.TweenToBottom(_propsTitle.transform);
                _playButton.Text = Sl.GetValue("START");
				// Without a vehicle there is no mode button to bring back.
				if (Vehicle == null)
				{
					return;
				}
				App.TweenFromBottom(_changeModeButton.transform, true);
				// Only manual mode swaps the play button for the accelerate and stop buttons.
				if (!_isManualMode)
				{
					return;
				}
				App.TweenToRight(_playButton.transform);
				App.TweenFromBottom(_accelerateButton.transform, true);
				App.TweenFromBottom(_stopButton.transform, true);
			}
			else
			{
				if (!Doll.IsSimulating)
				{
					// Stopping the power bar animation freezes its value, so the run starts with
					// the power shown at release.
					Go.killAllTweensWithTarget(_powerBar);
					StartSimulation(_powerBar.Value);
				}
				else
				{
			        Go.killAllTweensWithTarget(_prevButton.transform);
			        Go.killAllTweensWithTarget(_nextButton.transform);
			        Go.killAllTweensWithTarget(_charButton.transform);
			        Go.killAllTweensWithTarget(_vehicleButton.transform);
			        Go.killAllTweensWithTarget(_propsButton.transform);

                    // Time scale is reset before reloading so the new scene does not start paused
                    // or slowed.
                    Time.timeScale = 1;
                    Loading.Load("Game");
				}
			}
		});
		_playButton.AddOnDownListener(() =>
		{
		    if (_propsMode || Doll.IsSimulating)
            {
                return;
            }
		    // Pressing starts an endless ping-pong of the power bar value between its current
		    // value and 1; iterations of -1 repeat it until it is killed.
		    Go.to(_powerBar, 0.5f, new GoTweenConfig().floatProp("Value", 1).setEaseType(GoEaseType.QuadIn).setIterations(-1, GoLoopType.PingPong));
		    HideTip();
		});
		_playButton.AddOnEnterListener(() =>
		{
		    // Re-entering with the mouse held restarts charging, but only if no animation is
		    // already running on the bar, so animations do not stack.
		    if (_propsMode || !Input.GetMouseButton(0) || Doll.IsSimulating || Go.tweensWithTarget(_powerBar, false).Count > 0)
            {
                return;
            }
		    Go.to(_powerBar, 0.5f, new GoTweenConfig().floatProp("Value", 1).setEaseType(GoEaseType.QuadIn).setIterations(-1, GoLoopType.PingPong));
            HideTip();
		});
		_playButton.AddOnExitListener(() =>
		{
		    if (_propsMode || Doll.IsSimulating)
            {
                return;
            }
		    // Dragging off the button cancels the charge and resets the bar to 0.
		    Go.killAllTweensWithTarget(_powerBar);
		    _powerBar.Value = 0;
		});

		_ejectButton.AddOnDownListener(() =>
		{
			Doll.Eject();
		});

		_prevButton.onClick.AddListener(PrevPose);
		_nextButton.onClick.AddListener(NextPose);
		_propsButton.onClick.AddListener(() =>
		{
            if (_propsMode || Doll.IsSimulating)
            {
                return;
            }
            _propsMode = true;
		    // The play button stays disabled until the camera has finished moving, so DONE cannot
		    // be pressed mid-move.
		    _playButton.IsEnabled = false;
            Level.SetPropPlaceholdersVisibility(true);
			_cameraFollow.IsFollowTarget = false;

		    Vector3 newCamPosition = Level.CameraPropsPosition;
            // Keeps the camera's own z so only x and y move.
            newCamPosition.z = _cameraFollow.transform.position.z;
            Go.to(_cameraFollow.transform, 0.75f,
                new GoTweenConfig().position(newCamPosition).setEaseType(GoEaseType.ExpoOut).onComplete(tween => _playButton.IsEnabled = true));
            Go.to(_cameraFollow, 0.75f, new GoTweenConfig().floatProp("OrthoSize", Level.CameraPropsOrtho).setEaseType(GoEaseType.ExpoOut));

			App.TweenToBottom(_prevButton.transform);
			App.TweenToBottom(_nextButton.transform);
			App.TweenToBottom(_charButton.transform);
			App.TweenToBottom(_propsButton.transform);
			App.TweenToBottom(_vehicleButton.transform);
			App.TweenFromBottom(_propsTitle.transform, false);
			_playButton.Text = Sl.GetValue("DONE");
			if (Vehicle != null)
			{
				App.TweenToBottom(_changeModeButton.transform);
				// In manual mode the play button comes back as DONE and the accelerate and stop
				// buttons leave; the return skips HideTip, which manual mode has already done.
				if (_isManualMode)
				{
					App.TweenFromRight(_playButton.transform, true);
					App.TweenToBottom(_accelerateButton.transform);
					App.TweenToBottom(_stopButton.transform);
					return;
				}
			}
			HideTip();
		});
		_vehicleButton.onClick.AddListener(() =>
		{
		    if (Doll.IsSimulating)
            {
                return;
            }
			_window.Show(WindowType.Vehicles, _vehicleButton.transform.position);
		});
		_charButton.onClick.AddListener(() =>
        {
            if (Doll.IsSimulating)
            {
                return;
            }
            _window.Show(WindowType.Doll, _charButton.transform.position);
        });
        _freeCoinsButton.onClick.AddListener(() =>
        {
            if (Doll.IsSimulating)
            {
                return;
            }
            // The callback passed to Show resets the dismount count, hides the button and
            // refreshes the new-item counts.
            _freeCoinsWindow.Show(() =>
            {
                _dismountsToVideo = 0;
                App.TweenToLeft(_freeCoinsButton.transform);

                _newVehiclesIndicator.Value = App.GetAvailableVehiclesCount();
                _newPropsIndicator.Value = App.GetAvailablePropsCount();
                _newCharsIndicator.Value = App.GetAvailableDollsCount();
            });
        });

        Level.PropPlaceholderClick += OnPropPlaceholderClick;
		_window.ElementClick += WindowOnElementClick;

		// Pausing only works at a time scale of 1 or 0.2, so it is ignored while already paused at
		// 0.
		_pauseButton.onClick.AddListener(() =>
        {
            if (Doll.TimeScale != 1 && Doll.TimeScale != 0.2f)
            {
                return;
            }
            // The previous scale is kept, so resuming restores slow motion if it was active.
            float timeScale = Doll.TimeScale;
            Doll.TimeScale = 0;

            MessageBox.Show(Sl.GetValue("PauseDialog"),
            new MessageBoxConfig()
            .SetCancelButton(true).SetCancelButtonText(Sl.GetValue("ToMenu"))
            .SetOkButtonText(Sl.GetValue("Resume")).SetOkAction(s => Doll.TimeScale = timeScale)
            .SetCancelAction(s =>
            {
                Doll.TimeScale = timeScale;
                // Going to the menu clears the carried-over setup, so the next game starts fresh.
                Clear();
                Loading.Load("Menu");
            })
            .SetAdditionalButton(App.CustomLevel != null).SetAdditionalButtonText(Sl.GetValue("Editor"))
            .SetAdditionalAction(s =>
            {
                Loading.Load("LevelEditor");
            }));
        });
        _replayButton.onClick.AddListener(() =>
        {
            Loading.Load("Replay");
        });

		// _autoModeImage is active while manual mode is on and _manualModeImage while it is off.
		_autoModeImage.SetActive(_isManualMode);
		_manualModeImage.SetActive(!_isManualMode);
		_changeModeButton.onClick.AddListener(() =>
		{
		    // While locked, a press only offers the purchase; toggling the mode takes a second
		    // press after buying.
		    if (!_isManualModeOpened)
		    {
		        if (App.UserData.Coins.Value < App.MANUAL_MODE_PRICE)
		        {
		            MessageBox.Show(string.Format(Sl.GetValue("NotEnoughMoneyForManual"), "<color=#CCAA00>" + App.MANUAL_MODE_PRICE + "</color>"), null);
		        }
		        else
		        {
		            MessageBox.Show(string.Format(Sl.GetValue("BuyManualDialog"), "<color=#CCAA00>" + App.MANUAL_MODE_PRICE + "</color>"),
		                new MessageBoxConfig().SetOkAction(s =>
		                {
		                    // Going through the Coins setter updates the counter and saves the new
		                    // balance.
		                    Coins = App.UserData.Coins.Value - App.MANUAL_MODE_PRICE;
		                    App.UserData.SetAndSaveItemBuyStatus("Manual Mode", true);
		                    _isManualModeOpened = true;
		                    _manualModeLock.gameObject.SetActive(false);
		                }).SetCancelButton(true));
		        }
		        return;
		    }

		    ChangeManualMode();
		});

		// Outside a run, pressing accelerate starts the run at full power; during a run it sets
		// the vehicle's drive to 1.
		_accelerateButton.AddOnDownListener(() =>
		{
			if (Doll.IsSimulating)
			{
				Vehicle.DismountPower = 1f;
				return;
			}
			StartSimulation(1f);
		});
		_accelerateButton.AddOnUpListener(() =>
		{
			Vehicle.DismountPower = 0f;
		});
		_stopButton.AddOnDownListener(() =>
		{
			// Stop sets the drive to -1, and releasing either button sets it back to 0.
			Vehicle.DismountPower = -1f;
		});
		_stopButton.AddOnUpListener(() =>
		{
			Vehicle.DismountPower = 0f;
		});

		Doll.MoveStart += DollOnMoveStart;
		Doll.MoveEnd += DollOnMoveEnd;
		Doll.BreakHolders += DollOnBreakHolders;

		// Decrementing before NextPose reapplies the carried-over pose: index 2 becomes 1 and
		// NextPose moves it back to 2, and an index past the end wraps to 0.
		_poseIndex--;
		NextPose();

        _scorePanel.ClearScore();
        _scorePanel.SetBestScore(App.UserData.GetLevelRecord(Level.Name));

        // Called before the one-frame wait; the 20 is passed through to the window unchanged.
        _window.Init(20);
		yield return new WaitForEndOfFrame();

	    // In manual mode the play button starts hidden and the tip is hidden, because the
	    // accelerate button starts the run.
	    if (!_isManualMode)
		    App.TweenFromRight(_playButton.transform, true);
	    else
	    {
	        _playButton.gameObject.SetActive(false);
	        HideTip();
	    }

        App.TweenFromBottom(_prevButton.transform, true);
		App.TweenFromBottom(_nextButton.transform, true);
		App.TweenFromBottom(_charButton.transform, true);
		App.TweenFromBottom(_propsButton.transform, true);
		App.TweenFromBottom(_vehicleButton.transform, true);
		if (Vehicle != null)
        {
            App.TweenFromBottom(_changeModeButton.transform, true);
        }
        else
        {
            _changeModeButton.gameObject.SetActive(false);
        }
		if (_isManualMode)
        {
			App.TweenFromBottom(_accelerateButton.transform, true);
            App.TweenFromBottom(_stopButton.transform, true);
		}
        else
        {
            _accelerateButton.gameObject.SetActive(false);
            _stopButton.gameObject.SetActive(false);
        }
		App.TweenFromRight(_scorePanel.transform, true);
		App.TweenFromLeft(_coinsText.transform, true);
		App.TweenFromLeft(_pauseButton.transform, true);
		ShowTip();
        // Sets the counter directly to the saved balance.
        _coinsText.Clear(App.UserData.Coins.Value);

	    _newVehiclesIndicator.Value = App.GetAvailableVehiclesCount();
	    _newPropsIndicator.Value = App.GetAvailablePropsCount();
	    _newCharsIndicator.Value = App.GetAvailableDollsCount();

        if (App.CustomLevel == null)
            _goalPanel.ShowAndHide(Loading.FadeTime, 2f, Goal);

        // The free-coins offer appears after at least 5 finished dismounts and only if the
        // "rewardedVideo" ad is ready.
        if (_dismountsToVideo >= 5 && Advertisement.IsReady("rewardedVideo"))
        {
            App.TweenFromLeft(_freeCoinsButton.transform, true);
        }
    }

    private void OnDestroy()
    {
        // Called before the played-time update below; see EndCountDown for where goal progress is
        // saved.
        App.UserData.GoalValue.Revert();

        _playButton.RemoveAllListeners();
        _ejectButton.RemoveAllListeners();
        _prevButton.onClick.RemoveAllListeners();
        _nextButton.onClick.RemoveAllListeners();
        _vehicleButton.onClick.RemoveAllListeners();
        _charButton.onClick.RemoveAllListeners();
        _freeCoinsButton.onClick.RemoveAllListeners();
        // The Level event and the doll events are unsubscribed explicitly because these objects
        // are not buttons whose listeners can be cleared.
        Level.PropPlaceholderClick -= OnPropPlaceholderClick;
        _window.ElementClick -= WindowOnElementClick;
        _pauseButton.onClick.RemoveAllListeners();
        _replayButton.onClick.RemoveAllListeners();
        Doll.MoveStart -= DollOnMoveStart;
        Doll.MoveEnd -= DollOnMoveEnd;
        Doll.BreakHolders -= DollOnBreakHolders;

	    // Adds whole seconds since the last save. The fraction is carried in _lastTime.
	    int seconds = (int)(Time.realtimeSinceStartup - _lastTime);
	    App.UserData.PlayedTime.Add(seconds);
	    App.UserData.PlayedTime.Save();
	    _lastTime += seconds;
    }

    /// <summary>
    /// Steps back through the current pose set and wraps: with 5 poses, index 0 becomes 4. It is
    /// ignored during a run.
    /// </summary>
    private void PrevPose()
	{
		if (Doll.IsSimulating)
		{
            return;
        }
        // Uses the vehicle's poses whenever a vehicle exists and is enabled, so the same index can
        // point to a different pose after a vehicle change.
        DollPose[] poses = App.IsNullOrDisabled(Vehicle) ? _poses : Vehicle.Poses;
		_poseIndex--;
		if (_poseIndex < 0)
		{
			_poseIndex = poses.Length - 1;
		}
		Doll.SetPose(poses[_poseIndex]);
	}
	/// <summary>
	/// Steps forward and wraps: with 5 poses, index 4 becomes 0.
	/// </summary>
	private void NextPose()
	{
		if (Doll.IsSimulating)
		{
            return;
        }
        DollPose[] poses = App.IsNullOrDisabled(Vehicle) ? _poses : Vehicle.Poses;
		_poseIndex++;
		if (_poseIndex > poses.Length - 1)
        {
            _poseIndex = 0;
        }
		Doll.SetPose(poses[_poseIndex]);
	}

	/// <summary>
	/// Ignored while a window is open, so the stored placeholder cannot change while the props
	/// window is showing.
	/// </summary>
	private void OnPropPlaceholderClick(PropPlaceholder propPlaceholder)
	{
	    if (_window.IsVisible)
        {
            return;
        }
		_propPlaceholder = propPlaceholder;
		// The placeholder's world position is turned into screen coordinates so the window opens
		// next to it.
		_window.Show(WindowType.Props, _cameraFollow.Camera.WorldToScreenPoint(propPlaceholder.transform.position));
	}
	/// <summary>
	/// A locked item is bought first and then selected; a locked item the player cannot afford does
	/// nothing at all.
	/// </summary>
	private void WindowOnElementClick(WindowType windowType, ScrollElement scrollElement)
	{
		if (scrollElement.IsLocked)
		{
		    if (Coins < scrollElement.Price)
		    {
		        return;
		    }
            MessageBox.Show(string.Format(Sl.GetValue("BuyDialog"), scrollElement.Text),
                new MessageBoxConfig().SetOkAction(s =>
                {
                    // Spends through the Coins setter, which saves the balance before the item is
                    // marked as bought.
                    Coins -= scrollElement.Price;
					scrollElement.IsLocked = false;
				    App.UserData.SetAndSaveItemBuyStatus(scrollElement.Name, true);

                    // The new-item counts are refreshed because a purchase changes what is
                    // available.
                    _newPropsIndicator.Value = App.GetAvailablePropsCount();
                    _newVehiclesIndicator.Value = App.GetAvailableVehiclesCount();
                    _newCharsIndicator.Value = App.GetAvailableDollsCount();

                    SelectWindowElement(windowType, scrollElement);
                }).SetCancelButton(true));
		    return;
		}

		SelectWindowElement(windowType, scrollElement);
	}
	/// <summary>
	/// Replaces the chosen kind of object and stores its name in the static fields so it survives
	/// scene reloads; picking the current item changes nothing but still hides the window.
	/// </summary>
	private void SelectWindowElement(WindowType windowType, ScrollElement scrollElement)
	{
		switch (windowType)
		{
			case WindowType.Props:
				// Relies on _propPlaceholder set by OnPropPlaceholderClick, which opens the props
				// window.
				if (_propNames[_propPlaceholder.Index] == scrollElement.Name)
				{
					break;
				}
			    if (_props[_propPlaceholder.Index] != null)
                {
                    Destroy(_props[_propPlaceholder.Index].gameObject);
                }
				_propNames[_propPlaceholder.Index] = scrollElement.Name;
				// The new prop is placed and named exactly as in Start, so a reload rebuilds the
				// same scene.
				_props[_propPlaceholder.Index] = Instantiate(Resources.Load<Prop>("Props/" + _propNames[_propPlaceholder.Index]));
			    _props[_propPlaceholder.Index].transform.position = Level.PropPlaceholders[_propPlaceholder.Index].transform.position;
				_props[_propPlaceholder.Index].transform.parent = transform;
				_props[_propPlaceholder.Index].name = "prop" + _propPlaceholder.Index;
				break;
			case WindowType.Vehicles:
				if (_vehicleName == scrollElement.Name)
				{
					break;
				}
			    if (Vehicle != null)
                {
                    Destroy(Vehicle.gameObject);
                }
				_vehicleName = scrollElement.Name;
				// "None" is stored as an empty string, which Start treats as no vehicle.
				if (_vehicleName == "None")
				{
					_vehicleName = string.Empty;
					Vehicle = null;
				    // Manual mode needs a vehicle, so it is switched off along with the vehicle.
				    if (_isManualMode)
				    {
				        ChangeManualMode();
				    }
				}
				else
				{
					Vehicle = Instantiate(Resources.Load<Vehicle>("Vehicles/" + _vehicleName));
					Vehicle.transform.parent = transform;
				}

				_changeModeButton.gameObject.SetActive(Vehicle != null);

				// Setting -1 makes NextPose choose pose 0, because the new pose set can be shorter
				// than the old one.
				_poseIndex = -1;
				NextPose();
				break;
			case WindowType.Doll:
				if (_dollName == scrollElement.Name)
				{
					break;
				}
				// Handlers are detached from the old doll before it is destroyed and attached to
				// the new one, so events keep reaching this class.
				Doll.MoveStart -= DollOnMoveStart;
				Doll.MoveEnd -= DollOnMoveEnd;
				Doll.BreakHolders -= DollOnBreakHolders;
                Destroy(Doll.gameObject);
				_dollName = scrollElement.Name;
				Doll = Instantiate(Resources.Load<Doll>("Dolls/" + _dollName));
				Doll.transform.SetParent(transform);
				_cameraFollow.Target = Doll.TransformToFollow;
				// Reapplies the current pose index to the new doll, as Start does.
				_poseIndex--;
				NextPose();
				Doll.MoveStart += DollOnMoveStart;
				Doll.MoveEnd += DollOnMoveEnd;
                Doll.BreakHolders += DollOnBreakHolders;
                break;
		}
		_window.Hide();
	}

	/// <summary>
	/// If the doll moves again before the countdown ends, the countdown is stopped and its number
	/// hidden, so a run only ends once the doll stays still.
	/// </summary>
	private void DollOnMoveStart()
	{
	    if (_completed)
        {
            return;
        }
		// StopAllCoroutines stops every coroutine on this component; _completed stops this after
		// the end, so the fireworks started then are not cancelled.
		StopAllCoroutines();
        if (_endCountText.gameObject.activeSelf)
            _endCountText.gameObject.SetActive(false);
    }

    private void DollOnMoveEnd()
	{
	    if (_completed)
        {
            return;
        }
		// With the default amount of 3, the numbers 3, 2 and 1 appear 0.75 s apart, and the run
		// completes 2.25 s after the doll stops unless it moves again.
		StartCoroutine(EndCountDown());
	}

    /// <summary>
    /// When the doll separates from the vehicle, eject no longer applies; in manual mode the drive
    /// is zeroed and the play button returns as RESET.
    /// </summary>
    private void DollOnBreakHolders()
    {
        App.TweenToLeft(_ejectButton.transform);
        if (!_isManualMode)
        {
            return;
        }
        App.TweenToBottom(_stopButton.transform);
        App.TweenToBottom(_accelerateButton.transform);
        Vehicle.DismountPower = 0;
        App.TweenFromRight(_playButton.transform, true);
    }

    /// <summary>
    /// Toggles the mode and disables the button while it shrinks for 0.25 s and grows back over 0.5
    /// s; the icons swap between the two steps, and the button is enabled again at the end.
    /// </summary>
    private void ChangeManualMode()
    {
        _isManualMode = !_isManualMode;
        _changeModeButton.interactable = false;

        Go.to(_changeModeButton.transform, 0.25f,
            new GoTweenConfig()
                .scale(0)
                .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                .onComplete(
                    tween =>
                    {
                        _autoModeImage.SetActive(_isManualMode);
                        _manualModeImage.SetActive(!_isManualMode);
                        Go.to(_changeModeButton.transform, 0.5f,
                            new GoTweenConfig().scale(1)
                                .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                                .setEaseType(GoEaseType.BackOut)
                                .onComplete(tween2 =>
                                {
                                    _changeModeButton.interactable = true;
                                }));
                    }));
        if (_isManualMode)
        {
            HideTip();
            App.TweenToRight(_playButton.transform);
            App.TweenFromBottom(_stopButton.transform, true);
            App.TweenFromBottom(_accelerateButton.transform, true);
        }
        else
        {
            ShowTip();
            App.TweenFromRight(_playButton.transform, true);
            App.TweenToBottom(_accelerateButton.transform);
            App.TweenToBottom(_stopButton.transform);
        }
    }

    /// <summary>
    /// Shows the countdown, then finishes the run: it applies goal progress, shows the record or
    /// completion text and the end screen, updates statistics, and stores replay data.
    /// </summary>
    private IEnumerator EndCountDown(int amount = 3)
	{
		for (int i = 0; i < amount; i++)
		{
			yield return new WaitForSeconds(0.75f);
			// The displayed number counts down: with amount 3 it shows 3, then 2, then 1.
			_endCountText.text = (amount - i).ToString();

            Go.@from(_endCountText.transform, 0.35f, new GoTweenConfig()
                    .scale(0).setEaseType(GoEaseType.BackOut));

            if (!_endCountText.gameObject.activeSelf)
                _endCountText.gameObject.SetActive(true);
        }

		// Set before anything else so later doll move events can no longer cancel the end
		// sequence.
		_completed = true;
		_scorePanel.IsDisabled = true;
		Doll.IsUseSlowMo = false;

	    _dismountsToVideo++;

        // Meters goals add the distance covered; ScoreAlive goals add the score only if the doll
        // survived.
        if (Goal != null && Goal.Type == GoalType.Meters)
		    App.UserData.GoalValue.Add(Doll.TotalMeters);
	    if (Goal != null && Goal.Type == GoalType.ScoreAlive && Doll.IsAlive)
	        App.UserData.GoalValue.Add(ScorePanel.Score);

        yield return new WaitForSeconds(0.75f);
        // Shrinks the font to 45% for the longer message: a size of 100 becomes 45.
        _endCountText.fontSize = Mathf.RoundToInt(_endCountText.fontSize * 0.45f);
		_endCountText.transform.localScale = Vector3.zero;

	    // Compares with the stored record before it is overwritten, so fireworks only start for a
	    // new best.
	    int oldRecord = App.UserData.GetLevelRecord(Level.Name);
	    if (_scorePanel.BestScore > oldRecord)
	    {
            _endCountText.text = Sl.GetValue("LEVEL RECORD");
            App.UserData.SetAndSaveLevelRecord(Level.Name, _scorePanel.BestScore);

	        StartCoroutine(FireWorks());
	    }
	    else
            _endCountText.text = Sl.GetValue("DISMOUNT COMPLETED");
        
        Go.to(_endCountText.transform, 0.5f,
                    new GoTweenConfig()
                    .localPosition(_endCountText.transform.localPosition + new Vector3(0, 150, 0)).scale(1)
                    .setEaseType(GoEaseType.BackOut));

        _white.gameObject.SetActive(true);
        // Fades the overlay from alpha 0 up to the alpha it already has, which Start preserved.
        Go.from(_white, 0.5f, new GoTweenConfig().colorProp("color", new Color(_white.color.r, _white.color.g, _white.color.b, 0)).setEaseType(GoEaseType.Linear));
		Go.to(_playButton.transform, 0.5f,
            new GoTweenConfig()
                .position(_playButton.transform.position + new Vector3(500, 0, 0))
				.setEaseType(GoEaseType.BackOut).onComplete(tween => _playButton.gameObject.SetActive(false)));
		Go.to(_powerBar.transform, 0.5f,
            new GoTweenConfig()
                .position(_powerBar.transform.position + new Vector3(500, 0, 0))
				.setEaseType(GoEaseType.BackOut).onComplete(tween => _powerBar.gameObject.SetActive(false)));

	    if (App.CustomLevel == null)
	    {
		    // On completion the goal index advances and is saved; the next goal is null once the
		    // last one is done.
		    bool gc = Goal != null && Goal.CheckForComplete();
            Goal newGoal = null;
            if (gc)
            {
                App.UserData.GoalIndex.SetAndSave(App.UserData.GoalIndex.Value + 1);
                newGoal = App.UserData.GoalIndex.Value < App.Goals.Count ? App.Goals[App.UserData.GoalIndex.Value] : null;
            }
            _endScreen.Show(Doll, Vehicle, _scorePanel.Scores, Goal, gc, newGoal);

		    if (App.UserData.GetStatistics(StatisticsName.BestScore) < _scorePanel.Score)
		        App.UserData.SetStatistics(StatisticsName.BestScore, _scorePanel.Score);

		    int boneBreaks = Doll.TotalBoneBreaksCount;
		    App.UserData.AddStatistics(StatisticsName.BrokenBones, boneBreaks);
		    if (App.UserData.GetStatistics(StatisticsName.MaxBrokenBones) < boneBreaks)
		        App.UserData.SetStatistics(StatisticsName.MaxBrokenBones, boneBreaks);

		    foreach (var dollPart in Doll.BrokenBones)
		    {
		        // Groups bone breaks by body-part key; keys not listed here are not counted in any
		        // group.
		        switch (dollPart.Key)
                {
                    case "head":
                        App.UserData.AddStatistics(StatisticsName.BrokenHead, dollPart.Value);
		                break;
                    case "armRL":
		            case "armRU":
		            case "armLL":
		            case "armLU":
                        App.UserData.AddStatistics(StatisticsName.BrokenArms, dollPart.Value);
		                break;
                    case "spine1":
		            case "spine2":
		            case "spine3":
                        App.UserData.AddStatistics(StatisticsName.BrokenSpine, dollPart.Value);
		                break;
                    case "legRL":
		            case "legRU":
		            case "footR":
		            case "legLL":
		            case "legLU":
		            case "footL":
                        App.UserData.AddStatistics(StatisticsName.BrokenLegs, dollPart.Value);
		                break;
		        }
		    }
            
		    if (Vehicle != null)
                App.UserData.AddStatistics(StatisticsName.BrokenVehicleParts, Vehicle.GetBrokenPartsCount());

            App.UserData.AddStatistics(StatisticsName.FlipsCount, Doll.TotalFlipCount);
		    if (App.UserData.GetStatistics(StatisticsName.MaxFlipsCount) < Doll.TotalFlipCount)
		        App.UserData.SetStatistics(StatisticsName.MaxFlipsCount, Doll.TotalFlipCount);

		    int airTime = Mathf.RoundToInt(Doll.TotalAirTime);
		    App.UserData.AddStatistics(StatisticsName.AirTime, airTime);
		    if (App.UserData.GetStatistics(StatisticsName.MaxAirTime) < airTime)
		        App.UserData.SetStatistics(StatisticsName.MaxAirTime, airTime);

		    App.UserData.AddStatistics(StatisticsName.TotalDismemberments, Doll.TearedParts.Count);

		    // Progress resets after a completed goal, when there is no goal, or for goals that
		    // must be met in one dismount; otherwise it keeps adding up across runs.
		    if (gc || Goal == null || Goal.InOneDismount)
                App.UserData.GoalValue.Set(0);
		    App.UserData.GoalValue.Save();
		}
		else
        {
            // Custom levels skip goals and statistics; the last argument of Show is true only
            // here.
            _endScreen.Show(Doll, Vehicle, _scorePanel.Scores, null, false, null, true);
        }

        App.TweenToLeft(_pauseButton.transform);
		if (_ejectButton.gameObject.activeSelf)
			App.TweenToLeft(_ejectButton.transform);

		App.Replay = _replayManager.StopRecord();
	    // Copies of the choices and spawn ids, which later runs change in place.
	    var dismountData = new DismountData(Doll.Name, Level.Name, _poseIndex, _vehicleName, (string[])_propNames.Clone(), _scorePanel.Score);
	    if (Level.Spawners.Length > 0)
            dismountData.SpawnedIds = new List<int[]>(global::Level.SpawnIds);
	    App.ReplayData = dismountData;

		if (_isManualMode)
		{
			App.TweenToBottom(_accelerateButton.transform);
			App.TweenToBottom(_stopButton.transform);
		}

        // The replay button appears after a random 0.5 to 1 s delay.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f));

        App.TweenFromRight(_replayButton.transform, false);
    }

    /// <summary>
    /// Runs until it is stopped or the object is destroyed, firing one to three bursts every 0.5 to
    /// 1.5 s at random points around the camera.
    /// </summary>
    private IEnumerator FireWorks()
    {
        ParticleElement particles = ParticlesManager.Get("FireWorks");
        if (particles == null)
            yield break;

        while (true)
        {
            float x = UnityEngine.Random.Range(-1f, 1f);
            // The same x in -1 to 1 sets both the horizontal offset of up to 10 units and the
            // stereo pan, so sound follows position; z is 20 units from the camera.
            Vector3 pos = _cameraFollow.transform.position + new Vector3(x * 10, UnityEngine.Random.Range(-7f, 7f), 20);
            float strength = UnityEngine.Random.Range(0.5f, 1f);
            // The integer Range excludes its upper bound, so count is 1, 2 or 3.
            int count = UnityEngine.Random.Range(1, 4);

            if (App.UserData.Sound.Value)
            {
                _audio.pan = x;
                // Stronger bursts sound lower: a strength of 0.5 gives a pitch of 1, and a
                // strength of 1 gives 0.625.
                _audio.pitch = 1f - (strength - 0.5f) * 0.75f;
                _audio.PlayOneShot(_fireworksSound, strength);
            }
            for (int i = 0; i < count; i++)
            {
                // Each emission varies the strength by up to 0.25 either way.
                particles.Emit(pos, 0f, strength + UnityEngine.Random.Range(-0.25f, 0.25f));
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f));
        }
    }
}
