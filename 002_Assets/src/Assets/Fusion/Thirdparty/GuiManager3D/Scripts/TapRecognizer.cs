/*
 * Recognises a tap: a finger that goes down and comes up within a time limit and a distance
 * tolerance. It then invokes a callback. Only one finger is tracked at a time, from its Began
 * touch to its Ended or Canceled touch.
 */
using System;
using UnityEngine;
using Fusion;
using Fusion.Gui;

namespace Fusion.Gui
{
	public class TapRecognizer : GestureRecognizer
	{
							//	Members

		private Action										callback;
		private TouchInfo									firstTouch;
		private float										maxStayTime;
		private float										sqrTolerance;

							//	Properties

		public bool Lock																			{ get; set; }

							//	Constructors

		public TapRecognizer(Action callback, float maxStayTime = 0.3f, float tolerance = 15)
		{
			this.callback																			= callback;
			this.firstTouch																			= null;
			this.maxStayTime																		= maxStayTime;
			// Stored squared so it can be compared with sqrMagnitude without a square root; e.g.
			// the default 15 becomes 225.
			this.sqrTolerance																		= tolerance * tolerance;
			this.Lock																				= false;
		}

							//	Public

		public void Recognize(TouchInfo touch)
		{
			// While locked, touches are ignored entirely, and any touch already recorded stays
			// recorded.
			if (this.Lock)
			{
				return;
			}

			// Only a Began touch can start tracking; moves seen before it are ignored.
			if (this.firstTouch == null)
			{
				if (touch.Phase == TouchPhase.Began)
				{
					this.firstTouch																	= touch;
				}
			}
			else if(touch.Phase == TouchPhase.Ended || touch.Phase == TouchPhase.Canceled)
			{
				// Ending touches from other fingers are ignored.
				if (touch.FingerId == this.firstTouch.FingerId)
				{
					if (this.callback != null)
					{
						// E.g. with the defaults, a finger lifted 10 pixels away (100 squared,
						// within 225) after 0.2 seconds counts as a tap; 20 pixels or 0.4 seconds
						// does not.
						if ((touch.Position - this.firstTouch.Position).sqrMagnitude <= this.sqrTolerance &&
							touch.TimeStamp - this.firstTouch.TimeStamp <= this.maxStayTime)
						{
							this.callback();
						}
					}
					
					// Resets after every end of the tracked finger, tap or not, so the next Began
					// can start a new attempt.
					this.firstTouch													= null;
				}
			}
		}
	}
}
