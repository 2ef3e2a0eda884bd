/*
 * Fills the cup entry screen from the cup stored by SaveManager. With no cup, it hides the flag,
 * clears the labels and disables the continue button with a no-active-cup message. Otherwise it
 * shows the user's flag and name and finds the furthest round holding the user's fixture. It then
 * sets a stage label plus either the next opponent or a final outcome with a view-results prompt.
 * PrepeareToShow relies on ContinueButton, which Start assigns.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class CupMainScript : MainMenuHandlers {
    public GameObject ContinueExistingButton;
    public GameObject CreateNewButton;
    public GameObject ContinueCupText;
    public Button ContinueButton;
    public GameObject Flag;
    public GameObject Name;
    public GameObject CupStage;
    public GameObject CupNextOponent;
    
    public void Start() {
        base.Start();
        // Overwrites any value set in the inspector with the Button on ContinueExistingButton.
        ContinueButton = ContinueExistingButton.GetComponent<Button>();
    }

    public void PrepeareToShow() {        
        // Reset first because the same button and text may still hold a previous call's no-cup
        // state.
        ContinueButton.interactable = true;
        ContinueCupText.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.ContinueExisting");
        var cup = SaveManager.GetSavedCup();
        if (cup == null) {
            // Alpha 0 hides the flag; the cup branch sets it back to white.
            Flag.GetComponent<Image>().color = new Color(0f,0f,0f,0f);
            Name.GetComponent<Text>().text = string.Empty;
            CupStage.GetComponent<Text>().text = string.Empty;
            CupNextOponent.GetComponent<Text>().text = string.Empty;
            ContinueButton.interactable = false;
            ContinueCupText.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.NoActiveCup");
        }
        else {
            var userTeam = GM.instance.Countries.GetCountryWithId(cup.UserTeamId);
            var teamName = SmartLocalization.LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", userTeam.countryCode.ToUpper()));
            Flag.GetComponent<Image>().color = Color.white;
            Flag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", userTeam.countryCode));
            Name.GetComponent<Text>().text = teamName.ToUpper();
            CupStage.GetComponent<Text>().text = string.Empty;
            CupNextOponent.GetComponent<Text>().text = string.Empty;
            ContinueButton.interactable = true;
            int currentRound = 0;
            // The last round listing the user is the furthest they reached; if no round lists
            // them, currentRound stays 0.
            for (int i = 0; i < cup.Rounds.Count; i++) {
                var fixture = cup.Rounds[i].Fixtures.Where(f => f.HomeTeamId == cup.UserTeamId || f.AwayTeamId == cup.UserTeamId).FirstOrDefault();
                if (fixture != null) {
                    currentRound = i;
                }
            }
            if (currentRound == cup.Rounds.Count - 1 ) {                
                // The stage key doubles the fixture count: one fixture in the final gives
                // Cup.RoundOf2, and four fixtures give Cup.RoundOf8.
                CupStage.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.RoundOf" + (cup.Rounds[currentRound].Fixtures.Count * 2).ToString());
                if (cup.Rounds[currentRound].IsFinished) {
                    // The winner is read from the first fixture of the final only.
                    if (cup.Rounds[currentRound].Fixtures[0].WinningTeam() == cup.UserTeamId) {
                        CupNextOponent.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.Winner");
                    }
                    else {
                        CupNextOponent.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.RunnerUp");
                    }

                    // A finished cup keeps the button usable so the results can still be opened.
                    ContinueButton.interactable = true;
                    ContinueCupText.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.ViewResults");
                }
                else {
                    var fixture = cup.Rounds[currentRound].Fixtures[0];
                    var otherCountry = GM.instance.Countries.GetCountryWithId(fixture.HomeTeamId == cup.UserTeamId ? fixture.AwayTeamId : fixture.HomeTeamId);
                    // The opponent is shown by its raw country code appended to the localized
                    // prefix, not by a localized name.
                    CupNextOponent.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("CupMain.Next") + otherCountry.countryCode;
                }
            }
            else {
                CupStage.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.RoundOf" + (cup.Rounds[currentRound].Fixtures.Count * 2).ToString());
                // A finished round that is not the final, with the user in no later round, means
                // elimination.
                if (cup.Rounds[currentRound].IsFinished) {
                    CupNextOponent.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.Eliminated");
                    ContinueButton.interactable = true;
                    ContinueCupText.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cup.ViewResults");
                }
                else {
                    // Finds the user's own fixture in this round, because rounds before the final
                    // can hold several fixtures.
                    var fixture = cup.Rounds[currentRound].Fixtures.Where(f => f.HomeTeamId == cup.UserTeamId || f.AwayTeamId == cup.UserTeamId).First();
                    var otherCountry = GM.instance.Countries.GetCountryWithId(fixture.HomeTeamId == cup.UserTeamId ? fixture.AwayTeamId : fixture.HomeTeamId);
                    CupNextOponent.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("CupMain.Next") + otherCountry.countryCode;
                }
            }
        }
    }

    void Update() {
        
    }
}
