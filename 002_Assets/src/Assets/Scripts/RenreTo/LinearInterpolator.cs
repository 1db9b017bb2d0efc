/*
 * Moves a value in a straight line from leftValue to rightValue as the elapsed fraction goes from
 * 0 to 1. Without a duration, the base default of 1 applies.
 */
using UnityEngine;

namespace RenreTo {
	public class LinearInterpolator : Interpolator {
		float leftValue;
		float rightValue;

		public LinearInterpolator(float leftValue, float rightValue) {
			this.leftValue = leftValue;
			this.rightValue = rightValue;
		}

		public LinearInterpolator(float leftValue, float rightValue, float duration) : base(duration) {
			this.leftValue = leftValue;
			this.rightValue = rightValue;
		}

		public float LeftValue {
			get {
				return leftValue;
			}
		}

		public float RightValue {
			get {
				return rightValue;
			}
		}

		protected override float Interpolate(float currentTime, float t) {
			// Example: 10 to 20 at t = 0.25 gives 12.5.
			return Mathf.Lerp(leftValue, rightValue, t);
		}
	}
}
