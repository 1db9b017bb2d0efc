/*
 * Counts a number from a start value to an end value in the text of a Label or Button. The
 * sequence holds startValue through the delay and then runs linearly to endValue over duration.
 * Each Execute writes prefix, the truncated value and sufix, skips widgets that are not visible,
 * and then runs the optional resize callback. Terminate writes the text once more from the
 * interpolator.
 */
using RenreTo.GUI;
using System;

namespace RenreTo.GUI
{
	public class CountDownAnimation : WidgetAnimation
	{
		private System.Action onResizeLabels;
		
		private SequenceInterpolator interpolator;
		private String prefix;
		private String sufix = String.Empty;

		/// <summary>
		/// Defaults to no prefix or suffix, a 2-second count and no delay.
		/// </summary>
		public CountDownAnimation(int startValue, int endValue) :
			this(startValue, endValue, String.Empty, String.Empty, 2f, 0f)
		{
		}
		
		public CountDownAnimation(int startValue, int endValue, String prefix, String sufix, float duration, float delay) :
			this(startValue, endValue, prefix, sufix, duration, delay, null)
		{
		}
		
		public CountDownAnimation(int startValue, int endValue, String prefix, String sufix, float duration, float delay, Action onResizeLabels)
		{
			this.onResizeLabels = onResizeLabels;
			
			interpolator = new SequenceInterpolator();
			interpolator.Add(new ConstantInterpolator(startValue, delay));
			interpolator.Add(new LinearInterpolator(startValue, endValue, duration));
			this.prefix = prefix;
			this.sufix = sufix;
		}
		
		public void Execute (Widget target)
		{
			if(target == null || target.GetVisibility() != Visibility.Visible) {
				return;
			}
			
			if(target is Label) {
				Label label = target as Label;
				// The cast truncates toward zero, so 7.8 shows as 7; e.g. prefix "x" and sufix "!"
				// give "x7!".
				label.SetText(prefix + ((int)interpolator.Interpolate()) + sufix);
			} else if(target is Button) {
				Button button = target as Button;
				button.SetText(prefix + ((int)interpolator.Interpolate()) + sufix);
			} 
			
			// Runs for any visible widget, including ones that are neither Label nor Button, so
			// callers can keep label sizes in step with the new text.
			if(onResizeLabels != null) {
				onResizeLabels();
			}
		}
		
		public void Terminate (Widget target)
		{
			if(target is Label) {
				Label label = target as Label;
				label.SetText(prefix + ((int)interpolator.Interpolate()) + sufix);
			} else if(target is Button) {
				Button button = target as Button;
				button.SetText(prefix + ((int)interpolator.Interpolate()) + sufix);
			}
		}
		
		public bool HasFinished ()
		{
			return interpolator.HasFinished();
		}
	}
}
