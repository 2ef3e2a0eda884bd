/*
 * Fills one fixture row of a league schedule with the score or a localized "versus" label, a
 * striped background, and each team's localized upper-case name and flag. Teams are resolved from
 * their ids to countries. The country code then keys both the localization lookup and the flag
 * sprite path. Each child object assigned in the inspector must carry the Text or Image component
 * read here.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueFixtureItem : MonoBehaviour
{
    public GameObject HomeTeamName;
    public GameObject AwayTeamName;
    public GameObject HomeTeamFlag;
    public GameObject AwayTeamFlag;
    public GameObject Score;

    public Color NormalColor = Color.white;
    public Color AlternatingColor = Color.green;

    /// <summary>
    /// Updates ui to reflect the supplied fixture information.
    /// </summary>
    /// <param name="fixture"></param>
    /// <param name="isFinished"></param>
    /// <param name="index"></param>
    public void SetFixture(LeagueFixture fixture, bool isFinished, int index)
    {
        // When the round is unfinished, the localized "Fixture.Versus" text replaces the score, so
        // no score is displayed for it.
        if (isFinished)
        {
            Score.GetComponent<Text>().text = $"{fixture.HomeScore} : {fixture.AwayScore}";
        }
        else
        {
            Score.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("Fixture.Versus");
        }
        // Callers pass a 1-based index, so index 1 gets NormalColor, index 2 gets
        // AlternatingColor, and so on alternately.
        GetComponent<Image>().color = index % 2 == 1 ? NormalColor : AlternatingColor;

        Country homeTeam = GM.instance.Countries.GetCountryWithId(fixture.HomeTeamId);
        Country awayTeam = GM.instance.Countries.GetCountryWithId(fixture.AwayTeamId);

        HomeTeamName.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue($"Country.{homeTeam.countryCode}").ToUpper();
        AwayTeamName.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue($"Country.{awayTeam.countryCode}").ToUpper();

        // Flags load from the Resources folder "Flags" by country code, and overrideSprite shows
        // them in place of the Image's base sprite.
        HomeTeamFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>($"Flags/{homeTeam.countryCode}");
        AwayTeamFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>($"Flags/{awayTeam.countryCode}");
    }
}
