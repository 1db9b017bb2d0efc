/*
 * Snapshot of one touch in a top-left-origin space. Constructors from raw values or a Unity Touch
 * flip y so it grows downward and negate the y delta to match, and all stamp Time.time. The
 * constructor taking a new position and delta flips only the delta, and the plain copy flips
 * neither. WorldPosition flips y back, converts through the main camera and caches the result.
 */
using UnityEngine;

namespace RenreTo.Gestures
{
	public class TouchInfo
	{
		private int fingerId;
		
		private Vector2 position;
		private Vector2 deltaPosition;
		private float deltaTime;
		private int tapCount;
		
		private TouchPhase phase;
		
		private float timeStamp;
		
		private Vector3 worldPosition;
		
		public TouchInfo(int fingerId, Vector2 position , Vector2 deltaPosition, float deltaTime, int tapCount, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			// E.g. height 1080 and y 80 stores 1000.
			this.position.y = Screen.height - position.y;
			this.worldPosition = Vector3.zero;
			
			this.deltaPosition = deltaPosition;
			this.deltaPosition.y *= -1;
			
			this.deltaTime = deltaTime;
			this.tapCount = tapCount;
			this.phase = phase;
			// Creation time, not the touch's own time; tap timing compares these.
			this.timeStamp = Time.time;
		}
		
		/// <summary>
		/// Position is taken as given, while the delta is still negated.
		/// </summary>
		public TouchInfo(TouchInfo touch, Vector2 position , Vector2 deltaPosition)
		{
			this.fingerId = touch.fingerId;
			this.position = position;
			this.worldPosition = Vector3.zero;
			
			this.deltaPosition = deltaPosition;
			this.deltaPosition.y *= -1;
			
			this.deltaTime = touch.deltaTime;
			this.tapCount = touch.tapCount;
			this.phase = touch.phase;
			this.timeStamp = Time.time;
		}
		
		public TouchInfo(Touch touch)
		{
			this.fingerId = touch.fingerId;
			this.position = touch.position;
			this.position.y = Screen.height - position.y;
			this.worldPosition = Vector3.zero;
			
			this.deltaPosition = touch.deltaPosition;
			this.deltaPosition.y *= -1;
			
			this.deltaTime = touch.deltaTime;
			this.tapCount = touch.tapCount;
			this.phase = touch.phase;
			this.timeStamp = Time.time;
		}
			
		/// <summary>
		/// Copies position and delta as stored, with a new timestamp.
		/// </summary>
		public TouchInfo(TouchInfo touch)
		{
			this.fingerId = touch.fingerId;
			this.position = touch.position;
			this.worldPosition = Vector3.zero;
			
			this.deltaPosition = touch.deltaPosition;
			
			this.deltaTime = touch.deltaTime;
			this.tapCount = touch.tapCount;
			this.phase = touch.phase;
			this.timeStamp = Time.time;
		}
		
		public int FingerId
		{
			get
			{
				return fingerId;
			}
			
		}
		
		public Vector2 Position
		{
			get
			{
				return position;
			}
		}
		
		public Vector3 WorldPosition
		{
			get
			{
				// A zero cache counts as unset, so a position at the origin or a result equal to
				// Vector3.zero is recomputed on each call.
				if(position != Vector2.zero && worldPosition == Vector3.zero)
				{
					Vector2 aux = position;
					aux.y = Screen.height - aux.y;
					worldPosition = Camera.main.ScreenToWorldPoint(aux);
				}
				return worldPosition;
			}
		}
		
		public Vector2 DeltaPosition
		{
			get
			{
				return deltaPosition;
			}	
			set 
			{ 
				deltaPosition = value;
			}
		}
		
		public float DeltaTime
		{
			get
			{
				return deltaTime;
			}
		}
		
		public int TapCount
		{
			get
			{
				return tapCount;
			}
		}
		
		public TouchPhase Phase
		{
			get
			{
				return phase;
			}
		}
		
		public float TimeStamp
		{
			get
			{
				return timeStamp;
			}
		}
		
		public override string ToString ()
		{
			return string.Format ("[TouchInfo: FingerId={0}, Position={1}, DeltaPosition={2}, DeltaTime={3}, TapCount={4}, Phase={5}, TimeStamp={6}]", FingerId, Position, DeltaPosition, DeltaTime, TapCount, Phase, TimeStamp);
		}		
	}
}
