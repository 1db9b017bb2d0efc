/// <summary>
/// The kind of race being played, kept in the session under Constants.RACE_TYPE.
/// </summary>
public enum RaceType
{
    /// <summary>
    /// Only member, so default(RaceType) is Rush.
    /// </summary>
    Rush
}
