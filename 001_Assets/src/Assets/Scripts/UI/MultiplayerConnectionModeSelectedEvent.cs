/// <summary>
/// Event carrying whether the player chose to create or join a network game.
/// </summary>
public class MultiplayerConnectionModeSelectedEvent {

	public enum ConnectionMode {
		CreateNetworkGame,
		JoinNetworkGame
	}

	public MultiplayerConnectionModeSelectedEvent(ConnectionMode mode) {
		Mode = mode;
	}

	public ConnectionMode Mode { get; private set; }
}
