/*
 * Resizes a widget between two sizes while fading its alpha from beginAlpha to zero over the same
 * duration, then detaches it from the widget tree in Terminate. Scaling uses a non-looping 0 to 1
 * interpolator with no delay, and the fade runs on its own interpolator.
 */
using RenreTo.GUI;
using UnityEngine;
using System.Collections.Generic;


public class ScaleAndFadeAnimation : RenreTo.GUI.WidgetAnimation
{
    private RenreTo.SequenceInterpolator interpolator;
    private RenreTo.LinearInterpolator fadeInterpolator;
    private Dictionary<int, Vector2> widgetToSize;

    private bool scaleHeight = true;
    private bool scaleWidth = true;

    private Vector2 fromSize = Vector2.zero;
    private Vector2 toSize = Vector2.one;

    public ScaleAndFadeAnimation (float duration, float beginAlpha, bool scaleWidth, bool scaleHeight, Vector2 fromSize, Vector2 toSize)
    {
        this.fromSize = fromSize;
        this.toSize = toSize;
        this.scaleHeight = scaleHeight;
        this.scaleWidth = scaleWidth;

        widgetToSize = new Dictionary<int, Vector2> ();
        fadeInterpolator = new RenreTo.LinearInterpolator(beginAlpha, 0, duration);

        interpolator = new RenreTo.SequenceInterpolator ();
        interpolator.Add (new RenreTo.LinearInterpolator (0, 1, duration));
        interpolator.Loop = false;
    }

    public void Execute (Widget target)
    {
        if (target == null) {
            return;
        }

        if (!widgetToSize.ContainsKey (target.GetId ())) {
            widgetToSize.Add (target.GetId (), target.GetSize ());
        }

        // Each axis is set only while the scale interpolator runs, so the last size stays in place
        // afterwards. Example: fromSize.x 0 and toSize.x 200 at 0.25 give width 50.
        if (scaleWidth && !interpolator.HasFinished())
            target.SetWidth (fromSize.x + (toSize.x - fromSize.x) * interpolator.Interpolate (), true);
        
        if (scaleHeight && !interpolator.HasFinished())
            target.SetHeight (fromSize.y + (toSize.y - fromSize.y) * interpolator.Interpolate (), true);
        
        if(!fadeInterpolator.HasFinished())
            target.SetAlpha(fadeInterpolator.Interpolate());
    }

    public void Terminate (Widget target)
    {
        // Removes the widget from its parent, so the animation ends with the widget gone rather
        // than restored.
        target.Detach ();
    }

    /// <summary>
    /// Finish depends only on the scale interpolator; the fade shares its duration.
    /// </summary>
    public bool HasFinished ()
    {
        return interpolator.HasFinished ();
    }
}
