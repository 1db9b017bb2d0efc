/*
 * Detects taps from the system's began and ended events; Recognize does nothing. A release within
 * TIME_BETWEEN_TAPS of the stored touch for that finger keeps it and starts or reschedules a
 * per-finger timer. When the timer fires, a tap is raised for that finger and its entries removed.
 * A new press on a finger with a pending timer stops the timer.
 */
using UnityEngine;
using System.Collections.Generic;
using RenreTo.Concurrency;

namespace RenreTo.Gestures
{
	public class TapEvent : GestureEvent 
	{
		private float deltaTime;
		
        public TapEvent(TouchInfo t0, TouchInfo t1) : base(t0)
		{
			// Time of the first touch minus the second; TimerExpired passes the stored release and
			// firstTouch, e.g. 1.20 - 1.05 = 0.15.
			deltaTime = t0.TimeStamp - t1.TimeStamp;
		}
		
		public float DeltaTime 
		{ 
			get{ return deltaTime; }
		}	
	}
	
	public class TapGesture : Gesture
	{
		private Dictionary<int, Timer> timers = new Dictionary<int, Timer>();
		
		/// <summary>
		/// Latest press of any finger not already tracked, shared across fingers.
		/// </summary>
		private TouchInfo firstTouch;
		private Touches touches = new Touches();
		
		public TapGesture(GestureSystem gestureSystem) : base(gestureSystem)
		{
			gestureSystem.OnTouchBegan += OnTouchBegan;
			gestureSystem.OnTouchEnded += OnTouchEnded;
		}
		
		~TapGesture()
		{
			gestureSystem.OnTouchBegan -= OnTouchBegan;
			gestureSystem.OnTouchEnded -= OnTouchEnded;
		}
		
		public override void Recognize(ref Touches lastTouches, ref Touches newTouches)
		{
			
		}
		
		private void TimerExpired(Timer timer)
		{
			// Finds the finger whose timer fired; the break leaves the loop right after the
			// dictionary changes, which would otherwise break the enumeration.
			foreach(int fingerId in timers.Keys)
			{
				if(touches.ContainsKey(fingerId) && timers[fingerId].Equals(timer))
				{
					gestureSystem.PerformTap(new TapEvent(touches[fingerId], firstTouch));
					touches.Remove(fingerId);
					timers.Remove(fingerId);
					break;
				}
			}
		}
		
		private void OnTouchBegan(TouchBeganEvent e)
		{			
			// A finger still tracked has a stored release within the window, so the new press only
			// stops its timer.
			if(!touches.ContainsKey(e.Touch.FingerId))
			{
				firstTouch = e.Touch;
				touches.Add(firstTouch.FingerId, firstTouch);
			}
			else if(timers.ContainsKey(e.Touch.FingerId))
			{
				timers[e.Touch.FingerId].Stop();
			}
		}
		
		private void OnTouchEnded(TouchEndedEvent e)
		{			
			if(touches.ContainsKey(e.Touch.FingerId))
			{		
				// Compared with the press on a first release and with the previous release
				// afterwards; e.g. press at 1.00 and release at 1.20 is 0.20 <= 0.25, so it
				// counts.
				if(e.Touch.TimeStamp - touches[e.Touch.FingerId].TimeStamp <= GestureSystem.TIME_BETWEEN_TAPS)
				{					
					touches[e.Touch.FingerId] = e.Touch;
					if(timers.ContainsKey(e.Touch.FingerId))
					{
						Scheduler.SharedInstance.Reschedule(timers[e.Touch.FingerId]);
					}
					else
					{
						var timer = new Timer(TimerExpired, GestureSystem.TIME_BETWEEN_TAPS);
						timer.Schedule();
						timers.Add(e.Touch.FingerId, timer);
					}
				}
				else
				{				
					// A slow release forgets the finger so its next press starts fresh.
					touches.Remove(e.Touch.FingerId);
					if(timers.ContainsKey(e.Touch.FingerId))
					{
						timers.Remove(e.Touch.FingerId);
					}
				}
			}			
		}
	}
}
