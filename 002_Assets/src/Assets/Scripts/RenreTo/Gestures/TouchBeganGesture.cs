/*
 * Raises a touch-began event for every current touch in the Began phase; the system counts touches
 * from it and other recognizers subscribe to it.
 */
using UnityEngine;

namespace RenreTo.Gestures
{
	public class TouchBeganEvent : GestureEvent 
	{
		public TouchBeganEvent(TouchInfo t) : base(t){}
	}
	
	public class TouchBeganGesture : Gesture
	{	
		public TouchBeganGesture(GestureSystem gSystem) : base(gSystem){}
		
		public override void Recognize(ref Touches lastTouches, ref Touches newTouches)
		{
			foreach(TouchInfo t in newTouches.Values)
			{
				if(t.Phase == TouchPhase.Began)
				{					
					gestureSystem.PerformTouchBegan(new TouchBeganEvent(t));
				}
			}
		}
	}	
}
