/// <summary>
/// A store panel was selected (the source is the StoreItemPanel).
/// </summary>
public class StoreItemSelectedEvent
{
}

/// <summary>
/// A store pack was bought; Reload asks the store to list its packs again.
/// </summary>
public class StoreItemBuyedEvent
{
    public Item Item { get; private set; }
    public bool Reload { get; private set; }

    public StoreItemBuyedEvent(Item item, bool reload)
    {
        Item = item;
        Reload = reload;
    }
}
