/*
 * Plays child animations one after another on the sequence's target. Each child's Animate is
 * driven from the sequence's own Animate, and the sequence moves to the next child once the
 * current one stops playing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fusion;
using Fusion.Gui;

namespace Fusion.Gui
{
	public class SequenceAnimation : Animation
	{
							//	Members

		private List<Animation>								animations;
		private int											currentAnimationIndex;
		private Animation									currentAnimation;

							//	Constructors

		public SequenceAnimation() : base(0, 0)
		{
			animations														= new List<Animation>();
			currentAnimationIndex											= -1;
			currentAnimation												= null;
		}

							//	Public

		public void Add(Animation animation)
		{
			// An animation that is already in the list is ignored; the first one added becomes
			// current right away.
			if (!this.animations.Contains(animation))
			{
				this.animations.Add(animation);

				if (this.animations.Count == 1)
				{
					this.currentAnimationIndex								= 0;
					this.currentAnimation									= animation;
				}
			}
		}

							//	Overrides

		public override void Init()
		{
			// Gives every child the sequence's target, so Target must be set before Init is
			// called.
			this.animations.ForEach(a => a.Target							= this.Target);
		}

		protected override void Animate(float t)
		{
			if (this.animations.Count > 0 && this.currentAnimation != null)
			{
				this.currentAnimation.Animate();

				// When a child finishes, the next one starts on the following call rather than in
				// the same frame.
				if (!this.currentAnimation.IsPlaying())
				{
					this.currentAnimationIndex++;

					if (this.currentAnimationIndex < this.animations.Count)
					{
						this.currentAnimation								= this.animations[this.currentAnimationIndex];
					}
					else
					{
						// After the last child the sequence clears its current animation, which
						// ends playback for good.
						this.currentAnimationIndex							= -1;
						this.currentAnimation								= null;
					}
				}
			}
		}

		/// <summary>
		/// An empty sequence is never playing, because no current animation is ever set.
		/// </summary>
		public override bool IsPlaying()
		{
			return this.currentAnimation != null;
		}
	}
}
