/*
 * Drives a screen post-process that fades in while the player car uses nitro or an accelerator and
 * fades out when it stops. After a RushSpawner reports the player car, the component subscribes to
 * that car's start and stop events. The start and stop routines build a LinearInterpolator ramp of
 * effect strength, and Update turns its value into gray level, blur and vignetting each frame.
 * Nitro and accelerator exclude each other. The post-process is enabled when a ramp up starts and
 * disabled when a ramp down completes.
 */
using RenreTo;
using UnityEngine;

[RequireComponent(typeof(NitroAndAccPostprocess))]
public class NitroAndAcceleratorFx : MonoBehaviour
{
	private NitroAndAccPostprocess nitroAndAcceleratorPostprocess;
	
	private LinearInterpolator anim = null;
   
   public float startNitroLenght = 0.5f;
   public float endNitroLenght = 0.5f;
   
   public float startAcceleratorLenght = 0.5f;
   public float endAcceleratorLenght = 0.5f;
   
   public float vibrationDistanceInX = 0.02f;
   public float vibrationDistanceInY = 0.01f;
   
   public float vibrationSpeedInX = 200;
   public float vibrationSpeedInY = 80;

    private bool isNitro;
    private bool isAcc;

    private PlayerCar playerCar;
	
	private void Awake ()
	{
		nitroAndAcceleratorPostprocess = GetComponent<NitroAndAccPostprocess>();
		// Kept off until a start routine enables it, so no effect is drawn before the first nitro
		// or accelerator use.
		nitroAndAcceleratorPostprocess.enabled = false;
		
		EventBus.Instance.Subscribe<SpawnEvent>(this);
   }
	
   
   private void Update()
   {
		if(anim != null)
		{
			if(anim.HasFinished())
			{
				// A finished ramp down (left above right) turns the post-process off. A finished
				// ramp up leaves it on with the last values written.
				if(anim.LeftValue > anim.RightValue)
				{
					nitroAndAcceleratorPostprocess.enabled = false;
				}
				
				anim = null;
			}
			else
			{
				if (isNitro)
				{
					// Example: at strength 0.5, nitro gives gray 0.5, blur 0.015 and vignetting
					// 0.325, while the accelerator gives no gray and blur 0.01.
					nitroAndAcceleratorPostprocess.grayLevel = anim.Interpolate ();
					nitroAndAcceleratorPostprocess.blurSpread = anim.Interpolate () * 0.03f;
					nitroAndAcceleratorPostprocess.vignetting = anim.Interpolate () * 0.65f;
				}
				else
				{
					nitroAndAcceleratorPostprocess.grayLevel = 0;
					nitroAndAcceleratorPostprocess.blurSpread = anim.Interpolate () * 0.02f;
					nitroAndAcceleratorPostprocess.vignetting = anim.Interpolate () * 0.65f;
				}
			}
		}
   }

   private void OnSpawnEvent(object source, SpawnEvent evt)
    {
        // Subscriptions are set up only from a RushSpawner report that contains the player car,
        // and this is also where playerCar, later read by StartNitroFx, is assigned.
        if ((source is RushSpawner) && evt.SpawnedObejcts.ContainsKey(Constants.PLAYER_GO_NAME))
        {
            GameObject car = evt.SpawnedObejcts[Constants.PLAYER_GO_NAME];
            
            playerCar = car.GetComponent<PlayerCar> ();

            EventBus.Instance.Subscribe<NitroStopEvent>(car, this);
            EventBus.Instance.Subscribe<NitroStartEvent>(car, this);

            EventBus.Instance.Subscribe<AcceleratorStopEvent>(car, this);
            EventBus.Instance.Subscribe<AcceleratorStartEvent>(car, this);
        }
    }
   private void StartAcceleratorFx()
   {
        if (isNitro) {
		    return;
        }

        isAcc = true;
	
		if(anim == null)
		{
			anim = new LinearInterpolator(0, 1, startAcceleratorLenght);
		}
		else
		{	
			// A ramp in progress restarts from its current value, with a length scaled by that
			// value: start length 0.5 at strength 0.4 gives 0.4 to 1 over 0.2 s. A zero value
			// would give zero length, so 0.01 is used instead.
			float newStartNitroLenght = startAcceleratorLenght * anim.Interpolate();
			
			anim = new LinearInterpolator(anim.Interpolate(), 1, (newStartNitroLenght==0?0.01f:newStartNitroLenght));
		}
		
		nitroAndAcceleratorPostprocess.enabled = true;
   }
   
   private void StopAcceleratorFx()
   {
        if (!isAcc) {
		    return;
        }

        isAcc = false;
		if(anim == null)
		{
			anim = new LinearInterpolator(1, 0, endAcceleratorLenght);
		}
		else
		{	
			float newEndNitroLenght =  endAcceleratorLenght * anim.Interpolate();
			
			anim = new LinearInterpolator(anim.Interpolate(), 0,  (newEndNitroLenght==0?0.01f:newEndNitroLenght));
		}
   }
   
   private void StartNitroFx()
   {
        // Ignored when no nitro is left or while the accelerator effect is active.
        if (playerCar.CurrentNitroQuantity <= 0 || isAcc) {
		    return;
        }

        isNitro = true;
	
		if(anim == null)
		{
			anim = new LinearInterpolator(0, 1, startNitroLenght);
		}
		else
		{	
			float newStartNitroLenght = startNitroLenght * anim.Interpolate();
			
			anim = new LinearInterpolator(anim.Interpolate(), 1, (newStartNitroLenght==0?0.01f:newStartNitroLenght));
		}
		
		nitroAndAcceleratorPostprocess.enabled = true;
   }
   
   /// <summary>
   /// Has no active-flag check, unlike StopAcceleratorFx, so with no ramp running it always starts
   /// a full 1 to 0 ramp.
   /// </summary>
   private void StopNitroFx()
   {
        isNitro = false;
		
		if(anim == null)
		{
			anim = new LinearInterpolator(1, 0, endNitroLenght);
		}
		else
		{	
			float newEndNitroLenght = endNitroLenght * anim.Interpolate();
			
			anim = new LinearInterpolator(anim.Interpolate(), 0, (newEndNitroLenght==0?0.01f:newEndNitroLenght));
		}
   }

    private void OnNitroStartEvent(object source, NitroStartEvent evt)
    {
        StartNitroFx ();
    }

    private void OnAcceleratorStartEvent(object source, AcceleratorStartEvent evt)
    {
        StartAcceleratorFx ();
    }

    private void OnNitroStopEvent(object source, NitroStopEvent evt)
    {
        StopNitroFx ();
    }

    private void OnAcceleratorStopEvent(object source, AcceleratorStopEvent evt)
    {
        StopAcceleratorFx ();
    }
}
