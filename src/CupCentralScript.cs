/*
 * Drives the cup hub screen from the cup stored by SaveManager. SetMatchParameters writes the
 * user's next fixture into GM.instance: the home and away teams, the user's team, the opponent's
 * difficulty and a three-goal target. PrepareToShow first resets the screen to its next-match
 * state. It then finds the furthest round holding the user's fixture and either shows the opponent
 * or replaces the match panel with an end-of-cup panel. DisplayMenu refreshes the screen through
 * PrepareToShow before showing the menu.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class CupCentralScript : MainMenuHandlers {
    public GameObject HomeFlag;
    public GameObject AwayFlag;
    public GameObject HomeName;
    public GameObject AwayName;
    public GameObject UserControlledHome;
    public GameObject UserControlledAway;
    public GameObject NextGameButton;
    public GameObject NextGameTeamPanel;
    public GameObject CupCompletePanel;
    public GameObject CupCompleteText;

    public void Start() {
        base.Start();
    }

    public void SetMatchParameters() {
        var cup = SaveManager.GetSavedCup();
        // With no saved cup, nothing in GM.instance changes.
        if (cup == null) {
            return;
        }
        // The current round is the first one not yet finished.
        var currentRound = cup.Rounds.Where(r => !r.IsFinished).FirstOrDefault();
        CupFixture fixture = null;
        if (currentRound == null) {
            return;
        }
        // If no fixture in that round includes the user, the method returns and leaves GM.instance
        // as it was.
        fixture = currentRound.Fixtures.Where(f => f.HomeTeamId == cup.UserTeamId || f.AwayTeamId == cup.UserTeamId).FirstOrDefault();
        if (fixture == null ) { 
            return;
        }
        GM.instance.HomeCountry = fixture.HomeTeamId;
        GM.instance.AwayCountry = fixture.AwayTeamId;
        GM.instance.CupCountry = cup.UserTeamId;
        // Difficulty comes from whichever side is not the user: user 5 at home against 9 uses the
        // difficulty of country 9.
        GM.instance.AIDifficulty = fixture.HomeTeamId == cup.UserTeamId ? 
            GM.instance.Countries.GetCountryWithId(fixture.AwayTeamId).Difficulty() :
            GM.instance.Countries.GetCountryWithId(fixture.HomeTeamId).Difficulty();
        GM.instance.GoalsToScore = 3;
    }

    public void PrepareToShow() {
        var cup = SaveManager.GetSavedCup();
        // Set before the null check, so with no saved cup the button stays usable.
        NextGameButton.GetComponent<Button>().interactable = true;
        if (cup == null) {         
            return;
        }
        var userTeam = GM.instance.Countries.GetCountryWithId(cup.UserTeamId);
        HomeFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", userTeam.countryCode));
        var teamName = SmartLocalization.LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", userTeam.countryCode.ToUpper()));
        Text HomeNameLabel = HomeName.GetComponent(typeof(Text)) as Text;
        HomeNameLabel.text = teamName.ToUpper();
        HomeNameLabel.gameObject.SetActive(true);
        HomeNameLabel.color = Color.white;
       
        // Everything below is reset to the next-match state first, because an earlier call may
        // have left the complete panel showing.
        UserControlledHome.GetComponent<Image>().color = Color.white;
        UserControlledAway.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        NextGameButton.GetComponent<Button>().interactable = true;
        NextGameTeamPanel.SetActive(true);
        CupCompletePanel.SetActive(false);
        // Keeps the last round whose fixtures include the user, which is the furthest they
        // reached. With the user in rounds 0 and 1 of three, currentRound is 1; it stays 0 if no
        // round includes them.
        int currentRound = 0;
        for (int i = 0; i < cup.Rounds.Count; i++ ){            
            CupFixture fixture = cup.Rounds[i].Fixtures.Where(f => f.HomeTeamId == cup.UserTeamId || f.AwayTeamId == cup.UserTeamId).FirstOrDefault();
            if (fixture != null) {
                currentRound = i;
            }
        }

        string endText = null;
        string labelText = null;
        // Reaching the last round means the user is in the final.
        if (currentRound == cup.Rounds.Count - 1) {
            labelText = "FINAL";
            if (cup.Rounds[currentRound].IsFinished) {
                // Only the first fixture of the final round is read for the winner.
                if (cup.Rounds[currentRound].Fixtures[0].WinningTeam() == cup.UserTeamId) {
                    endText = "WINNER";                    
                }
                else {
                    endText = "RUNNER UP";
                }
                NextGameButton.GetComponent<Button>().interactable = false ;
                UserControlledHome.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            }
            else {
                CupFixture fixture = cup.Rounds[currentRound].Fixtures[0];
                var otherCountry = GM.instance.Countries.GetCountryWithId(fixture.HomeTeamId == cup.UserTeamId ? fixture.AwayTeamId : fixture.HomeTeamId);
                AwayFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", otherCountry.countryCode));
                var otherCountryName = SmartLocalization.LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", otherCountry.countryCode.ToUpper()));
                AwayName.GetComponent<Text>().text = otherCountryName.ToUpper();
                NextGameButton.GetComponent<Button>().interactable = true;
                NextGameTeamPanel.SetActive(true);
                CupCompletePanel.SetActive(false);
            }
        }
        else {
            labelText = "Cup.RoundOf" + (cup.Rounds[currentRound].Fixtures.Count + 1).ToString();
            // The user appears in no later round, so a finished round here means they did not
            // advance.
            if (cup.Rounds[currentRound].IsFinished) {
                endText =  SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.Eliminated");
                NextGameButton.GetComponent<Button>().interactable = false;
                UserControlledHome.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            }
            else {
                CupFixture fixture = cup.Rounds[currentRound].Fixtures.Where(f => f.HomeTeamId == cup.UserTeamId || f.AwayTeamId == cup.UserTeamId).First();
                var otherCountry = GM.instance.Countries.GetCountryWithId(fixture.HomeTeamId == cup.UserTeamId ? fixture.AwayTeamId : fixture.HomeTeamId);
                AwayFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", otherCountry.countryCode));
                var otherCountryName = SmartLocalization.LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", otherCountry.countryCode.ToUpper()));
                AwayName.GetComponent<Text>().text = otherCountryName.ToUpper();
                NextGameButton.GetComponent<Button>().interactable = true;
                NextGameTeamPanel.SetActive(true);
                CupCompletePanel.SetActive(false);
            }
        }
        // Any end text means the cup is over for the user. The next-game button is disabled, the
        // team panel is hidden and the complete panel shows the text, overriding the settings made
        // in the branches above.
        if (endText != null) {
            NextGameButton.GetComponent<Button>().interactable = false;
            UserControlledHome.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            NextGameTeamPanel.SetActive(false);
            CupCompletePanel.SetActive(true);
            Text endTextLabel = CupCompleteText.GetComponent<Text>();
            endTextLabel.text = endText;
        }
    }

    /// <summary>
    /// Refreshes the screen before handing off to the base DisplayMenu with a null argument.
    /// </summary>
    public void DisplayMenu() { 
        PrepareToShow();
        DisplayMenu(null);
    }

    void Update() {
    }
}
