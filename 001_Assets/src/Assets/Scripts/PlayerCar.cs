/*
 * Extends Car with a running money total from pickup events. It also announces nitro and
 * accelerator stop events after the base class has reset the engine.
 */
using UnityEngine;

public class PlayerCar : Car{

	private float gatheredMoney;

	public float GatheredMoney{
		get{
			return gatheredMoney;
		}
	}

	protected override void InternalAwake(){
		EventBus.Instance.Subscribe<MoneyPickupEvent>(gameObject, this);
	}

	protected override void OnNitroDepleted (bool resetQuantity){
		base.OnNitroDepleted(resetQuantity);
		// Sent after the base reset, so it carries the quantity left: 0 after running dry, or the
		// remainder after braking.
		EventBus.Instance.Dispacth(gameObject, new NitroStopEvent(CurrentNitroQuantity));
	}
	
	protected override void OnAccelerationEnded (){
		base.OnAccelerationEnded();
		EventBus.Instance.Dispacth(gameObject, new AcceleratorStopEvent());
	}

	/// <summary>
	/// Amounts add up with no cap.
	/// </summary>
	private void OnMoneyPickupEvent(object source, MoneyPickupEvent evt){
		gatheredMoney += evt.Amount;
	}
}
