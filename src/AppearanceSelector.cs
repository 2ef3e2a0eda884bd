/*
 * Lets the player step through ball and pitch options loaded from GM.instance, each with its own
 * wrapping index. Update redraws a side's label, preview sprite and locked panel when its index
 * changes or on every tenth frame. It then shows the select button only while neither option is
 * locked. PreselectValues can set both indices by id before or after Start, and the Selected ids
 * read the entries at the current indices.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AppearanceSelector : MonoBehaviour {
	public GameObject PitchPreview;
    public GameObject PitchSelectorLabel;
    public GameObject PitchLockedPanel;
    public GameObject BallPreview;
    public GameObject BallSelectorLabel;
    public GameObject BallLockedPanel;
    public GameObject SelectButton;
    private List<BallOption> _availableBalls;
    private List<PitchOption> _availablePitches;
    /// <summary>
    /// Starting at -1, which no list index equals, makes the first Update draw the pitch.
    /// </summary>
    private int _lastPitchIndex = -1;
    private int _currentPitchIndex;
    private int _lastBallIndex = -1;
    private int _currentBallIndex;

    /// <summary>
    /// Valid only once the pitch list has been loaded by Start or PreselectValues.
    /// </summary>
    public int SelectedPitchId {
        get {
            return _availablePitches[_currentPitchIndex].Id;
        }
    }
    public int SelectedBallId {
        get {
            return _availableBalls[_currentBallIndex].Id;
        }
    }

    public Action<int, int> ActionToCallOnSelect;
    public MainMenuHandlers Caller;

    void Start() {
        Initialize();
    }

    private void Initialize() {
        _availableBalls = GM.instance.Balls.AllBalls();
        _availablePitches = GM.instance.Pitches.AllPitches();
    }

    void Update() {

        // The tenth-frame refresh re-reads IsUnlocked and the label even when the index is
        // unchanged, so the lock panel and text follow changes made elsewhere.
        if (_lastBallIndex != _currentBallIndex || Time.frameCount % 10 == 0) {
            _lastBallIndex = _currentBallIndex;
            var currentBall = _availableBalls[_currentBallIndex];
            Text textComponent = BallSelectorLabel.GetComponent(typeof(Text)) as Text;
            // A ball with Id 0 has its Name looked up as a localization key; any other ball shows
            // its Name uppercased as it is.
            textComponent.text = currentBall.Id != 0 ? currentBall.Name.ToUpper() : SmartLocalization.LanguageManager.Instance.GetTextValue(currentBall.Name);
            Image imageComponent = BallPreview.GetComponent(typeof(Image)) as Image;
            var ballImage = Resources.Load<Sprite>(string.Format(currentBall.PreviewImagePath));
            imageComponent.overrideSprite = ballImage;
            BallLockedPanel.SetActive(!currentBall.IsUnlocked());
        }

        if (_lastPitchIndex != _currentPitchIndex || Time.frameCount % 10 == 0) {
            _lastPitchIndex = _currentPitchIndex;
            var currentPitch = _availablePitches[_currentPitchIndex];
            Text textComponent = PitchSelectorLabel.GetComponent(typeof(Text)) as Text;
            textComponent.text = SmartLocalization.LanguageManager.Instance.GetTextValue(currentPitch.Name);
            Image imageComponent = PitchPreview.GetComponent(typeof(Image)) as Image;
            var previewSprite = Resources.Load<Sprite>(string.Format(currentPitch.PreviewImagePath));
            imageComponent.overrideSprite = previewSprite;
            PitchLockedPanel.SetActive(!currentPitch.IsUnlocked());
        }

        // Reads the panel states set above in this same frame.
        SelectButton.SetActive(!BallLockedPanel.GetActive() && !PitchLockedPanel.GetActive());
    }

    public void NextPitch() {
        // Wraps around: with three pitches, index 2 goes to 0.
        if (_currentPitchIndex == _availablePitches.Count - 1) {
            _currentPitchIndex = 0;
        }
        else {
            _currentPitchIndex++;
        }
    }

    public void PreviousPitch() {
        if (_currentPitchIndex == 0) {
            _currentPitchIndex = _availablePitches.Count - 1;
        }
        else {
            _currentPitchIndex--;
        }
    }

public void NextBall() {
        if (_currentBallIndex == _availableBalls.Count - 1)
        {
            _currentBallIndex = 0;
        }
        else
        {
            _currentBallIndex++;
        }
    }

    public void PreviousBall() {
        if (_currentBallIndex == 0)
        {
            _currentBallIndex = _availableBalls.Count - 1;
        }
        else
        {
            _currentBallIndex--;
        }
    }

    /// <summary>
    /// Can run before Start, so the lists are loaded on demand; Start then reloads them but leaves
    /// these indices as set.
    /// </summary>
    public void PreselectValues(int pitchId, int ballId) {
        if (_availablePitches == null || _availableBalls == null)
        {
            Initialize();
        }
        var pitch = _availablePitches.Find(c => c.Id == pitchId);
        _currentPitchIndex = _availablePitches.IndexOf(pitch); 
        var ball = _availableBalls.Find(c => c.Id == ballId);
        _currentBallIndex = _availableBalls.IndexOf(ball);
    }
}
