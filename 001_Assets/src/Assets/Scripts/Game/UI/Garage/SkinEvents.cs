/// <summary>
/// A skin was chosen in the skins panel.
/// </summary>
public class SkinSelectedEvent
{
    /// <summary>
    /// The chosen skin. It is set only by the constructor.
    /// </summary>
    public Skin Skin { get; private set; }

    public SkinSelectedEvent(Skin skin)
    {
        this.Skin = skin;
    }
}

/// <summary>
/// A skin was bought with game money.
/// </summary>
public class SkinItemBuyedEvent
{
    /// <summary>
    /// The bought skin. It is set only by the constructor.
    /// </summary>
    public Skin Skin { get; private set; }

    public SkinItemBuyedEvent(Skin skin)
    {
        this.Skin = skin;
    }
}

/// <summary>
/// A custom skin is to be deleted.
/// </summary>
public class SkinItemDeleteEvent
{
    /// <summary>
    /// The skin to delete. It is set only by the constructor.
    /// </summary>
    public Skin Skin { get; private set; }

    public SkinItemDeleteEvent(Skin skin)
    {
        this.Skin = skin;
    }
}

/// <summary>
/// Apply a skin to the vehicle in the garage.
/// </summary>
public class ChangeSkinEvent
{
    /// <summary>
    /// Carries the skin as an Item, unlike the other skin events, which carry a Skin.
    /// </summary>
    public Item VehicleSkin { get; private set; }

    public ChangeSkinEvent(Item vehicleSkin)
    {
        this.VehicleSkin = vehicleSkin;
    }
}
