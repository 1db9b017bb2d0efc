/*
 * Sends a multi-drag event every frame with two or more touches, built from the first finger that
 * went down, or any current touch when that finger is gone. The first finger is tracked through
 * the system's began and ended events.
 */
using UnityEngine;
using System;

namespace RenreTo.Gestures
{
	public class MultiDragGesture : Gesture
	{
		private int touchCount = 0;
		private int firstFingerId;
		
		public MultiDragGesture(GestureSystem gSystem):base (gSystem)
		{
			gestureSystem.OnTouchBegan += TouchBegan;
			gestureSystem.OnTouchEnded += TouchEnded;
		}
		
		public override void Recognize(ref Touches lastTouches, ref Touches newTouches)
		{
			if(newTouches.Count < 2)
				return;
			
			// -1 marks that the first finger has lifted; any current touch then takes its place.
			if(firstFingerId == -1)
				firstFingerId = newTouches.GetOne().FingerId;
				
			var firstTouch = newTouches.Get(firstFingerId);
			
			if(firstTouch == null)
				firstTouch = newTouches.GetOne();
			// Position y and delta y are pre-flipped so the TouchInfo constructor's flips cancel,
			// keeping firstTouch's coordinates; e.g. height 1000 and y 300 passes 700 and stores
			// 300.
			var fakeTouch = new TouchInfo(firstFingerId, 
				new Vector2(firstTouch.Position.x, Screen.height - firstTouch.Position.y),
				new Vector2(firstTouch.DeltaPosition.x, -firstTouch.DeltaPosition.y),
				firstTouch.DeltaTime,
				firstTouch.TapCount,
				firstTouch.Phase
				);
			gestureSystem.PerformMultiDrag(new DragEvent(fakeTouch));	
		}
		
		void TouchBegan(TouchBeganEvent e)
		{
			touchCount++;
			if(touchCount == 1){
				firstFingerId = e.Touch.FingerId;
			}
		}
		
		void TouchEnded(TouchEndedEvent e)
		{
			touchCount --;
			if(e.Touch.FingerId == firstFingerId)
				firstFingerId = -1;
		}
	}
}
