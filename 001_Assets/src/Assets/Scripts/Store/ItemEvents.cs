/// <summary>
/// An item (vehicle, improvement...) was bought with game money; null when only the money changed.
/// </summary>
public class ItemBuyedEvent
{
    public Item Item { get; private set; }

    public ItemBuyedEvent(Item item)
    {
        Item = item;
    }
}

/// <summary>
/// An improvement was put in (or taken out of) the shopping cart: its stats are previewed.
/// </summary>
public class ShoppingCartEvent
{
    public enum CartAction
    {
        ItemAdded,
        ItemRemoved
    }

    public CartAction Action { get; private set; }
    /// <summary>
    /// The store panel sends null with ItemRemoved, so read the item only for ItemAdded.
    /// </summary>
    public Item Item { get; private set; }

    public ShoppingCartEvent(CartAction action, Item item)
    {
        Action = action;
        Item = item;
    }
}
