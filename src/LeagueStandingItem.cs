/*
 * Fills one row of the league table from a standing with the position, the team's country code and
 * flag, and the played, won, drawn, lost, goals scored, goals conceded and points columns as plain
 * numbers. The row background alternates with the position. Each referenced child object must
 * carry the Text or Image component read here.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueStandingItem : MonoBehaviour
{
    public GameObject PositionObject;
    public GameObject TeamNameObject;
    public GameObject TeamFlagObject;
    public GameObject GamesPlayedObject;
    public GameObject GamesWonObject;
    public GameObject GamesDrawnObject;
    public GameObject GamesLostObject;
    public GameObject GoalsScoredObject;
    public GameObject GoalsConcededObject;
    public GameObject PointsObject;

    public Color NormalColor = Color.white;
    public Color AlternatingColor = Color.green;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Updates ui to reflect the supplied standing information.
    /// </summary>
    /// <param name="standing"></param>
    /// <param name="position"></param>
    public void SetStandings(LeagueStanding standing, int position)
    {
        PositionObject.GetComponent<Text>().text = position.ToString();
        // Odd positions get NormalColor and even ones AlternatingColor, so the top row uses
        // NormalColor.
        GetComponent<Image>().color = position % 2 == 1 ? NormalColor : AlternatingColor;

        var country = GM.instance.Countries.GetCountryWithId(standing.TeamId);
        // The team column shows the country code as stored rather than a localized name.
        TeamNameObject.GetComponent<Text>().text = country.countryCode;
        GamesPlayedObject.GetComponent<Text>().text = standing.GamesPlayed.ToString();
        GamesWonObject.GetComponent<Text>().text = standing.GamesWon.ToString();
        GamesDrawnObject.GetComponent<Text>().text = standing.GamesDrawn.ToString();
        GamesLostObject.GetComponent<Text>().text = standing.GamesLost.ToString();
        GoalsScoredObject.GetComponent<Text>().text = standing.GoalsScored.ToString();
        GoalsConcededObject.GetComponent<Text>().text = standing.GoalsConceded.ToString();
        PointsObject.GetComponent<Text>().text = standing.Points.ToString();
        // Flags load from the Resources folder "Flags" by country code, shown through
        // overrideSprite.
        TeamFlagObject.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>($"Flags/{country.countryCode}");

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
