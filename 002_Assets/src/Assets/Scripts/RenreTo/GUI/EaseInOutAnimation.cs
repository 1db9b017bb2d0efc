/*
 * Fades a widget in, holds it, and fades it out with cosine easing, scaling the alpha by
 * maxAlphaValue. The sequence holds 0 through the delay, eases in over fadeInDuration, stays at 1
 * for stayDuration, then eases back out. Each Execute makes the widget visible, applies the alpha
 * (recursively for a Container) and sets the widget Gone once the sequence reports finished. With
 * loop set, HasFinished stays false, so whatever drives the animation keeps running it.
 */
using RenreTo.GUI;
using UnityEngine;

namespace RenreTo.GUI
{
	public class EaseInOutAnimation : WidgetAnimation
	{
		private SequenceInterpolator interpolator;
		private float maxAlphaValue = 1.0f;
		private bool loop;

		public EaseInOutAnimation(float fadeInDuration, float stayDuration, float fadeOutDuration, float maxAlphaValue, float delay, bool loop) :
			this(fadeInDuration, stayDuration, fadeOutDuration, maxAlphaValue, delay)
		{
			// Runs after the chained constructor has built the sequence, so interpolator already
			// exists when Loop is set.
			this.loop = loop;
			interpolator.Loop = this.loop;
		}
		
		public EaseInOutAnimation(float fadeInDuration, float stayDuration, float fadeOutDuration, float maxAlphaValue) :
			this(fadeInDuration, stayDuration, fadeOutDuration, maxAlphaValue, 0f)
		{
		}
		
		public EaseInOutAnimation(float fadeInDuration, float stayDuration, float fadeOutDuration, float maxAlphaValue, float delay)
		{
			interpolator = new SequenceInterpolator();
			interpolator.Add(new ConstantInterpolator(0f, delay));
			interpolator.Add(new CosineInterpolator(0f, Mathf.PI, -0.5f, 0.5f, fadeInDuration));
			interpolator.Add(new ConstantInterpolator(1f, stayDuration));
			interpolator.Add(new CosineInterpolator(Mathf.PI, 2*Mathf.PI, -0.5f, 0.5f, fadeOutDuration));
			this.maxAlphaValue = maxAlphaValue;
		}
		
		public void Execute (Widget target)
		{
			if(target == null) {
				return;
			}
			
			// The widget may start out hidden, for example Gone after an earlier run, so it is
			// switched on before alpha is applied.
			if(target.GetVisibility() != Visibility.Visible) {
				target.SetVisibility(Visibility.Visible);
			}
			
			if(target is Container) {
				(target as Container).SetAlphaRecursivelly(interpolator.Interpolate() * maxAlphaValue);
			} else {
				target.SetAlpha(interpolator.Interpolate() * maxAlphaValue);
			}
			
			if(interpolator.HasFinished()) {
				target.SetVisibility(Visibility.Gone);			
			}
		}
		
		public void Terminate (Widget target)
		{
			if(target is Container) {
				(target as Container).SetAlphaRecursivelly(0);
			} else {
				target.SetAlpha(0);
			}
		}
		
		public bool HasFinished ()
		{
			// A looping instance never reports finished, whatever the interpolator says.
			return !loop && interpolator.HasFinished();
		}
	}
}
