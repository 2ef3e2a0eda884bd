/*
 * Fills one bracket cell with a fixture. The score and highlight depend only on whether the match
 * is finished, while names and flags depend only on whether both team ids are set, so the two
 * halves are decided independently. A finished match bolds and tints the strictly higher score; a
 * draw leaves both scores normal and both containers in LoserColor. Team names come from localized
 * "Country.<code>" keys in upper case, and flags come from Resources under "Flags/<code>". The
 * container images are looked up on the first call and reused after that.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CupMatch : MonoBehaviour {

	public GameObject FirstFlag;
	public GameObject FirstName;
	public GameObject FirstScore;

	public GameObject SecondFlag;
	public GameObject SecondName;
    public GameObject SecondScore;

    public GameObject FirstTeamContainer;
    public GameObject SecondTeamContainer;

    public Color NormalColor;
    public Color WinnerColor;
    public Color LoserColor;

    private Image _firstImage;
    private Image _secondImage;

	// Use this for initialization
	void Start () {
		
	}

    public void SetFixture(CupFixture fixture, bool isFinished)
    {

        // Cached on the first SetFixture call, so later calls on the same cell skip GetComponent.
        _firstImage = _firstImage ?? FirstTeamContainer.GetComponent<Image>();
        _secondImage = _secondImage ?? SecondTeamContainer.GetComponent<Image>();

        if (isFinished)
        {
            FirstScore.GetComponent<Text>().text = fixture.HomeScore.ToString();
            SecondScore.GetComponent<Text>().text = fixture.AwayScore.ToString();

            // Example: a 2-1 result makes the home score bold and its container WinnerColor, and
            // leaves the away side normal and LoserColor; a 1-1 result gives neither side bold or
            // WinnerColor.
            FirstScore.GetComponent<Text>().fontStyle = fixture.HomeScore > fixture.AwayScore ? FontStyle.Bold : FontStyle.Normal;
            SecondScore.GetComponent<Text>().fontStyle = fixture.HomeScore < fixture.AwayScore ? FontStyle.Bold : FontStyle.Normal;

            _firstImage.color = (fixture.HomeScore > fixture.AwayScore) ? WinnerColor : LoserColor;
            _secondImage.color = (fixture.HomeScore < fixture.AwayScore) ? WinnerColor : LoserColor;

        } else {
            FirstScore.GetComponent<Text>().text = string.Empty;
            SecondScore.GetComponent<Text>().text = string.Empty;

            FirstScore.GetComponent<Text>().fontStyle = FontStyle.Normal;
            SecondScore.GetComponent<Text>().fontStyle = FontStyle.Normal;

            _firstImage.color = NormalColor;
            _secondImage.color = NormalColor;
        }
            
        // One unknown side is enough to hide both teams: both names read as to be decided, and
        // both flag overrides are cleared so each Image falls back to its own sprite.
        if (fixture.HomeTeamId == 0 || fixture.AwayTeamId == 0) {
            FirstName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("Cup.ToBeDecided");
            SecondName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("Cup.ToBeDecided");

            FirstFlag.GetComponent<Image>().overrideSprite = null;
            SecondFlag.GetComponent<Image>().overrideSprite = null;
        }
        else {
            Country homeTeam = GM.instance.Countries.GetCountryWithId(fixture.HomeTeamId);
            Country awayTeam = GM.instance.Countries.GetCountryWithId(fixture.AwayTeamId);

            FirstName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", homeTeam.countryCode)).ToUpper();
            SecondName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", awayTeam.countryCode)).ToUpper();

            FirstFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", homeTeam.countryCode));
            SecondFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", awayTeam.countryCode));
        }
    }
	
	// Update is called once per frame
	void Update () {
	    
	}
}
