/*
 * Dictionary of touches keyed by finger id, with helpers that pick touches by enumeration order
 * and a simulation that adds rotated extra touches while LeftControl or LeftAlt is held.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenreTo.Gestures
{
	public class Touches : Dictionary<int, TouchInfo>
	{
		public Touches(){}
		
		/// <summary>
		/// Returns whichever value enumerates first, or null when empty.
		/// </summary>
		public TouchInfo GetOne()
		{
			if(Count == 0)
				return null;
			foreach(TouchInfo t in Values)
			{
				return t;
			}
			return null;
		}
		
		/// <summary>
		/// First touch whose finger id differs, or null when none does.
		/// </summary>
		public TouchInfo GetAnother(int fingerId)
		{
			if(Count == 0)
				return null;
			foreach(TouchInfo t in Values)
			{
				if(t.FingerId != fingerId)
					return t;
			}
			return null;
		}
		
		/// <summary>
		/// Index is a position in enumeration order, not a finger id; out of range gives null.
		/// </summary>
		public TouchInfo Get(int index)
		{
			if(index < 0 || index >= Count)
			{
				return null;
			}
			int i = 0;
			foreach(TouchInfo t in Values)
			{
				if(i == index)
				{
					return t;
				}
				i++;
			}
			return null;	
		}
		
		public void SimulateMultiTouch(TouchInfo touch)
		{
			// GetKeyUp is included so the release frame still adds a touch, carrying the Ended
			// phase.
			bool simulate1 = Input.GetKey(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.LeftControl);
			bool simulate2 = Input.GetKey(KeyCode.LeftAlt)|| Input.GetKeyUp(KeyCode.LeftAlt);

			TouchPhase phase1 = touch.Phase;
			if(Input.GetKeyDown(KeyCode.LeftControl))
			{
				phase1 = TouchPhase.Began;
			}
			else if(Input.GetKeyUp(KeyCode.LeftControl))
			{
				phase1 = TouchPhase.Ended;
			}			
			
			TouchPhase phase2 = touch.Phase;
			if(Input.GetKeyDown(KeyCode.LeftAlt))
			{
				phase2 = TouchPhase.Began;
			}
			else if(Input.GetKeyUp(KeyCode.LeftAlt))
			{
				phase2 = TouchPhase.Ended;
			}			
			
			// Both keys add fake fingers 1 and 2 at 120 and 240 degrees around the screen centre;
			// one key adds a single fake finger at 180. Dictionary.Add throws on an existing key,
			// so the real finger id must not match a fake one.
			if(simulate1 && simulate2)
			{
				var touch1 = GetMirrorTouch(1, 120f, touch, phase1);				
				Add(touch1.FingerId, touch1);
				
				var touch2 = GetMirrorTouch(2, 240f, touch, phase2);				
				Add(touch2.FingerId, touch2);
			}
			else if(simulate1)
			{
				var t1 = GetMirrorTouch(1, 180f, touch, phase1);			
				Add(t1.FingerId, t1);				
			}
			else if(simulate2)
			{
				var t2 = GetMirrorTouch(2, 180f, touch, phase2);			
				Add(t2.FingerId, t2);				
			}
			

			Add(touch.FingerId, touch);
		}
		
		/// <summary>
		/// E.g. 180 degrees on an 800x600 screen maps (100, 100) to (700, 500). Y is flipped back
		/// because the TouchInfo constructor flips it again; the delta is passed unrotated and
		/// negated a second time by that constructor.
		/// </summary>
		private TouchInfo GetMirrorTouch(int fingerId, float angle, TouchInfo touch, TouchPhase phase)
		{
			Vector2 position = touch.Position;
			Vector2 deltaPosition = touch.DeltaPosition;
			
			Vector2 screenCenter = new Vector2(Screen.width/2, Screen.height/2);
			
			position -= screenCenter;
			Quaternion qAngle = Quaternion.Euler(0, 0, angle);
			position = (Vector2)(qAngle * (Vector3)position);			
			position += screenCenter;
			
			position.y = Screen.height - position.y;
			
			TouchInfo t = new TouchInfo(fingerId, position, deltaPosition, touch.DeltaTime, touch.TapCount, phase);
			return t;
		}
	}
}
