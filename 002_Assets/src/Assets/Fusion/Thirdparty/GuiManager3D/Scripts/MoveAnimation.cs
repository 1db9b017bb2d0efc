/*
 * An animation that moves its target in a straight line from a source position to a target
 * position. The base class supplies the progress value t.
 */
using UnityEngine;
using Fusion;
using Fusion.Gui;

namespace Fusion.Gui
{
	public class MoveAnimation : Animation
	{
							//	Members

		private Vector3										sourcePosition;
		private Vector3										targetPosition;

							//	Constructors

		public MoveAnimation(Vector3 sourcePosition, Vector3 targetPosition, float duration) : this(sourcePosition, targetPosition, 0, duration) {}
		/// <summary>
		/// The delay and duration are passed to the base class, which turns elapsed time into the
		/// progress passed to Animate.
		/// </summary>
		public MoveAnimation(Vector3 sourcePosition, Vector3 targetPosition, float delay, float duration) : base(delay, duration)
		{
			this.sourcePosition												= sourcePosition;
			this.targetPosition												= targetPosition;
		}

							//	Overrides

		public override void Init()
		{

		}

		/// <summary>
		/// Vector3.Lerp clamps t to [0, 1]; e.g. t = 0.5 puts the target midway between the two
		/// positions.
		/// </summary>
		protected override void Animate(float t)
		{
			this.Target.Position											= Vector3.Lerp(this.sourcePosition, this.targetPosition, t);
		}
	}
}
