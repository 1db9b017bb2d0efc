/// <summary>
/// A panel showing one race, whose preview loads and unloads separately.
/// </summary>
public interface IRacePanel
{
    void LoadPreview();
    void UnloadPreview();
    void SetRace(Race race);
    void Clear();
}
