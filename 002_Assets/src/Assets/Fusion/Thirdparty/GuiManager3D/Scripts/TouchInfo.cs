/*
 * A single touch sample that wraps a Unity touch or a simulated mouse touch. For Unity touches and
 * the field constructor, y is flipped so it is measured from the top of the screen. LoadFromMouse
 * builds touches from the left mouse button. It keeps the previous sample in static fields so it
 * can derive the phase, delta and time between frames for the normal pointer and for a mirrored
 * second pointer.
 */
using UnityEngine;

namespace Fusion.Gui
{
	public class TouchInfo
	{
							//	Statics

		private static TouchInfo				prevMouseTouch					= null;
		private static TouchInfo				prevInverseMouseTouch			= null;

							//	Constructors

		public TouchInfo()
		{
			// An empty touch is Canceled with finger id -1, so it never counts as pressed.
			this.FingerId						= -1;
			this.Position						= Vector2.zero;
			this.DeltaPosition					= Vector2.zero;
			this.DeltaTime						= 0;
			this.TapCount						= 0;
			this.Phase							= TouchPhase.Canceled;
			this.TimeStamp						= 0;
		}

		public TouchInfo(int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime, int tapCount, TouchPhase phase)
		{
			this.FingerId						= fingerId;
		   
			// Converts from Unity's bottom-up y to top-down; e.g. on a 768-pixel-high screen a y
			// of 700 becomes 68. The delta's y is negated to match.
			position.y							= Screen.height - position.y;
			this.Position                       = position;
			
			deltaPosition.y						*= -1; 
			this.DeltaPosition                  = deltaPosition;
		   
			this.DeltaTime                      = deltaTime;
			this.TapCount						= tapCount;
			this.Phase							= phase;
			// Stamped with real time since startup, which is not affected by time scale;
			// TapRecognizer compares these stamps.
			this.TimeStamp						= Time.realtimeSinceStartup;
		}

		public TouchInfo(UnityEngine.Touch touch)
		{
			this.FingerId						= touch.fingerId;
		   
			Vector2 position                    = touch.position;
			position.y							= Screen.height - position.y;
			this.Position                       = position;
			
			Vector2 deltaPosition               = touch.deltaPosition;
			deltaPosition.y						*= -1; 
			this.DeltaPosition                  = deltaPosition;
		   
			this.DeltaTime                      = touch.deltaTime;
			this.TapCount						= touch.tapCount;
			this.Phase							= touch.phase;
			this.TimeStamp						= Time.realtimeSinceStartup;
		}

		public TouchInfo(TouchInfo touch)
		{
			this.FingerId						= touch.FingerId;
			this.Position						= touch.Position;
			this.DeltaPosition					= touch.DeltaPosition;
			this.DeltaTime						= touch.DeltaTime;
			this.TapCount						= touch.TapCount;
			this.Phase							= touch.Phase;
			// The copy takes a fresh time stamp instead of the source's.
			this.TimeStamp						= Time.realtimeSinceStartup;
		}

							//	Properties

		public int FingerId { get; private set; }
		public Vector2 Position { get; private set; }
		public Vector2 DeltaPosition { get; private set; }
		public float DeltaTime { get; private set; }
		public int TapCount { get; private set; }
		/// <summary>
		/// Internal setter so Touches can override the phase.
		/// </summary>
		public TouchPhase Phase { get; internal set; }
		public float TimeStamp { get; private set; }

		public Vector3 WorldPosition
		{
			get
			{
				Vector2 position								= this.Position;
				// Undoes the top-down flip before projecting through the main camera; the z
				// coordinate is 0.
				position.y										= Screen.height - position.y;
				return Camera.main.ScreenToWorldPoint(position);
			}
		}

							//	Public

		public bool LoadFromMouse(bool inverse = false)
		{
			// Returns false unless the left button is held or was released this frame, and in that
			// case the instance is left unchanged.
			if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
			{
				return false;
			}

			this.TimeStamp											= Time.realtimeSinceStartup;
			this.TapCount											= 0;

			if (inverse)
			{
				// Fixed finger ids, 11 and 12, set the two mouse pointers apart from each other.
				this.FingerId										= 12;
				// Mirrors the mouse through the screen centre; e.g. on 1024x768, (100, 200)
				// becomes (924, 568).
				this.Position										= new Vector2(Screen.width - Input.mousePosition.x,
																			Screen.height - Input.mousePosition.y);

				if (prevInverseMouseTouch == null)
				{
					this.DeltaPosition								=  Vector3.zero;
					this.DeltaTime									= 0;
					this.Phase										= TouchPhase.Began;
				}
				else
				{
					this.DeltaPosition								= this.Position - prevInverseMouseTouch.Position;
					this.DeltaTime									= this.TimeStamp - prevInverseMouseTouch.TimeStamp;
					// Release frame gives Ended; otherwise the phase is Stationary when the
					// pointer did not move and Moved when it did.
					this.Phase										= Input.GetMouseButtonUp(0) ? TouchPhase.Ended :
																		(this.DeltaPosition.sqrMagnitude == 0 ? TouchPhase.Stationary : TouchPhase.Moved);
				}

				// Clearing the previous sample after an end makes the next press start again at
				// Began.
				prevInverseMouseTouch									= this.Phase == TouchPhase.Ended || this.Phase == TouchPhase.Canceled ? null : this;
			}
			else
			{
				this.FingerId										= 11;
				// Uses Input.mousePosition as given, without the y flip applied to real touches.
				this.Position										= Input.mousePosition;

				if (prevMouseTouch == null)
				{
					this.DeltaPosition								=  Vector3.zero;
					this.DeltaTime									= 0;
					this.Phase										= TouchPhase.Began;
				}
				else
				{
					this.DeltaPosition								= this.Position - prevMouseTouch.Position;
					this.DeltaTime									= this.TimeStamp - prevMouseTouch.TimeStamp;
					this.Phase										= Input.GetMouseButtonUp(0) ? TouchPhase.Ended :
																		(this.DeltaPosition.sqrMagnitude == 0 ? TouchPhase.Stationary : TouchPhase.Moved);
				}

				prevMouseTouch											= this.Phase == TouchPhase.Ended || this.Phase == TouchPhase.Canceled ? null : this;
			}

			return true;
		}

							//	Overrides

        public override string ToString()
        {
            return string.Format("[TouchInfo: FingerId={0}, Position={1}, DeltaPosition={2}, DeltaTime={3}, TapCount={4}, Phase={5}, TimeStamp={6}]", this.FingerId, this.Position, this.DeltaPosition, this.DeltaTime, this.TapCount, this.Phase, this.TimeStamp);
        }
	}
}
