/*
 * Drives the in-match pause menu and the ways out of a match. Escape or PauseMatch opens the menu,
 * and the settings and confirmation panels chain through HideMenuAndExecuteAction callbacks.
 * Quitting a single-player league or cup first asks for confirmation. On yes, the user's current
 * fixture is recorded as a loss and the other fixtures are simulated and saved. Every quit path
 * ends with a radius tween on SceneFadeOutHole whose completion loads the Menu scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class PauseMenuScript : MonoBehaviour {
  public GameObject PauseMenuBackground;
  public MainMenuHandlers PauseMenu;
  public MainMenuHandlers SettingsPanel;
  public MainMenuHandlers AreYouSurePanel;
  public GameObject ResultHolder;
  public CircleHole SceneFadeOutHole;
  public float FadeOutDuration = 1;
  /// <summary>
  /// Set by PauseMatch and cleared only inside ResumeMatch's callback, so Escape can't reopen the
  /// menu while it is already open.
  /// </summary>
  bool _isGamePaused;

  void Start() {
    PauseMenuBackground.SetActive(false);
  }
  
  void Update() {
    if (Input.GetKeyDown(KeyCode.Escape) && !_isGamePaused) {
      PauseMatch();
    }
  }

  public void PauseMatch() {
    _isGamePaused = true;
    ResultHolder.SetActive(false);
    PauseMenuBackground.SetActive(true);
    PauseMenu.DisplayMenu();
    SoundManager.instance.StopCrowdChant();

    // Time is frozen only in these two scenes. In any other scene the match keeps running behind
    // the menu.
    if (SceneManager.GetActiveScene().name == "SinglePlayerScene" || SceneManager.GetActiveScene().name == "SplitScreenScene") {
      Time.timeScale = 0;
    }
  }

  public void ResumeMatch() {
    // All state is restored after the menu's hide finishes, so the match doesn't resume while the
    // menu is still on screen.
    PauseMenu.HideMenuAndExecuteAction(() => {
      _isGamePaused = false;
      ResultHolder.SetActive(true);
      PauseMenuBackground.SetActive(false);

      if (SceneManager.GetActiveScene().name == "SinglePlayerScene" || SceneManager.GetActiveScene().name == "SplitScreenScene") {
        // Restores the configured game speed rather than 1, because the speed setting is applied
        // through timeScale.
        Time.timeScale = (float)GM.instance.Settings.GameSpeed;
      }
      SoundManager.instance.PlayCrowdChant();
    });
  }

  public void GoToSettings() {
    PauseMenu.HideMenuAndExecuteAction(() => {
      SettingsPanel.DisplayMenu();
    });
  }

  public void CloseSettings() {
    SettingsPanel.HideMenuAndExecuteAction(() => {
      PauseMenu.DisplayMenu();
    });
  }

  public void QuitMatch() {
    // Single-player cup and league quits only open the confirmation panel; QuitYes carries out the
    // actual quit.
    if (GM.instance.GameMode == Globals.GameMode.SinglePlayerCup || GM.instance.GameMode == Globals.GameMode.SinglePlayerLeague) {
      PauseMenu.HideMenuAndExecuteAction(() => {
        AreYouSurePanel.DisplayMenu();
      });
    }
    else {
      GM.instance.RegisterQuit();

      if (PhotonNetwork.connected) {
        PhotonNetwork.Disconnect();
      }

      SoundManager.instance.StopCrowdChant();
      // Tells the Menu scene which screen to open once it loads.
      GM.instance.MenuScreen = Globals.MenuScreen.MainMenu;
      PauseMenu.HideMenuAndExecuteAction(() => {
        PauseMenuBackground.SetActive(false);
        // The tween sets "ignoretimescale" because timeScale may be 0 after a pause. "oncomplete"
        // calls NavigateToSinglePlayerMenu by name on this gameObject, so renaming that method
        // breaks navigation.
        iTween.ValueTo(gameObject, iTween.Hash("from", 200f, "to", 0f, "time", FadeOutDuration, "ignoretimescale", true, "onupdate", (System.Action<object>)((val) => {
          SceneFadeOutHole.radiusPecent = (float)val;
          SceneFadeOutHole.SetAllDirty();
        }), "oncomplete", "NavigateToSinglePlayerMenu"));
      });
    }
  }

  public void NavigateToSinglePlayerMenu() {
    AdsManager.instance.DisplayInterstitial();
    SceneManager.LoadScene("Menu");
  }

  /// <summary>
  /// The save data is updated before the fade starts. The league path returns to the league central
  /// screen and any other mode returns to the cup central screen.
  /// </summary>
  public void QuitYes() {
    GM.instance.RegisterQuit();

    if (GM.instance.GameMode == Globals.GameMode.SinglePlayerLeague) {
      GM.instance.MenuScreen = Globals.MenuScreen.SinglePlayerLeagueCentral;
      SimulateMatchesFromCurrentRound();
    }
    else {
      GM.instance.MenuScreen = Globals.MenuScreen.SinglePlayerCupCentral;
      SimulateMatchesFromCurrentRoundCup();
    }

    // Quitting a confirmed single-player match ends the current win streak.
    GM.instance.Settings.WinStreak = 0;
    AreYouSurePanel.HideMenuAndExecuteAction(() => {
      PauseMenuBackground.SetActive(false);
      iTween.ValueTo(gameObject, iTween.Hash("from", 200f, "to", 0f, "time", FadeOutDuration, "ignoretimescale", true, "onupdate", (System.Action<object>)((val) => {
        SceneFadeOutHole.radiusPecent = (float)val;
        SceneFadeOutHole.SetAllDirty();
      }), "oncomplete", "NavigateToSinglePlayerMenu"));
    });
  }

  public void QuitNo() {
    AreYouSurePanel.HideMenuAndExecuteAction(() => {
      PauseMenu.DisplayMenu();
    });
  }

  /// <summary>
  /// Forfeits the user's fixture in the first unfinished league round and simulates every other
  /// fixture in that round. If that round is the last one and the user tops the standings, a league
  /// win is registered. Missing league, round or fixture makes it return without changes.
  /// </summary>
  private void SimulateMatchesFromCurrentRound() {
    var league = SaveManager.GetSavedLeague();

    if (league == null) {
      return;
    }

    var currentRound = league.Rounds.Where(r => !r.IsFinished).FirstOrDefault();

    if (currentRound == null) {
      return;
    }

    var myFixture = currentRound.Fixtures.Where(f => f.HomeTeamId == league.UserTeamId || f.AwayTeamId == league.UserTeamId).FirstOrDefault();

    if (myFixture == null) {
      return;
    }

    // the user lost automatically
    myFixture.HomeScore = myFixture.HomeTeamId == league.UserTeamId ? 0 : 3;
    myFixture.AwayScore = myFixture.AwayTeamId == league.UserTeamId ? 0 : 3;
    myFixture.MatchFinished = true;

    foreach (var fixture in currentRound.Fixtures) {
      if (fixture == myFixture) {
        continue;
      }

      var result = MatchSimulator.SimulateMatch(fixture.HomeTeamId, fixture.AwayTeamId, GM.instance.GoalsToScore, true);
      fixture.HomeScore = result.HomeScore;
      fixture.AwayScore = result.AwayScore;
      fixture.MatchFinished = true;
    }

    // Saved before the standings check, so the forfeit is kept even if nothing else follows.
    SaveManager.SaveLeague(league);

    // Only a quit in the final round can decide the title, using standings[0] as the leader.
    if (league.Rounds.IndexOf(currentRound) == league.Rounds.Count - 1) {
      var standings = league.CalculateStandings();

      if (standings[0].TeamId == league.UserTeamId) {
        GM.instance.RegisterLeagueWin();
      }
    }
  }

  /// <summary>
  /// Forfeits the user's cup fixture and simulates the rest of that round. It then advances winners
  /// through every later round, so the cup is played to its end without the user, and saves the cup
  /// once at the end.
  /// </summary>
  private void SimulateMatchesFromCurrentRoundCup() {
    var cup = SaveManager.GetSavedCup();

    if (cup == null) {
      return;
    }

    var currentRound = cup.Rounds.Where(r => !r.IsFinished).FirstOrDefault();
    var quitRound = currentRound;

    if (currentRound == null) {
      return;
    }

    var myFixture = currentRound.Fixtures.Where(f => f.HomeTeamId == cup.UserTeamId || f.AwayTeamId == cup.UserTeamId).FirstOrDefault();

    if (myFixture == null) {
      return;
    }

    var userLoses = true;

    // the user lost automatically
    myFixture.HomeScore = myFixture.HomeTeamId == cup.UserTeamId ? 0 : 3;
    myFixture.AwayScore = myFixture.AwayTeamId == cup.UserTeamId ? 0 : 3;
    myFixture.MatchFinished = true;

    foreach (var fixture in currentRound.Fixtures) {
      if (fixture == myFixture) {
        continue;
      }

      var result = MatchSimulator.SimulateMatch(fixture.HomeTeamId, fixture.AwayTeamId, GM.instance.GoalsToScore, false);
      fixture.HomeScore = result.HomeScore;
      fixture.AwayScore = result.AwayScore;
      fixture.MatchFinished = true;
    }

    // Winners of fixtures 2j and 2j+1 fill the home and away slots of fixture j in the next round.
    // For example, with 4 fixtures, 0 and 1 feed next-round fixture 0, and 2 and 3 feed fixture 1.
    var i = cup.Rounds.IndexOf(currentRound);

    if (i < cup.Rounds.Count - 1) {
      for (var j = 0; j < currentRound.Fixtures.Count / 2; j++) {
        var firstFixtureIndex = j * 2;
        var secondFixtureIndex = firstFixtureIndex + 1;
        var fixture = cup.Rounds[i + 1].Fixtures[j];
        fixture.HomeTeamId = currentRound.Fixtures[firstFixtureIndex].WinningTeam();
        fixture.AwayTeamId = currentRound.Fixtures[secondFixtureIndex].WinningTeam();
      }
    }

    if (userLoses) {
      i++;
      // Each later round is simulated in full and its winners are paired into the round after,
      // until the final has been played.
      while (i < cup.Rounds.Count) {
        currentRound = cup.Rounds[i];

        foreach (var fixture in currentRound.Fixtures) {
          var result = MatchSimulator.SimulateMatch(fixture.HomeTeamId, fixture.AwayTeamId, GM.instance.GoalsToScore, false);
          fixture.HomeScore = result.HomeScore;
          fixture.AwayScore = result.AwayScore;
          fixture.MatchFinished = true;
        }

        var j = i + 1;
        if (j < cup.Rounds.Count) {
          for (var k = 0; k < currentRound.Fixtures.Count / 2; k++) {
            var firstFixtureIndex = k * 2;
            var secondFixtureIndex = firstFixtureIndex + 1;
            var fixture = cup.Rounds[j].Fixtures[k];
            fixture.HomeTeamId = currentRound.Fixtures[firstFixtureIndex].WinningTeam();
            fixture.AwayTeamId = currentRound.Fixtures[secondFixtureIndex].WinningTeam();
          }
        }

        // j is already i + 1, so this moves to the next round.
        i = j;
      }
    }
    else if (cup.Rounds.IndexOf(quitRound) == cup.Rounds.Count - 1) {
      GM.instance.RegisterCupWin();
    }

    SaveManager.SaveCup(cup);
  }


}
