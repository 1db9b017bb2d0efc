/*
 * Shows a widget, fades it in linearly to maxAlphaValue after a delay, holds it for stayDuration,
 * fades it back to 0 and then hides it. Each Execute makes the widget visible, applies the
 * sequence value as alpha (recursively for a Container) and sets the widget Gone once the sequence
 * has finished. Terminate drops alpha to 0 without changing visibility.
 */
using RenreTo.GUI;
using UnityEngine;

namespace RenreTo.GUI
{
	public class FadeInOutAnimation : WidgetAnimation
	{
		private SequenceInterpolator interpolator;

		public FadeInOutAnimation(float fadeInDuration, float stayDuration, float fadeOutDuration, float maxAlphaValue, float delay)
		{
			interpolator = new SequenceInterpolator();
			interpolator.Add(new ConstantInterpolator(0, delay));
			interpolator.Add(new LinearInterpolator(0, maxAlphaValue, fadeInDuration)); // fade in
			interpolator.Add(new ConstantInterpolator(maxAlphaValue, stayDuration)); // stay
			interpolator.Add(new LinearInterpolator(maxAlphaValue, 0, fadeOutDuration)); // fade out
		}
		
		public void Execute (Widget target)
		{
			if(target == null) {
				return;
			}
			
			if(target.GetVisibility() != Visibility.Visible) {
				target.SetVisibility(Visibility.Visible);
			}
			
			if(target is Container) {
				(target as Container).SetAlphaRecursivelly(interpolator.Interpolate());
			} else {
				target.SetAlpha(interpolator.Interpolate());
			}
			
			// Hiding happens on the same call that applies the final alpha, so the widget ends
			// both transparent and Gone.
			if(interpolator.HasFinished()) {
				target.SetVisibility(Visibility.Gone);			
			}
		}
		
		public void Terminate (Widget target)
		{
			if(target is Container) {
				(target as Container).SetAlphaRecursivelly(0f);
			} else {
				target.SetAlpha(0f);
			}
		}
		
		public bool HasFinished ()
		{
			return interpolator.HasFinished();
		}
	}
}
