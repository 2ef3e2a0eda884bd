/*
 * Drives the main menu scene. On start it doubles the time scale and opens a circular fade hole,
 * then StartUp picks which sub-menu to animate in from GM.instance.MenuScreen. Every frame the
 * menu camera swings back and forth around the world origin, and once started the music is kept in
 * step with the settings. NavigateAwayAndExecuteAction lowers the pitch and closes the hole before
 * running a caller's action, and EnqueueTutorials fills the shared tutorial queue that TutorialBox
 * displays.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Advertisements;
using SmartLocalization;

public class MainMenuScript : MonoBehaviour
{
    public Camera MenuCamera;
	public float FadeOutDuration = 1;
    public float MaxiumuRotationAngle = 90;
    public float MinimumRotationAngle = 0;
    public float CameraRotationStep = 0.02f;
    public GameObject MenuHandlers;
    public MessageBox MessageBox;
    public TutorialBox TutorialBox;
	/// <summary>
	/// Assigned only in StartUp, so it stays null until the opening fade completes.
	/// </summary>
	private MainMenuEventHandler _menuHandlers;
	private AudioSource _audioSource;
    private Action _action;
    /// <summary>
    /// Stays at 0.01 until StartUp copies CameraRotationStep in, so the camera already drifts
    /// during the intro fade.
    /// </summary>
    private float _currentStep = 0.01f;
    /// <summary>
    /// Running total of degrees turned, kept between MinimumRotationAngle and MaxiumuRotationAngle
    /// by Update.
    /// </summary>
    private float _cumulativeRotation = 0;
    public Statistics Stats;
    public CircleHole SceneFadeOutHole;
    /// <summary>
    /// Keeps Update from touching the music until StartUp has run.
    /// </summary>
    bool _isStarted = false;
	// Use this for initialization
	void Start ()
	{
        Time.timeScale = 2f;
        LanguageManager.SetDontDestroyOnLoad();
		_audioSource = GetComponent<AudioSource>();
        _audioSource.Stop();

		// Opens the fade hole from 0 to 200 in radiusPecent, then calls StartUp by name;
		// SetAllDirty each frame makes the graphic rebuild with the new radius.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 200f, "time", FadeOutDuration, "onupdate", new Action<object>(val => {
			SceneFadeOutHole.radiusPecent = (float) val;
			SceneFadeOutHole.SetAllDirty();
		}), "oncomplete", "StartUp"));
    }

	void StartUp()
	{
        _isStarted = true;
        // Both boxes are activated here but are not enabled until the tween at the end of StartUp
        // finishes.
        MessageBox.gameObject.SetActive(true);
        TutorialBox.gameObject.SetActive(true);
        if(GM.instance.Settings.IsMusicEnabled)
		    _audioSource.Play();
		this._menuHandlers = MenuHandlers.GetComponent<MainMenuEventHandler>();
		MainMenuHandlers menuToAnimate = null;

		if(GM.instance.MenuScreen == Globals.MenuScreen.StartUp)
		{
			menuToAnimate = this._menuHandlers.StartMenuHandler.GetComponent<MainMenuHandlers>();

			// A 1-to-0 tween with an empty onupdate serves only as a delay of FadeOutDuration
			// before the start menu appears.
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", FadeOutDuration, "oncomplete", new Action<object>(obj => {
				menuToAnimate.DisplayMenu();
			}), "onupdate", new Action<object>(val => {
                
            })));
		} else if(GM.instance.MenuScreen == Globals.MenuScreen.MainMenu)
		{
            // Returning screens show the statistics and place the box at once, then show the root
            // menu and request a Google Play login after it has animated in.
            Stats.Show();
			_menuHandlers.PutBoxInFinalPosition();
				iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", FadeOutDuration, "oncomplete", new Action<object>(obj => {
					var menu = this._menuHandlers.RootMenuHandler.GetComponent<MainMenuHandlers>();
					menu.DisplayMenu(() => {
						GM.instance.LoginToGooglePlay();
					});
				}), "onupdate", new Action<object>(val => {
                }))
				);
		} else if(GM.instance.MenuScreen == Globals.MenuScreen.SinglePlayerLeagueCentral)
		{
            Stats.Show();
			_menuHandlers.PutBoxInFinalPosition();
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", FadeOutDuration, "oncomplete", new Action<object>(obj => {
				// League and cup screens call PrepareToShow before DisplayMenu.
				var menu = this._menuHandlers.LeagueCentralHandler.GetComponent<LeagueCentralScript>();
                menu.PrepareToShow();
				menu.DisplayMenu(() => {
					GM.instance.LoginToGooglePlay();
				});

			}), "onupdate", new Action<object>(val => {
			})));
		}
		else if(GM.instance.MenuScreen == Globals.MenuScreen.SinglePlayerCupCentral)
		{
            Stats.Show();
			_menuHandlers.PutBoxInFinalPosition();
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", FadeOutDuration, "oncomplete", new Action<object>(obj => {
				var menu = this._menuHandlers.CupCentralHandler.GetComponent<CupCentralScript>();
                menu.PrepareToShow();
				menu.DisplayMenu(() => {
					GM.instance.LoginToGooglePlay();
				});
			}), "onupdate", new Action<object>(val => {
			})));
		}
        _currentStep = CameraRotationStep;
        // Lasts one second longer than the menu delay, so the message and tutorial boxes start
        // dequeuing after the menu has begun to appear.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", FadeOutDuration + 1d, "oncomplete", new Action<object>(obj => {
            MessageBox.EnableMessageBox();
            TutorialBox.EnableMessageBox();
        }), "onupdate", new Action<object>(val => {
        }) ));
	}
	
	// Update is called once per frame
	void Update ()
	{
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        // The camera swings rather than spins: with step 0.02, minimum 0 and maximum 90, the total
        // climbs past 90, is clamped, and the step flips to -0.02 until the total drops below 0.
        _cumulativeRotation += _currentStep;
        if(_cumulativeRotation > MaxiumuRotationAngle)
        {
            _cumulativeRotation = MaxiumuRotationAngle;
            _currentStep = -Math.Abs(CameraRotationStep);
        }
        if(_cumulativeRotation < MinimumRotationAngle)
        {
            _cumulativeRotation = MinimumRotationAngle;
            _currentStep = Math.Abs(CameraRotationStep);
        }
        MenuCamera.transform.RotateAround(Vector3.zero, Vector3.up, _currentStep);
        if(!_isStarted)
            return;
        // Rechecked every frame, so changing the music setting starts or stops playback without
        // any other call.
        if(GM.instance.Settings.IsMusicEnabled && !_audioSource.isPlaying)
            _audioSource.Play();
        if(!GM.instance.Settings.IsMusicEnabled && _audioSource.isPlaying)
            _audioSource.Stop();
    }

	public void NavigateAwayAndExecuteAction(Action action)
	{
        // A second call before the fade completes replaces the stored action.
        _action = action;
		// Pitch falls from 1 to 0 as the value rises; on completion AnimationComplete stops the
		// audio and runs the action, while the second tween closes the hole over the same time.
		iTween.ValueTo(gameObject, iTween.Hash("from", -0f, "to", 1f, "time", FadeOutDuration, "oncomplete", "AnimationComplete", "onupdate", new Action<object>(val => {
			_audioSource.pitch = 1 - (float) val;
		})));
		iTween.ValueTo(gameObject, iTween.Hash("from", 200f, "to", 0f, "time", FadeOutDuration, "onupdate", new Action<object>(val => {
			SceneFadeOutHole.radiusPecent = (float) val;
			SceneFadeOutHole.SetAllDirty();
		})));
    }

    void AnimationComplete()
    {
        _audioSource.Stop();
        if(_action != null)
            _action();
    }

	public void SetupTutorials()
	{
		// Tutorials are queued only once, because EnqueueTutorials sets TutorialsDisplayed itself.
		if(GM.instance.Settings.TutorialsDisplayed)
			return;

		EnqueueTutorials(true);
	}

    public void DisplayInitialRewardMessage()
    {
        if(GM.instance.Settings.InitialBonusRewarded)
            return;

        GM.instance.RegisterInitialCoinsBonus();
    }

    public void DisplayDailyRewardMessage()
    {
        GM.instance.RegisterDailyBonus();
    }

	/// <summary>
	/// Queues seven tutorial messages with the welcome or six without; being static, it needs no
	/// menu instance.
	/// </summary>
	public static void EnqueueTutorials(bool withWelcome)
	{
		var langMan = LanguageManager.Instance;

		// Texts are looked up when queued, so they stay in the language active at that moment.
		if(withWelcome)
			GM.instance.Tutorials.Enqueue(new Message{
				Icon = "Tutorial01",
				Text = langMan.GetTextValue("Tutorial.Welcome")
			});
		
		GM.instance.Tutorials.Enqueue(new Message{
			Icon = "Tutorial02_1",
			Text = langMan.GetTextValue("Tutorial.HowToShoot1")
		});

		GM.instance.Tutorials.Enqueue(new Message{
			Icon = "Tutorial02_2",
			Text = langMan.GetTextValue("Tutorial.HowToShoot2")
		});

		GM.instance.Tutorials.Enqueue(new Message{
			Icon = "Tutorial02_3",
			Text = langMan.GetTextValue("Tutorial.HowToShoot3")
		});

		GM.instance.Tutorials.Enqueue(new Message{
			Icon = "Tutorial03",
			Text = langMan.GetTextValue("Tutorial.ShootTimeOut")
		});

		GM.instance.Tutorials.Enqueue(new Message{
			Icon = "Tutorial04",
			Text = langMan.GetTextValue("Tutorial.HowToDefend")
		});

		GM.instance.Tutorials.Enqueue(new Message{
			Icon = "Tutorial05",
			Text = langMan.GetTextValue("Tutorial.SplitScreen")
		});


		// Marks tutorials as displayed as soon as they are queued, not when the player has read
		// them.
		GM.instance.Settings.TutorialsDisplayed = true;
    }
}
