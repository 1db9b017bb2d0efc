/// <summary>
/// A race panel was chosen (source: the panel).
/// </summary>
public class RaceSelectedEvent {
	public Race Race { get; private set; }

	public RaceSelectedEvent(Race race) {
		Race = race;
	}
}

/// <summary>
/// A race mode was chosen; its localized name.
/// </summary>
public class RaceModeSelectedEvent {
	/// <summary>
	/// Holds an already localized name, so listeners show it as is rather than translating it.
	/// </summary>
	public string Description { get; private set; }

	public RaceModeSelectedEvent(string description) {
		Description = description;
	}
}
