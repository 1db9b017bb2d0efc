/*
 * Flies the camera through a series of cars and reveals one car at a time, then hands over to the
 * scrolling credits list. Each trigger entry either shows the next car or cross-fades to an idle
 * clip, and the two alternate; the idle step schedules a timer that resumes the fly-through after
 * idleTime. The logo group built in Awake is looked up again by name in CreditsList, which
 * replaces this component once every car has been shown.
 */
using UnityEngine;
using RenreTo.Concurrency;
using RenreTo.GUI;
using JsonFx.Json;

[RequireComponent(typeof(Camera))]
public class Credits : MonoBehaviour
{
	public GameObject[] cars;

	public float textDuration = 30.0f;
	public float idleTime = 4.0f;
	public float cameraFov = 70.0f;
	public float flySpeed = 1.0f;

	private int currentCar;
	/// <summary>
	/// Either zero or one. Each trigger entry acts on the current value and then flips it, so
	/// reveal steps and pause steps take turns.
	/// </summary>
	private int action;
	private Timer timer;

	private Group group;
	private Image logo;
	private float time;
	private bool leaving;

	void Awake()
	{
		Loading.Instance.enabled = false;

		CropMarkEffect.Install(0.15f, 0.5f);

		this.currentCar = 0;
		this.action = 0;

		if (cars == null)
		{
			SceneUtils.LoadScene("_Garage", QualityManager.Place.Garage);
		}

		else
		{
			// The timer is only created here, so the pause step in OnTriggerEnter depends on cars
			// being assigned.
			timer = new Timer(OnTimer, idleTime);		
		}


		animation["Default Take"].speed = flySpeed;

		group = new Group("EvvetiaLogoGroup");
		group.SetAllAnchors(true);
		group.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black"));

		const float logoScale = 0.5f;

		logo = new Image("EvvetiaLogo", "GuiFinal/EvvetiaSplash");
		logo.SetWidth(logo.GetImage().width * logoScale);
		logo.SetHeight(logo.GetImage().height * logoScale);
		logo.SetAllAnchors(true);
		group.Add(logo);

		group.SetVisibility(Visibility.Show);
		group.SetWidgetAnimation(new FadeOutAnimation(0.3f, 6), null);
	}

	void Start()
	{
		if (cars != null && cars.Length > 0)
		{
			animation.Play("Default Take");
		}

		MusicManager.Instance.PlayNext();
	}

	void Update()
	{
		gameObject.camera.fieldOfView = cameraFov;

		time += Time.deltaTime;

		// Input is ignored for the first six seconds. After that, a single touch or key press
		// fades the logo group back in and loads the garage four seconds later; leaving keeps this
		// from happening twice.
		if (time > 6 && !leaving)
		{
			if (Input.touchCount > 0 || Input.anyKeyDown)
			{
				leaving = true;
				group.SetWidgetAnimation(new FadeInAnimation(0.3f), null);
				new Timer(OnTimeout, 4).Schedule();
			}
		}
	}

	/// <summary>
	/// With two cars, entries 1 and 3 show cars 0 and 1. Entry 5 hides car 1 and sets currentCar to
	/// -1, and entry 6 swaps this component for CreditsList.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (action == 0)
		{
			Debug.Log("Action0");
			if (currentCar > 0)
			{
				cars[currentCar - 1].SetActive(false);	
			}
	
			if (currentCar < cars.Length)
			{
				cars[currentCar].SetActive(true);
				currentCar++;
			}
	
			else
			{
				currentCar = -1;
			}
		}

		else if (action == 1)
		{
			Debug.Log("Action1 " + currentCar);
			animation.CrossFade("CameraCreditsIdle", 0.5f);

			if (currentCar < 0)
			{
				gameObject.AddComponent<CreditsList>();
				Destroy(this);
				return;
			}

			timer.Schedule();
		}

		action = (action + 1) % 2;
	}

	private void OnTimeout(Timer timer)
	{
		SceneUtils.LoadScene("_Garage", QualityManager.Place.Garage);
	}

	private void OnTimer(Timer timer)
	{
		animation.CrossFade("Default Take", 0.5f);
	}
}
