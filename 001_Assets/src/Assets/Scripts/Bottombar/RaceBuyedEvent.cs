/// <summary>
/// A locked race was bought with game money.
/// </summary>
public class RaceBuyedEvent {
	/// <summary>
	/// The race that was paid for. It is set only by the constructor.
	/// </summary>
	public Race Race { get; private set; }

	public RaceBuyedEvent(Race race) {
		Race = race;
	}
}
