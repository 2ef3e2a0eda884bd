/// <summary>
/// Home and away goal counts of a single match.
/// </summary>
public class MatchResult
{
    public int HomeScore { get; set; }
    public int AwayScore { get; set; }
}
