/*
 * Interpolator whose value stays at one fixed number for its whole duration, which is 1 when no
 * duration is given.
 */
using UnityEngine;

namespace RenreTo {
	public class ConstantInterpolator : Interpolator {
		float constant;

		public ConstantInterpolator(float constant) : this(constant, 1) {
		}

		public ConstantInterpolator(float constant, float duration) : base(duration) {
			this.constant = constant;
			this.duration = duration;
		}

		public float Constant {
			get {
				return constant;
			}
		}

		protected override float Interpolate(float currentTime, float t) {
			return constant;
		}
	}
}
