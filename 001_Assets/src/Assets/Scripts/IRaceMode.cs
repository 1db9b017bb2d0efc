/// <summary>
/// The rules of a race mode (elimination, challenge...): InitRace spawns the field, StartRace starts the clock.
/// </summary>
public interface IRaceMode {
	void InitRace();
	void StartRace();
}
