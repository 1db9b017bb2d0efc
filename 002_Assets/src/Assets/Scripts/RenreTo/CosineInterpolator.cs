/*
 * Sweeps an angle in radians linearly from startAngle to endAngle over the duration and returns
 * its cosine times scale plus constant. Scale and Constant can change while it runs, but the
 * angles cannot. When left out, scale is 1, constant is 0 and duration is 1.
 */
using UnityEngine;

namespace RenreTo {
	public class CosineInterpolator : Interpolator {
		float startAngle;
		float endAngle;
		float scale;
		float constant;

		public CosineInterpolator(float startAngle, float endAngle) : this(startAngle, endAngle, 1) {
		}

		public CosineInterpolator(float startAngle, float endAngle, float scale) : this(startAngle, endAngle, scale, 0) {
		}

		public CosineInterpolator(float startAngle, float endAngle, float scale, float constant) : this(startAngle, endAngle, scale, constant, 1) {
		}

		public CosineInterpolator(float startAngle, float endAngle, float scale, float constant, float duration) : base(duration) {
			this.startAngle = startAngle;
			this.endAngle = endAngle;
			this.scale = scale;
			this.constant = constant;
		}

		public float StartAngle {
			get {
				return startAngle;
			}
		}

		public float EndAngle {
			get {
				return endAngle;
			}
		}

		public float Scale {
			get {
				return scale;
			}
			set {
				scale = value;
			}
		}

		public float Constant {
			get {
				return constant;
			}
			set {
				constant = value;
			}
		}

		protected override float Interpolate(float currentTime, float t) {
			// Example: start 0, end π, scale 2, constant 1 gives 3 at t = 0, 1 at t = 0.5 and -1
			// at t = 1.
			float angle = Mathf.Lerp(startAngle, endAngle, t);
			return Mathf.Cos(angle) * scale + constant;
		}
	}
}
