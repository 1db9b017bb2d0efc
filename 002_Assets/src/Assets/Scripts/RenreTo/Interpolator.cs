/*
 * Turns unscaled real time into a value. The first public Interpolate call starts the clock, and
 * each later call clamps the elapsed time to the duration, turns it into a fraction t from 0 to 1
 * and passes both to the subclass's protected Interpolate. Values are cached per frame, and Reset,
 * or reaching the end with Loop set, makes the next call start the clock again.
 */
using UnityEngine;

namespace RenreTo {
	public abstract class Interpolator {
		float initialTime;
		float lastTime;
		float currentValue;
		int lastFrame;

		protected bool loop;
		protected float duration;

		public Interpolator() : this(1) {
		}

		public Interpolator(float duration) {
			initialTime = -1;
			this.duration = duration;
		}

		public float Interpolate() {

			// Repeated calls within one frame return the stored value, so the clock advances once
			// per frame.
			if (lastFrame == Time.frameCount) {
				return currentValue;
			}
			lastFrame = Time.frameCount;

			lastTime = Time.realtimeSinceStartup;
			if (initialTime < 0) {
				initialTime = lastTime;
			}
			// Example: duration 2, clock started at 10.0 s, now 10.5 s gives currentTime 0.5 and t
			// 0.25; after 12.0 s they stay at 2 and 1.
			float currentTime = Mathf.Clamp(lastTime - initialTime, 0, duration);
			float t = currentTime / duration;
			float v = Interpolate(currentTime, t);

			if (currentTime >= duration && loop) {
				Reset();
			}

			currentValue = v;
			return v;
		}

		public bool Loop {
			get {
				return loop;
			}
			set {
				loop = value;
			}
		}

		public float Duration {
			get {
				return duration;
			}
		}

		public float CurrentTime {
			get {
				if (initialTime < 0) {
					return 0;
				} else {
					float currentTime = lastTime - initialTime;
					return currentTime > duration ? duration : currentTime;
				}
			}
		}

		public virtual void Reset() {
			initialTime = -1;
		}

		public bool IsActive() {
			return initialTime > 0 && !HasFinished();
		}

		public bool HasFinished() {
			return !loop && initialTime >= 0 && lastTime - initialTime >= duration;
		}

		protected abstract float Interpolate(float currentTime, float t);
	}
}
