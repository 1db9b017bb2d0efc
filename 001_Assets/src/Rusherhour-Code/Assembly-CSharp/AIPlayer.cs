
/// <summary>
/// A player controlled by the game's AI, holding four tuning values and the race it is assigned to.
/// The parameterless constructor zeroes the three weights and sets a 300-second race time, while
/// the database constructor copies all four from a DBAIPlayer record.
/// </summary>
public class AIPlayer : Player {

  private float aggressiveness;
  private float competitiveness;
  private float goodness;
  private float avgRaceTime;

  private Race race;

  public AIPlayer()
  {
    this.aggressiveness = 0;
    this.competitiveness = 0;
    this.goodness = 0;
    this.avgRaceTime = 300;         // valor default: 5 minutos
    this.race = null;
  }

  /// <summary>
  /// Race is not assigned here, so it stays null until the Race setter is used.
  /// </summary>
  public AIPlayer(DBAIPlayer dbAIPlayer, DBPlayer dbPlayer)
    : base(dbPlayer)
  {
    this.competitiveness = dbAIPlayer.Competitiveness;
    this.aggressiveness = dbAIPlayer.Aggressiveness;
    this.goodness = dbAIPlayer.Goodness;
    this.avgRaceTime = dbAIPlayer.AvgRaceTime;
  }

  public Race Race
  {
    get { return race; }
    set { race = value; }
  }

  public float Aggressiveness
  {
    get { return aggressiveness; }
    set { aggressiveness = value; }
  }

  public float Competitiveness
  {
    get { return competitiveness; }
    set { competitiveness = value; }
  }

  public float Goodness
  {
    get { return goodness; }
    set { goodness = value; }
  }

  public float AvgRaceTime
  {
    get { return avgRaceTime; }
    set { avgRaceTime = value; }
  }
}
