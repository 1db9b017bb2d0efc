/*
 * Pulses a widget's color back and forth between two colors. A sequence ramps the blend factor
 * from 0 to 1 and then from 1 to 0, each ramp lasting duration, with looping switched on.
 * Color.Lerp applies the factor on each Execute, and Terminate snaps the widget to toColor.
 */
using RenreTo.GUI;
using UnityEngine;

namespace RenreTo.GUI
{
	public class ColorBouncingAnimation : WidgetAnimation
	{
		private SequenceInterpolator interpolator;
		private Color fromColor;
		private Color toColor;
		
		public ColorBouncingAnimation(Color fromColor, Color toColor, float duration)
		{
			this.fromColor = fromColor;
			this.toColor = toColor;
			interpolator = new SequenceInterpolator();
			interpolator.Add(new LinearInterpolator(0f, 1.0f, duration));
			interpolator.Add(new LinearInterpolator(1.0f, 0f, duration));
			interpolator.Loop = true;
		}
		
		public void Execute (Widget target)
		{
			if(target == null) {
				return;
			}
			
			target.SetColor(Color.Lerp(fromColor, toColor, interpolator.Interpolate()));
		}
		
		public void Terminate (Widget target)
		{
			if(target != null) {
				target.SetColor(toColor);
			}
		}
		
		public bool HasFinished ()
		{
			return interpolator.HasFinished();
		}
	}
}
