/*
 * Base for recognizers: each keeps the gesture system it reports to and inspects the previous and
 * current frame's touches.
 */
using UnityEngine;

namespace RenreTo.Gestures
{
	public abstract class Gesture
	{
		protected GestureSystem gestureSystem;
		
		public abstract void Recognize(ref Touches lastTouches, ref Touches newTouches);
		
		public Gesture(GestureSystem gSystem)
		{
			gestureSystem = gSystem;
		}
	}
}
