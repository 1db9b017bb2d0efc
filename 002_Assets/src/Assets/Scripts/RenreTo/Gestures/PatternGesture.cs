/*
 * Turns a stroke into direction letters (R, L, U, D) while every finger moves the same way, and
 * reports it on the next finger lift. A touch-began for an untracked finger restarts the pattern
 * and records that finger. Each frame whose touch count equals the recorded count adds a letter
 * when every touch agrees on a direction different from the last letter. On touch end a non-empty
 * pattern is sent with the recorded touches and all state resets; otherwise only that finger is
 * forgotten.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenreTo.Gestures
{
	public class PatternEvent : GestureEvent
	{
		private Touches touches;
		private string pattern;
        public PatternEvent(TouchInfo t) : base(t)
        { 
		}
		
        /// <summary>
        /// Uses the touch stored under finger id 0 as the event's primary touch.
        /// </summary>
        public PatternEvent(Touches touches, string pattern) : this(touches[0])
		{
			this.touches = touches;
            this.pattern = pattern;
		}
		
		public Touches Touches { get { return touches; } }
		public string Pattern { get { return pattern; } }
    }
	
	public class PatternGesture : Gesture
	{
		/// <summary>
		/// A delta is horizontal only if |dy/dx| &lt;= 0.5 (about 26.6 degrees off axis), vertical
		/// likewise with x and y swapped.
		/// </summary>
		public static readonly float PATTERN_DIRECTION_TOLERANCE = 0.5f;
		
		private bool restartRecognizer = false;
		private Touches initialTouches = new Touches();

		private string recognizedPattern = string.Empty;
		
		public PatternGesture(GestureSystem gestureSystem) : base(gestureSystem)
		{
			this.gestureSystem.OnTouchBegan += TouchBegan;
			this.gestureSystem.OnTouchEnded += TouchEnded;
		}
		
		public override void Recognize(ref Touches lastTouches, ref Touches newTouches)
		{	
			if(restartRecognizer && initialTouches.Count > 0 && initialTouches.Count == newTouches.Count)
			{
				CalculateDirection(ref newTouches);
			}
		}
		
		private void CalculateDirection(ref Touches newTouches)
		{
			bool samePattern = true;
			// Every touch is compared with the first by enumeration position; one disagreeing or
			// undecided touch blocks the letter.
			char c = CalculateSingleTouchDirection(newTouches.Get(0));
			foreach(int key in newTouches.Keys)
			{
				samePattern = (c == CalculateSingleTouchDirection(newTouches[key])) && samePattern;
			}
			
			if(samePattern && c != ' ')
			{
				// Repeats collapse, so five frames moving right then one moving down give "RD".
				if(recognizedPattern.Length == 0 || (recognizedPattern.Length > 0 && recognizedPattern[recognizedPattern.Length - 1] != c))
				{
					recognizedPattern += c;
				}
			}

		}
		
		/// <summary>
		/// E.g. delta (10, 3): |3/10| = 0.3 gives 'R'; (10, 8): 0.8 gives ' '. A zero delta also
		/// gives ' '. TouchInfo negates y, so positive y means down.
		/// </summary>
		private char CalculateSingleTouchDirection(TouchInfo t)
		{
			Vector2 dp = t.DeltaPosition;
			//left and right
			if(Mathf.Abs(dp.x) > Mathf.Abs(dp.y) && Mathf.Abs(dp.y/dp.x) <= PATTERN_DIRECTION_TOLERANCE)
			{
				if(dp.x > 0)
				{
					return 'R';
				}
				else
				{
					return 'L';
				}
			}
			else if(Mathf.Abs(dp.x) < Mathf.Abs(dp.y) && Mathf.Abs(dp.x/dp.y) <= PATTERN_DIRECTION_TOLERANCE)
			{
				if(dp.y > 0)
				{
					return 'D';
				}
				else
				{
					return 'U';
				}
			}
			return ' ';
		}
		
		private void TouchBegan(TouchBeganEvent e)
		{
			if(!initialTouches.ContainsKey(e.Touch.FingerId))
			{
				restartRecognizer = true;
				recognizedPattern = string.Empty;
				initialTouches.Add(e.Touch.FingerId, e.Touch);
			}
		}
		
		/// <summary>
		/// The first lift ends a non-empty pattern even while other fingers stay down.
		/// </summary>
		private void TouchEnded(TouchEndedEvent e)
		{
			if(recognizedPattern.Length > 0)
			{
				gestureSystem.PerformPattern(new PatternEvent(initialTouches, recognizedPattern));
				recognizedPattern = string.Empty;
				initialTouches.Clear();
			}
			else
			{
				initialTouches.Remove(e.Touch.FingerId);
			}
			restartRecognizer = false;
		}
	}
}
