/*
 * Chains interpolators so they play one after another as a single interpolator whose duration is
 * the sum of theirs. The base clock measures time across the whole chain, while each child keeps
 * its own clock, started by its first Interpolate call once the chain reaches it. The chain's
 * value is the current child's value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenreTo {
	public class SequenceInterpolator : Interpolator {
		List<Interpolator> interpolators = new List<Interpolator>();
		Interpolator currentInterpolator;
		int currentInterpolatorIndex;
		/// <summary>
		/// Chain time at which the current child began; it is separate from the private clock start
		/// in the base class.
		/// </summary>
		float initialTime;

		public SequenceInterpolator() : base(0) {
			currentInterpolator = null;
			currentInterpolatorIndex = 0;
			initialTime = 0;
		}

		public void Add(Interpolator interpolator) {
			// A child already in the list is ignored, so its duration is never counted twice.
			if (!interpolators.Contains(interpolator)) {
				interpolators.Add(interpolator);
				duration += interpolator.Duration;
				if (currentInterpolator == null) {
					currentInterpolator = interpolators[0];
				}				
			}
		}

		public bool Remove(Interpolator interpolator) {
			if (interpolators.Contains(interpolator)) {
				duration -= interpolator.Duration;
			}
			return interpolators.Remove(interpolator);
		}

		public void Clear() {
			interpolators.Clear();
			currentInterpolator = null;
			currentInterpolatorIndex = 0;
			initialTime = 0;
			duration = 0;
		}

		protected override float Interpolate(float currentTime, float t) {
			// An empty chain yields 0.
			if (currentInterpolatorIndex >= interpolators.Count) {
				return 0;
			}

			// Moves on at most one child per call and stays on the last child once reached.
			// Example: with durations 1 and 2, at chain time 1.2 the first span is over, so the
			// start becomes 1 and the second child begins its own clock below.
			if (currentTime - initialTime >= currentInterpolator.Duration) {
				if (currentInterpolatorIndex + 1 < interpolators.Count) {
					initialTime = initialTime + currentInterpolator.Duration;
					currentInterpolator = interpolators[++currentInterpolatorIndex];
				}
			}

			return currentInterpolator.Interpolate();
		}

		public override void Reset() {
			base.Reset();
			foreach (Interpolator i in interpolators) {
				i.Reset();
			}
			currentInterpolatorIndex = 0;
			currentInterpolator = interpolators.Count > 0 ? interpolators[0] : null;
			initialTime = 0;
		}
	}
}
