/// <summary>
/// Money picked up by a vehicle (source: the vehicle's root GameObject).
/// </summary>
public class MoneyPickupEvent {
	public int Amount { get; private set; }

	public MoneyPickupEvent(int amount) {
		Amount = amount;
	}
}
