/// <summary>
/// A plain record tying a player, an item and a vehicle together. The parameterless constructor
/// leaves all three null, and each property reads and writes its field directly.
/// </summary>
public class AppliedItem
{
  private Player player;
  private Item item;
  private Vehicle vehicle;

  public AppliedItem()
  {
    player = null;
    item = null;
    vehicle = null;
  }

  public AppliedItem(Player player, Item item, Vehicle vehicle)
  {
    this.player = player;
    this.item = item;
    this.vehicle = vehicle;
  }

  public Player Player
  {
    get { return player; }
    set { player = value; }
  }

  public Item Item
  {
    get { return item; }
    set { item = value; }
  }

  public Vehicle Vehicle
  {
    get { return vehicle; }
    set { vehicle = value; }
  }
}
