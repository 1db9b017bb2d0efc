/*
 * Bobs and tilts a widget. Each Execute reads one value from a sine interpolator and adds 1.5
 * times that value to the widget's top offset and 2 times it to its rotation. The offset is
 * measured from the top offset recorded when that widget was first seen. Terminate restores the
 * recorded offset and zero rotation, then forgets the widget, so a later run starts from a fresh
 * baseline.
 */
using System.Collections.Generic;
using RenreTo.GUI;
using UnityEngine;

namespace RenreTo.GUI
{
	public class BouncingAnimation : WidgetAnimation
	{
		private SineInterpolator sineInterpolator;
		private Dictionary<int, float> widgetToOffset;

		public BouncingAnimation(float scaleFactor, float bounceFactor, bool looping, float duration)
		{
			sineInterpolator = new SineInterpolator(0, bounceFactor * Mathf.PI, scaleFactor, 0, duration);
			sineInterpolator.Loop = looping;
			widgetToOffset = new Dictionary<int, float>();
		}
		
		public void Execute (Widget target)
		{
			if(target == null) {
				return;
			}
			
			// The rest offset is stored once per widget id, so repeated Execute calls never build
			// on an already bounced position.
			if(!widgetToOffset.ContainsKey(target.GetId())) {
				widgetToOffset.Add(target.GetId(), target.GetTopOffset());
			}
			
			float topOffset = widgetToOffset[target.GetId()];
			
			float value = sineInterpolator.Interpolate();
			
			target.SetTopOffset(topOffset + 1.5f * value);
			target.SetRotation(2f * value);
		}
		
		public void Terminate (Widget target)
		{
			if(target == null) {
				return;
			}
			
			if(widgetToOffset.ContainsKey(target.GetId())) {
				float offset = widgetToOffset[target.GetId()];
				target.SetTopOffset(offset);
				target.SetRotation(0f);
			}
			widgetToOffset.Remove(target.GetId());
		}
		
		public bool HasFinished ()
		{
			return sineInterpolator.HasFinished();
		}
	}
}
