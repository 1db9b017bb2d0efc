using Fusion.Social;

/// <summary>
/// A platform was chosen in the SocialPanel (bound from layouts as "PlatformSelectedHandler").
/// </summary>
public delegate void PlatformSelectedHandler(ISocialPlatform platform);
