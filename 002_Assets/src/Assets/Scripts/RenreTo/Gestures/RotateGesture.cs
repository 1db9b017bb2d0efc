/*
 * Reports three-finger rotation. The finger count follows the system's began and ended events;
 * while it is exactly three, each frame sums every touch's angle around the touches' centroid and
 * sends the signed change since the previous sum. The frame after the third finger lands sets the
 * baseline and sends a zero change.
 */
using UnityEngine;

namespace RenreTo.Gestures
{
	public class RotateEvent : GestureEvent
	{
		private float angleDelta;
		private TouchInfo secondTouch;
		private TouchInfo thridTouch;
		private Vector2 center = Vector2.zero;

        public RotateEvent(TouchInfo t0, TouchInfo t1, TouchInfo t2, float delta, Vector2 center)
            : base(t0)
		{
			secondTouch = t1;
			thridTouch = t2;
			angleDelta = delta;
			this.center = center;
		}

		public float AngleDelta 
		{
			get
			{
				return angleDelta;
			}
		}
		
		public TouchInfo SecondTouch
		{
			get
			{
				return secondTouch;
			}
		}
		
		public TouchInfo ThridTouch
		{
			get
			{
				return thridTouch;
			}
		}
		
		public Vector2 Center
		{
			get
			{
				return center;
			}
		}
	}
	
	public class RotateGesture : Gesture
	{
	    /// <summary>
	    /// Counts began and ended events, not the size of the current touch set.
	    /// </summary>
	    private int fingersCount = 0;
		
		private float accumulatedAngle;
		private float lastAngle;
		
		private bool recalculateLastAngle = true;
		
		public RotateGesture(GestureSystem gestureSystem) : base(gestureSystem)
		{
			this.gestureSystem.OnTouchBegan += TouchBegan;
			this.gestureSystem.OnTouchEnded += TouchEnded;
		}
		
		public override void Recognize(ref Touches lastTouches, ref Touches newTouches)
		{			
			if(fingersCount != 3)
			{
				return;
			}
			
			CalculateDelta(CalculatePivot(newTouches), ref newTouches);
		}
		
		private void CalculateDelta(Vector2 center, ref Touches newTouches)
		{
			float angle = 0;
			foreach(var t in newTouches.Values)
			{
				Vector2 reference = t.Position - center;
				// Vector2.Angle is unsigned (0 to 180), so references with positive y map to 360
				// minus it; e.g. (0, 10) gives 270 and (0, -10) gives 90.
				if(reference.y > 0)
				{
					angle += 360f - Vector2.Angle(Vector2.right, reference);	
				}
				else
				{
					angle += Vector2.Angle(Vector2.right, reference);
				}
			}
			
			// An unchanged sum sends nothing.
			if(angle == lastAngle)
			{
				return;
			}
			
			if(recalculateLastAngle)
			{
				lastAngle = angle;
				recalculateLastAngle = false;
			}
			
			// Mathf.DeltaAngle wraps into -180..180, e.g. last 350 and now 10 gives 20.
			float angleDelta = Mathf.DeltaAngle(lastAngle, angle);
			accumulatedAngle += angleDelta;
			lastAngle = angle;
			
			gestureSystem.PerformRotate(new RotateEvent(newTouches.Get(0), newTouches.Get(1), newTouches.Get(2), angleDelta, center));
		}

        private Vector2 CalculatePivot(Touches touches)
        {
            Vector2 center = Vector2.zero;

            foreach (int key in touches.Keys)
            {
                center += touches[key].Position;
            }
			return center/touches.Count;
        }
		
		/// <summary>
		/// Reaching three fingers resets the angles and makes the next frame set the baseline.
		/// </summary>
		private void TouchBegan(TouchBeganEvent e)
		{
			fingersCount++;
			if(fingersCount == 3)
			{
				recalculateLastAngle = true;
				accumulatedAngle = 0f;
				lastAngle = 0f;
			}
		}
		
		private void TouchEnded(TouchEndedEvent e)
		{
			fingersCount--;	
		}
	}
}
