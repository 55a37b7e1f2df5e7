/// <summary>
/// Plain data pair for a match: number of sets and own team number.
/// </summary>
public class MatchSettings
{
    public int setCount;
    public int ownTeamNumber;
}
