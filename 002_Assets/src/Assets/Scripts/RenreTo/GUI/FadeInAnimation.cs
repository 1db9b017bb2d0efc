/*
 * Fades a widget in after an optional delay. Alpha holds at 0 through the delay and then rises
 * linearly to 1, or to the given limit, over the duration. Each Execute first makes the widget
 * visible and then applies the alpha, recursively when the widget is a Container. Terminate forces
 * alpha to 1, even for an instance built with a lower limit.
 */
using RenreTo.GUI;
using UnityEngine;

namespace RenreTo.GUI
{
	public class FadeInAnimation : WidgetAnimation
	{
		private SequenceInterpolator interpolator;

		public FadeInAnimation(float duration) : 
			this(duration, 0f)
		{
		}
		
		public FadeInAnimation(float duration, float delay)
		{
			interpolator = new SequenceInterpolator();
			interpolator.Add(new ConstantInterpolator(0f, delay));
			interpolator.Add(new LinearInterpolator(0f, 1.0f, duration));
		}

		public FadeInAnimation(float duration, float limit, float delay)
		{
			interpolator = new SequenceInterpolator();
			interpolator.Add(new ConstantInterpolator(0f, delay));
			interpolator.Add(new LinearInterpolator(0f, limit, duration));
		}
				
		public void Execute (Widget target)
		{
			if(target == null) {
				return;
			}
			
			// Making the widget visible first lets a fade start from a hidden widget without a
			// separate show call.
			if(target.GetVisibility() != Visibility.Visible) {
				target.SetVisibility(Visibility.Visible);
			}
			
			if(target is Container) {
				(target as Container).SetAlphaRecursivelly(interpolator.Interpolate());
			} else {
				target.SetAlpha(interpolator.Interpolate());
			}
		}
		
		public void Terminate (Widget target)
		{
			if(target is Container) {
				(target as Container).SetAlphaRecursivelly(1f);
			} else {
				target.SetAlpha(1f);
			}
		}
		
		public bool HasFinished ()
		{
			return interpolator.HasFinished();
		}
	}
}
