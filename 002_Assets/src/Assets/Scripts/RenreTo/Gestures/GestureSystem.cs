/*
 * Each LateUpdate, copies Unity's touches into a Touches map keyed by finger id and passes it,
 * with the previous frame's map, to a fixed list of gesture recognizers. Each recognizer is built
 * with a reference to this component. The public Perform methods raise the matching events, and
 * touch begin and end also keep a running touch count. One instance is cached in a static field,
 * found or created on demand on a root GameObject, and cleared on quit or on a level load when not
 * persistent.
 */
using RenreTo.Gestures;
using System.Collections.Generic;
using UnityEngine;
using System;


public class GestureSystem : MonoBehaviour
{
	private static readonly string DEFAULT_GAMEOBJECT_NAME = "_GestureSystem";
	private static readonly string DEFAULT_GAMEOBJECT_PATH = "/" + DEFAULT_GAMEOBJECT_NAME;
	
	public static readonly float TIME_BETWEEN_TAPS = 0.25f;
	public static readonly int TAP_POSITION_TOLERANCE = 1;
		
	#region Singleton
	private static GestureSystem instance = null;
	/// <summary>
	/// Set on quit so that SharedInstance then returns null instead of creating a new host object
	/// during teardown.
	/// </summary>
	private static bool shutdown = false;
	#endregion


	/// <summary>
	/// Each private delegate backs the event below it, and its Perform method checks it for null,
	/// which is its value when nothing is subscribed.
	/// </summary>
	private RenreTo.Gestures.TouchBeganHandler TouchBeganInvoker;	
	public event RenreTo.Gestures.TouchBeganHandler OnTouchBegan
	{
		add
		{
			TouchBeganInvoker += value;
		}
		remove
		{
			TouchBeganInvoker -= value;
		}
	}
	
	private RenreTo.Gestures.TouchEndedHandler TouchEndedInvoker;	
	public event RenreTo.Gestures.TouchEndedHandler OnTouchEnded
	{
		add
		{
			TouchEndedInvoker += value;
		}
		remove
		{
			TouchEndedInvoker -= value;
		}
	}
	
	private RenreTo.Gestures.TapHandler TapInvoker;	
	public event RenreTo.Gestures.TapHandler OnTap
	{
		add
		{
			TapInvoker += value;
		}
		remove
		{
			TapInvoker -= value;
		}
	}
	
	private RenreTo.Gestures.DragHandler DragInvoker;	
	public event RenreTo.Gestures.DragHandler OnDrag
	{
		add
		{
			DragInvoker += value;
		}
		remove
		{
			DragInvoker -= value;
		}
	}
	
	private RenreTo.Gestures.PinchHandler PinchInvoker;	
	public event RenreTo.Gestures.PinchHandler OnPinch
	{
		add
		{
			PinchInvoker += value;
		}
		remove
		{
			PinchInvoker -= value;
		}
	}
	
	private RenreTo.Gestures.RotateHandler RotateInvoker;	
	public event RenreTo.Gestures.RotateHandler OnRotate
	{
		add
		{
			RotateInvoker += value;
		}
		remove
		{
			RotateInvoker -= value;
		}
	}
	
	private RenreTo.Gestures.PatternHandler PatternInvoker;
	public event RenreTo.Gestures.PatternHandler OnPattern
	{
		add
		{
			PatternInvoker += value;
		}
		remove
		{
			PatternInvoker -= value;
		}
	}
	
	private RenreTo.Gestures.MultiDragHandler MultiDragInvoker;
	public event RenreTo.Gestures.MultiDragHandler OnMultiDrag
	{
		add
		{
			MultiDragInvoker += value;
		}
		remove
		{
			MultiDragInvoker -= value;
		}
	}
	
	/// <summary>
	/// Lookup order is the cached instance, then a root object found by absolute path (created if
	/// absent), then its existing component (added if absent).
	/// </summary>
	public static GestureSystem SharedInstance 
	{
		get 
		{
			if(instance == null && !shutdown)
			{
				GameObject hostObject = GameObject.Find(DEFAULT_GAMEOBJECT_PATH);
				if(hostObject == null)
				{
					hostObject = new GameObject(DEFAULT_GAMEOBJECT_NAME);				
				}
				instance = hostObject.GetComponent<GestureSystem>();			
				if(instance == null)
				{
					instance = hostObject.AddComponent<GestureSystem>();	
				}
			}
			return instance;
		}
	}
	
	public static bool Exists()
	{
		return instance != null;
	}
	
	public bool dontDestroyOnLoad = false;
	public Texture2D touchTexture;
	
	public bool Initialized
	{
		get
		{
			return initialized;
		}
	}

    private bool initialized = false;

    void Awake()
    {
		Input.multiTouchEnabled = true;
		
        // Awake always overwrites the static field, so a component that wakes later replaces the
        // cached one.
        instance = this;
		AddGestures();		

        if (touchTexture == null)
        {
            touchTexture = (Texture2D)Resources.LoadAssetAtPath("Assets/Scripts/RenreTo/Gestures/touch.png", typeof(Texture2D));
        }

		if (dontDestroyOnLoad)
		    DontDestroyOnLoad(this);
	}

	
	void Start()
	{
		initialized = true;
	}
	
	private int touchCount = 0;
	
	private Touches touches = new Touches();
	private Touches lastTouches = new Touches();
	
	void LateUpdate()
	{
        try
        {
                // A new map is built every frame so that lastTouches still holds the previous
                // frame's object; clearing and reusing one map would make both names refer to the
                // same data.
                touches = new Touches();

                foreach (Touch touch in Input.touches)
                {
                    touches.Add(touch.fingerId, new TouchInfo(touch));
                }

			// Recognizers only run on frames with touches, but lastTouches is still replaced, so
			// after an empty frame the next frame's recognizers see no previous touches.
			if(touches.Count > 0)
			{
                Recognize(ref touches);
			}

			lastTouches = touches;
            
        }
        catch (Exception e)
        {
            // Exceptions are logged and swallowed; if one is thrown before the assignment above,
            // lastTouches keeps the older frame.
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
        }
	}
	
	void OnDisable()
	{
		// During a level load a non-persistent component releases the static field so
		// SharedInstance will look again, while a persistent one drops its recognizers, which
		// OnEnable rebuilds if the load is still in progress.
		if(Application.isLoadingLevel && !dontDestroyOnLoad)
		{
			instance = null;
		}
		else if(Application.isLoadingLevel && dontDestroyOnLoad)
		{
			for(int i = gestures.Count-1; i >= 0; --i)
			{
				gestures.RemoveAt(i);
			}		
			gestures = null;
		}
	}

	void OnEnable()
	{
		if(Application.isLoadingLevel && dontDestroyOnLoad)
		{
			AddGestures();
		}
	}
	
	private List<Gesture> gestures = new List<Gesture>();
	void AddGestures()
	{
		gestures = new List<Gesture>();		
		gestures.Add(new TouchBeganGesture(this));
		gestures.Add(new TouchEndedGesture(this));
		gestures.Add(new TapGesture(this));
		gestures.Add(new DragGesture(this));
		gestures.Add(new PinchGesture(this));	
		gestures.Add(new RotateGesture(this));	
		gestures.Add(new MultiDragGesture(this));
        gestures.Add(new PatternGesture(this));	
	}
	
	void OnApplicationQuit()
	{
		shutdown = true;
		instance = null;		
	}
	
	public int TouchCount
	{
		get
		{
			return touchCount;
		}
	}
	
	private void Recognize(ref Touches touches)
	{
		// Recognizers run in the order added in AddGestures; lastTouches is passed by ref, so a
		// recognizer can replace it.
		foreach(Gesture g in gestures)
		{
			g.Recognize(ref lastTouches, ref touches);
		}	
	}
	
	public void PerformTouchBegan(TouchBeganEvent e)
	{
		touchCount++;
		
		if(TouchBeganInvoker != null)
		{
			TouchBeganInvoker(e);
		}
	}
	
	public void PerformTouchEnded(TouchEndedEvent e)
	{
		// Clamped so an end with no matching begin cannot make the count negative.
		if(touchCount > 0)
		{
			touchCount--;
		}
		if(TouchEndedInvoker != null)
		{
			TouchEndedInvoker(e);
		}		
	}
	
	public void PerformTap(TapEvent e)
	{
		if(TapInvoker != null)
		{
			TapInvoker(e);
		}
	}
	
	public void PerformDrag(DragEvent e)
	{
		if(DragInvoker != null)
		{
			DragInvoker(e);
		}
	}	
	
	public void PerformPinch(PinchEvent e)
	{
		if(PinchInvoker != null)
		{
			PinchInvoker(e);
		}
	}	
	
	public void PerformRotate(RotateEvent e)
	{
		if(RotateInvoker != null)
		{
			RotateInvoker(e);
		}
	}
	
	public void PerformPattern(PatternEvent e)
	{
		if(PatternInvoker != null)
		{
			PatternInvoker(e);
		}
	}
	
	public void PerformMultiDrag(DragEvent e)
	{
		if(MultiDragInvoker != null)
		{
			MultiDragInvoker(e);
		}
	}
	
	public TouchInfo GetTouch(int i)
	{
		// After LateUpdate, lastTouches is the current frame's map; with two touches, GetTouch(2)
		// returns null.
		if(lastTouches.Count > i)
		{
			return lastTouches.Get(i);
		}
		return null;
	}

    void OnApplicationPause(bool pause)
    {
        // On resume the count restarts at zero, and touches still held are not counted again.
        if (pause == false)
        {
            touchCount = 0;
        }
    }
}
