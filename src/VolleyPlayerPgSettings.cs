/// <summary>
/// Settings of an online match that the host picks.
/// </summary>
public class VolleyPlayerPgSettings
{
    public enum SET_LENGTH
    {
        SET_LENGTH_7 = 7,
        SET_LENGTH_11 = 11,
        SET_LENGTH_15 = 15
    }
}
