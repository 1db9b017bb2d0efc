// Achievement ids by name (the numbers the other callers use).
static class AchievementId
{
  public const int LONG_LIVE_IVORY = 24;
  public const int CONTENT_SHARED = 26;
  public const int KILL_AND_SHARE = 27;
}
