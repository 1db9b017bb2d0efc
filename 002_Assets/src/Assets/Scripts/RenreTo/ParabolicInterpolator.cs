/*
 * Evaluates a·x² + b·x + c while x moves linearly from x0 to x1 over the duration. The
 * coefficients are either given directly or solved from three points on the curve, and by default
 * x runs from the first point's x to the third's.
 */
using UnityEngine;

namespace RenreTo {
	public class ParabolicInterpolator : Interpolator {
		float a;
		float b;
		float c;
		float x0;
		float x1;

		public ParabolicInterpolator(Vector2 p1, Vector2 p2, Vector2 p3, float duration) : this (p1, p2, p3, p1.x, p3.x, duration) {
		}

		public ParabolicInterpolator(Vector2 p1, Vector2 p2, Vector2 p3, float x0, float x1, float duration) : base(duration) {
			// Solves y = a·x² + b·x + c through the three points by elimination, so their x values
			// must differ. Example: (0,0), (1,1), (2,0) give a = -1, b = 2, c = 0.
			a = ((p2.x - p3.x) * (p1.y - p3.y) - (p1.x - p3.x) * (p2.y - p3.y)) / ((p2.x - p3.x) * (p1.x * p1.x - p3.x * p3.x) - (p1.x - p3.x) * (p2.x * p2.x - p3.x * p3.x));
			b = (p2.y - p3.y - (p2.x * p2.x - p3.x * p3.x) * a) / (p2.x - p3.x);
			c = p3.y - p3.x * p3.x * a - p3.x * b;
			this.x0 = x0;
			this.x1 = x1;
		}

		public ParabolicInterpolator(float a, float b, float c, float x0, float x1, float duration) : base(duration) {
			this.a = a;
			this.b = b;
			this.c = c;
			this.x0 = x0;
			this.x1 = x1;
		}

		protected override float Interpolate(float currentTime, float t) {
			float x = Mathf.Lerp(x0, x1, t);
			return a * x * x + b * x + c;
		}
	}
}
