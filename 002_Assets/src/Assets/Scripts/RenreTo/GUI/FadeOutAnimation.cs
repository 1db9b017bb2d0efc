using UnityEngine;

namespace RenreTo.GUI
{
	/// <summary>
	/// Animacion de FadeOut.
	/// </summary>
	public class FadeOutAnimation : WidgetAnimation
	{
		// Datos para el efecto
		private SequenceInterpolator interpolator;
		/// <summary>
		/// When true, the widget is detached and destroyed once the fade ends.
		/// </summary>
		private bool detachAtEnd;

		/// <summary>
		/// Constructor. Genera un efecto con la opacidad por defecto del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		public FadeOutAnimation(float duration) :this(duration, 0f)
		{
			
		}

		/// <summary>
		/// Constructor. Genera un efecto con la opacidad por defecto del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		/// <param name="delay">Retardo en segundos</param>
		/// <param name="detachAtEnd">Desvincula el widget cuando termina la animación</param>
		public FadeOutAnimation(float duration, float delay, bool detachAtEnd)
		{
			interpolator = new SequenceInterpolator();
			// Alpha holds at 1 for the delay, then falls to 0. For example, duration 2 with delay
			// 1 gives alpha 1 until 1 s, 0.5 at 2 s and 0 at 3 s.
			interpolator.Add(new ConstantInterpolator(1f, delay));
			interpolator.Add(new LinearInterpolator(1f, 0f, duration));
			this.detachAtEnd = detachAtEnd;
		}
		
		/// <summary>
		/// Constructor. Genera un efecto con la opacidad por defecto del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		/// <param name="delay">Retardo en segundos</param>
		public FadeOutAnimation(float duration, float delay) : this(duration, delay, false)
		{
		}
		
		/// <summary>
		/// Constructor. Genera un efecto con la opacidad por defecto del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		/// <param name="limit">Alpha límite en el que para el efecto</param>
		/// <param name="delay">Retardo en segundos</param>
		public FadeOutAnimation(float duration, float limit, float delay)
		{
			interpolator = new SequenceInterpolator();
			// limit is the starting alpha: it is held during the delay, then faded to 0.
			interpolator.Add(new ConstantInterpolator(limit, delay));
			interpolator.Add(new LinearInterpolator(limit, 0f, duration));
			detachAtEnd = false;
		}

		/// <summary>
		/// Constructor. Genera un efecto con la opacidad por defecto del widget
		/// </summary>
		/// <param name="duration">Duración del efecto en segundos</param>
		/// <param name="limit">Alpha límite en el que para el efecto</param>
		/// <param name="delay">Retardo en segundos</param>
		/// <param name="detachAtEnd">Desvincula el widget cuando termina la animación</param>
		public FadeOutAnimation(float duration, float limit, float delay, bool detachAtEnd)
		{
			interpolator = new SequenceInterpolator();
			interpolator.Add(new ConstantInterpolator(limit, delay));
			interpolator.Add(new LinearInterpolator(limit, 0f, duration));
			this.detachAtEnd = detachAtEnd;
		}

		/// <summary>
		/// Efecto FadeOut <see cref="GUIAnimation.FadeOutAnimation"/>. Es la implementación del interface  <see cref="GUIAnimation.IGUIAnimation"/>
		/// </summary>
		/// <param name="target">Elemento gráfico sobre el que se aplicará el efecto.</param>
		public void Execute(Widget target)
		{
			if (target == null) {
				return;
			}
			
			if (target is Container) {
				((Container)target).SetAlphaRecursivelly(interpolator.Interpolate());
			} else {
				target.SetAlpha(interpolator.Interpolate());
			}

			if (interpolator.HasFinished()) {
				// At the end the widget is always set to Gone; it stays attached unless
				// detachAtEnd is set.
				target.SetVisibility(Visibility.Gone);
				if (detachAtEnd) {
					// Detach comes before Destroy. Resources.UnloadUnusedAssets runs
					// asynchronously, once for each fade that ends with detachAtEnd.
					target.Detach();
					target.Destroy();

					// Libera prudentemente la memoria del widget eliminado
					Resources.UnloadUnusedAssets();
				}
			}
		}

		public void Terminate(Widget target)
		{
			// Jumps to alpha 0 but leaves visibility and attachment unchanged, even with
			// detachAtEnd.
			if (target is Container) {
				((Container)target).SetAlphaRecursivelly(0f);
			} else {
				target.SetAlpha(0f);
			}
		}

		/// <summary>
		/// Determina si la animación ha terminado. Es la implementación del interface  <see cref="GUIAnimation.IGUIAnimation"/>
		/// </summary>
		/// <returns><c>true</c>, si el widget ha terminado su animación, <c>false</c> en caso contrario.</returns>
		public bool HasFinished()
		{
			return interpolator.HasFinished();
		}
	}
}
