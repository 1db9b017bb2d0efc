/// <summary>
/// The game was paused or resumed from the Hud.
/// </summary>
public class PauseEvent {
	public bool PausedGame { get; private set; }

	public PauseEvent(bool pausedGame) {
		PausedGame = pausedGame;
	}
}
