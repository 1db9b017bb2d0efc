/// <summary>
/// Holds only an identifier, taken from an int or a DBStory record and read-only afterwards.
/// </summary>
public class Story {

    #region attributes

    private int id;

    #endregion

    #region constructors

    public Story(int id) {
        this.id = id;
    }

    public Story(DBStory dbStory) {
        this.id = dbStory.Id;
    }

    #endregion

    #region mutators

    public int Id {
        get { return this.id; }
    }

    #endregion
}
