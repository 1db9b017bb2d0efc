using System;
using UnityEngine;

namespace RenreTo.GUI
{
	/// <summary>
	/// Animacion de Offsets.
	/// </summary>
	public class OffsetsAnimation : WidgetAnimation
	{	
		public delegate void AnimationFinish();

		private AnimationFinish onAnimationFinish;
		private Action onAnimation;
		private Widget.Offsets fromOffsets;
		private Widget.Offsets toOffsets;
		/// <summary>
		/// Yields the progress factor: held at 0 for the delay, then rising linearly from 0 to 1
		/// over duration.
		/// </summary>
		private SequenceInterpolator interpolator;

		/// <summary>
		/// Constructor. Genera una animación de los offsets del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		public OffsetsAnimation(Widget.Offsets fromOffsets, Widget.Offsets toOffsets, float duration)
			:this(fromOffsets, toOffsets, duration, 0f, null, null)
		{
			
		}
		
		/// <summary>
		/// Constructor. Genera una animación de los offsets del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		/// <param name="onAnimationFinish">Invocado al finalizar la animación</param>
		public OffsetsAnimation(Widget.Offsets fromOffsets, Widget.Offsets toOffsets, float duration, AnimationFinish onAnimationFinish)
			:this(fromOffsets, toOffsets, duration, 0f, null, onAnimationFinish)
		{
			
		}
		
		/// <summary>
		/// Constructor. Genera una animación de los offsets del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		/// <param name="onAnimation">Invocado en cada iteración del efecto</param>
		/// <param name="onAnimationFinish">Invocado al finalizar la animación</param>
		public OffsetsAnimation(Widget.Offsets fromOffsets, Widget.Offsets toOffsets, float duration, Action onAnimation
		                        ,AnimationFinish onAnimationFinish)
			:this(fromOffsets, toOffsets, duration, 0f, onAnimation, onAnimationFinish)
		{
			
		}


		/// <summary>
		/// Constructor. Genera una animación de los offsets del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		/// <param name="delay">Retardo en segundos</param>
		public OffsetsAnimation(Widget.Offsets fromOffsets, Widget.Offsets toOffsets, float duration, float delay)
			:this(fromOffsets, toOffsets, duration, delay, null, null)
		{
			
		}
		
		/// <summary>
		/// Constructor. Genera una animación de los offsets del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		/// <param name="delay">Retardo en segundos</param>
		/// <param name="onAnimationFinish">Invocado al finalizar la animación</param>
		public OffsetsAnimation(Widget.Offsets fromOffsets, Widget.Offsets toOffsets, float duration, float delay
		                        ,AnimationFinish onAnimationFinish)
			:this(fromOffsets, toOffsets, duration, delay, null, onAnimationFinish)
		{
			
		}
		
		/// <summary>
		/// Constructor. Genera una animación de los offsets del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		/// <param name="delay">Retardo en segundos</param>
		/// <param name="onAnimation">Invocado en cada iteración del efecto</param>
		/// <param name="onAnimationFinish">Invocado al finalizar la animación</param>
		public OffsetsAnimation(Widget.Offsets fromOffsets, Widget.Offsets toOffsets, float duration, float delay, Action onAnimation
		                        , AnimationFinish onAnimationFinish)
		{
			this.fromOffsets = fromOffsets;
			this.toOffsets = toOffsets;
			this.onAnimation = onAnimation;
			this.onAnimationFinish = onAnimationFinish;
			interpolator = new SequenceInterpolator();
			interpolator.Add(new ConstantInterpolator(0f, delay));
			interpolator.Add(new LinearInterpolator(0f, 1f, duration));
			// Non-looping, so the sequence can end and HasFinished can report true.
			interpolator.Loop = false;
		}

		/// <summary>
		/// Efecto OffsetsAnimation <see cref="GUIAnimation.OffsetsAnimation"/>. Es la implementación del interface  <see cref="GUIAnimation.IGUIAnimation"/>
		/// </summary>
		/// <param name="target">Elemento gráfico sobre el que se aplicará el efecto.</param>
		public void Execute(Widget target)
		{
			// A missing target or offset makes the frame a no-op; the interpolator is not queried
			// and onAnimation does not fire.
			if (target == null || fromOffsets==null || toOffsets == null) {
				return;
			}
			
			// Paso los offsets de origen a las unidades de los de destino
			fromOffsets.Top.Convert(toOffsets.Top.Unit, target.GetParentHeightInPixels());
			// Vertical offsets convert against the parent height, horizontal ones against its
			// width. Both ends must share a unit before the subtraction below means anything.
			fromOffsets.Left.Convert(toOffsets.Left.Unit, target.GetParentWidthInPixels());
			fromOffsets.Bottom.Convert(toOffsets.Bottom.Unit, target.GetParentHeightInPixels());
			fromOffsets.Right.Convert(toOffsets.Right.Unit, target.GetParentWidthInPixels());

			// Obtengo el momento de la animación
			float interpolation = interpolator.Interpolate();
			
			// Obtengo los nuevos parámetros
			float top = fromOffsets.Top.Value  + (toOffsets.Top.Value - fromOffsets.Top.Value ) * interpolation;
			// Linear blend per side, e.g. from 10 to 50 at factor 0.25 gives 10 + 40 * 0.25 = 20.
			float left = fromOffsets.Left.Value  + (toOffsets.Left.Value - fromOffsets.Left.Value ) * interpolation;
			float bottom = fromOffsets.Bottom.Value  + (toOffsets.Bottom.Value - fromOffsets.Bottom.Value ) * interpolation;
			float right = fromOffsets.Right.Value  + (toOffsets.Right.Value - fromOffsets.Right.Value ) * interpolation;
		
			// Determino si el nuevo offset debe expresarse en px
			bool isPixels = target.GetOffsets().Left.Absolute
				|| target.GetOffsets().Right.Absolute
				|| target.GetOffsets().Top.Absolute
				|| target.GetOffsets().Bottom.Absolute;
			
			// If any current offset is absolute, all four new values are built as pixels;
			// otherwise none are.
			target.SetOffsets(new Widget.Offsets(top, left, bottom, right, isPixels));

			// Invoco al evento onAnimation
			if (onAnimation != null) {
				// Raised after SetOffsets, so handlers see this frame's offsets.
				onAnimation();
			}
		}

		/// <summary>
		/// Does nothing until the interpolator finishes; then the widget lands exactly on toOffsets
		/// rather than on the last blended values, and onAnimationFinish is raised. Each later call
		/// repeats both.
		/// </summary>
		public void Terminate(Widget target)
		{
			if (interpolator.HasFinished()) {
				target.SetOffsets(toOffsets);
				if (onAnimationFinish != null) {
					onAnimationFinish();
				}
			}
		}

		/// <summary>
		/// Determina si la animación ha terminado. Es la implementación del interface  <see cref="GUIAnimation.IGUIAnimation"/>
		/// </summary>
		/// <returns><c>true</c>, si el widget ha terminado su animación, <c>false</c> en caso contrario.</returns>
		public bool HasFinished()
		{
			// Finished means the whole non-looping sequence has run, delay included; e.g. delay
			// 0.5 s and duration 1 s end after 1.5 s.
			return interpolator.HasFinished();
		}
	}
}
