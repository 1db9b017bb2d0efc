/*
 * Raises a touch-ended event for every current touch in the Ended phase; the system's touch count
 * and the subscribing recognizers rely on it.
 */
using UnityEngine;


namespace RenreTo.Gestures
{
	public class TouchEndedEvent : GestureEvent
	{
		public TouchEndedEvent(TouchInfo t) : base(t){}
	}
	
	public class TouchEndedGesture : Gesture
	{
		public TouchEndedGesture(GestureSystem gSystem) : base(gSystem){}
		
		public override void Recognize(ref Touches lastTouches, ref Touches newTouches)
		{
			foreach(TouchInfo t in newTouches.Values)
			{
				if(t.Phase == TouchPhase.Ended)
				{				
					gestureSystem.PerformTouchEnded(new TouchEndedEvent(t));
				}
			}
		}
	}	
}
