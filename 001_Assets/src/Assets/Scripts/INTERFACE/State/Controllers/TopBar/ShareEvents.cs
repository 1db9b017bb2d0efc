/// <summary>
/// The player asked to share: the content shows the social platforms (or the only one's share screen).
/// </summary>
public class ShareEvent
{
}

/// <summary>
/// The player asked for a screenshot to post on a social platform.
/// </summary>
public class ScreenshotEvent
{
}
