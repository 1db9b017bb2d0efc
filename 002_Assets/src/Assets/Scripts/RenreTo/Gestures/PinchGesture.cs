/*
 * Reports a pinch when exactly two touches are down and both were present last frame, giving their
 * midpoint and the change in their separation.
 */
using UnityEngine;

namespace RenreTo.Gestures
{
	public class PinchEvent : GestureEvent 
	{
		private TouchInfo secondTouch;
		private Vector2 center;
		private float delta;
		
        public PinchEvent(TouchInfo t1, TouchInfo t2, Vector2 center, float delta) : base(t1)
		{
			secondTouch = t2;
			this.center = center;
			this.delta = delta;
		}
		
		public TouchInfo SecondTouch
		{
			get
			{
				return secondTouch;
			}
		}
		
		public Vector2 Center
		{
			get
			{
				return center;
			}
		}
		
		public float Delta 
		{ 
			get{ return delta ;}
		}
		
	}
	
	public class PinchGesture : Gesture
	{
		public PinchGesture(GestureSystem gestureSystem) : base(gestureSystem){}
		
		public override void Recognize(ref Touches lastTouches, ref Touches newTouches)
		{
			if(newTouches.Count != 2) 
			{
				return;
			}
			
			// Picked by enumeration position, not by finger id.
			TouchInfo firstTouch = newTouches.Get(0);
			TouchInfo secondTouch = newTouches.Get(1);
			
			// Both fingers need a previous position to measure the change.
			if(!lastTouches.ContainsKey(firstTouch.FingerId) || ! lastTouches.ContainsKey(secondTouch.FingerId))
			{
				return;
			}

			TouchInfo lastFirstTouch = lastTouches[firstTouch.FingerId];
			TouchInfo lastSecondTouch = lastTouches[secondTouch.FingerId];
			
			Vector2 center = (firstTouch.Position + secondTouch.Position)/2f;
			
			// Positive when the fingers spread, negative when they close; e.g. a gap of 100 last
			// frame and 120 now gives 20.
			float delta = (firstTouch.Position - secondTouch.Position).magnitude - (lastFirstTouch.Position - lastSecondTouch.Position).magnitude;
			
			if(delta != 0f)
			{
				// With a nonzero previous DeltaTime the change is scaled by Time.deltaTime over
				// it, e.g. 20 * 0.016 / 0.032 = 10; otherwise the raw change is sent.
				gestureSystem.PerformPinch(new PinchEvent(firstTouch, secondTouch, center, lastFirstTouch.DeltaTime != 0f ? (delta * Time.deltaTime)/lastFirstTouch.DeltaTime : delta));
			}
		}
	}
}
