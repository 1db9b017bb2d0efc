/*
 * Raises a drag event through the gesture system for every current touch in the Moved phase whose
 * movement this frame is nonzero.
 */
using UnityEngine;

namespace RenreTo.Gestures
{
	public class DragEvent : GestureEvent 
	{
		public DragEvent(TouchInfo t) : base(t){}
	}
	
	public class DragGesture : Gesture
	{	
		public DragGesture(GestureSystem gSystem) : base(gSystem){}
		
		public override void Recognize(ref Touches lastTouches, ref Touches newTouches)
		{
			foreach(TouchInfo t in newTouches.Values)
			{
				if(t.Phase == TouchPhase.Moved)
				{
					if(t.DeltaPosition.magnitude > 0f)
					{
						gestureSystem.PerformDrag(new DragEvent(t));
					}
				}
			}
		}
	}
}
