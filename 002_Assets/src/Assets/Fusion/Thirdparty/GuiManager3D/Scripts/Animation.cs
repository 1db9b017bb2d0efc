using UnityEngine;

namespace Fusion.Gui
{
	/// <summary>
	/// An animation of a Widget3D: it starts at its first Animate() call, waits its delay, then runs Animate(t) with t from 0 to 1.
	/// </summary>
	public abstract class Animation
	{
							//	Members

		private float										delay;
		private float										duration;
		private float										startTime;
		private bool										finished;

							//	Properties

		public Widget3D Target																		{ get; set; }

							//	Constructors

		public Animation(float delay, float duration)
		{
			this.delay																				= delay;
			this.duration																			= duration;
			this.startTime																			= -1;
			this.finished																			= false;
		}

							//	Public

		public abstract void Init();

		public void Animate()
		{
			if (this.startTime < 0)
			{
				this.startTime																		= Time.realtimeSinceStartup;
			}

			float elapsed																			= Time.realtimeSinceStartup - this.startTime - this.delay;
			if (elapsed < 0 || !this.IsPlaying())
			{
				return;
			}

			float t																					= this.duration > 0 ? Mathf.Clamp01(elapsed / this.duration) : 1;
			this.Animate(t);
			this.finished																			= t >= 1;
		}

		public virtual bool IsPlaying()
		{
			return !this.finished;
		}

							//	Protected

		protected abstract void Animate(float t);
	}
}
