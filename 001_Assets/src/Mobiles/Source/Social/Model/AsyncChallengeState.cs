/// <summary>
/// State of an async challenge; the names are the ones the challenge server sends in "State".
/// </summary>
public enum AsyncChallengeState
{
    Pending,
    Accepted,
    Declined,
    Completed,
    Closed,
    Invalid
}
