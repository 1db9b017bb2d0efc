/*
 * Evaluates a cubic Bezier curve from four control points. It caches 3·p1 and 3·p2 so Evaluate
 * does fewer multiplications, and the P1 and P2 setters refresh those caches.
 */
using UnityEngine;

namespace RenreTo {
  public class Bezier {
    private Vector3 p0, p1, p2, p3;
    private Vector3 p1Plus3;
    private Vector3 p2Plus3;

    public Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) {
      this.p0 = p0;
      this.p1 = p1;
      this.p2 = p2;
      this.p3 = p3;

      this.p1Plus3 = 3f * p1;
      this.p2Plus3 = 3f * p2;
    }

    public Vector3 P0 {
      get {
        return p0;
      }
      set {
        p0 = value;
      }
    }

    public Vector3 P1 {
      get {
        return p1;
      }
      set {
        p1 = value;
        p1Plus3 = 3f * value;
      }
    }

    public Vector3 P2 {
      get {
        return p2;
      }
      set {
        p2 = value;
        p2Plus3 = 3f * value;
      }
    }

    public Vector3 P3 {
      get {
        return p3;
      }
      set {
        p3 = value;
      }
    }

    public Vector3 Evaluate(float t) {
      float u = (1 - t);
      float u2 = u * u;
      float u3 = u2 * u;
      float t2 = t * t;
      float t3 = t2 * t;

      // Bernstein form: t=0 gives p0, t=1 gives p3, and t=0.5 gives (p0+3p1+3p2+p3)/8. t is not
      // clamped, so values outside 0..1 extrapolate.
      Vector3 result = p0 * u3 + p1Plus3 * t * u2 + p2Plus3 * t2 * u + p3 * t3;

      return result;
    }
  }
}
