/*
 * Base event carrying the single touch a gesture was recognized from.
 */
using UnityEngine;

namespace RenreTo.Gestures
{
	public class GestureEvent
	{
		private TouchInfo touch;
		
		public GestureEvent(TouchInfo t)
		{
			touch = t;
		}
		
		public  TouchInfo Touch
		{
			get
			{
				return touch;
			}
		}
	}
}
