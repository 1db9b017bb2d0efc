using System;

using RenreTo.Persistence;

/// <summary>
/// Model of the entity AIPlayer
/// </summary>
[DBTable(false)]
public class DBAIPlayer
{

    /// <summary>
    /// The id is primary but not autoincremental, so it has to be supplied. The second constructor
    /// takes it from the AIPlayer.
    /// </summary>
    [DBField(Primary=true)]
    private int id;

    [DBField(Nullable=false)]
    private float aggressiveness;

    [DBField(Nullable=false)]
    private float competitiveness;

    [DBField(Nullable=false)]
    private float goodness;

    /// <summary>
    /// Neither constructor sets avgRaceTime, so it stays 0 until AvgRaceTime is assigned.
    /// </summary>
    [DBField(Nullable=false)]
    private float avgRaceTime;

	[DBField(Nullable=false)]
	private int raceId;

    [NonEncryptable]
    [DBField()]
    private string checksum;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBAIPlayer"/> class.
	/// This constructor is used by the SqliteManager to create DBAIPlayers after queries
	/// </summary>
	public DBAIPlayer () {
        // -1 stands for no id and no race. It is the same raceId used below when the AIPlayer has
        // no Race.
        this.id = -1;
        this.aggressiveness = 0f;
        this.competitiveness = 0f;
        this.goodness = 0f;
        this.raceId = -1;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBAIPlayer"/> class.
	/// </summary>
	/// <param name="aiPlayer">received AIPlayer</param>
	public DBAIPlayer ( AIPlayer aiPlayer )
    {
        this.id = aiPlayer.Id;
        this.aggressiveness = aiPlayer.Aggressiveness;
        this.competitiveness = aiPlayer.Competitiveness;
        this.goodness = aiPlayer.Goodness;
        // Race is optional. Without one, raceId is -1 rather than 0, so no race is never confused
        // with a race whose id is 0.
        if ( aiPlayer.Race != null )
            this.raceId = aiPlayer.Race.ID;
        else
            this.raceId = -1;
	}

	/// <summary>
	/// Gets the Id of the AIPlayer
	/// </summary>
	/// <value>The Id of the AIPlayer</value>
	public int Id
	{
        get
        {
            return this.id;
        }
        set
        {
            this.id = value;
        }
	}

	/// <summary>
	/// Gets or sets the aggressiveness
	/// </summary>
	/// <value>The aggressiveness</value>
	public float Aggressiveness
	{
        get
        {
            return this.aggressiveness;
        }
        set
        {
            this.aggressiveness = value;
        }
	}

	/// <summary>
	/// Gets or sets the competitiveness
	/// </summary>
	/// <value>The competitiveness</value>
	public float Competitiveness
	{
        get
        {
            return this.competitiveness;
        }
        set
        {
            this.competitiveness = value;
        }
	}

	/// <summary>
	/// Gets or sets the goodness
	/// </summary>
	/// <value>The goodness</value>
	public float Goodness
	{
        get
        {
            return this.goodness;
        }
        set
        {
            this.goodness = value;
        }
	}

    /// <summary>
    /// Gets the avgRaceTime
    /// </summary>
    /// <value>The avgRaceTime</value>
    public float AvgRaceTime
    {
        get
        {
            return this.avgRaceTime;
        }
        set
        {
            this.avgRaceTime = value;
        }
    }

    /// <summary>
    /// -1 when the AIPlayer has no race linked.
    /// </summary>
    public int RaceId
    {
        get
        {
            return this.raceId;
        }

        set
        {
            this.raceId = value;
        }
    }
}
