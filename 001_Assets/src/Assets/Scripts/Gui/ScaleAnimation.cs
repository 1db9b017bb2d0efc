/*
 * Resizes a widget linearly from fromSize to toSize after a delay, on each enabled axis, passing
 * the absolute flag with every size. The non-looping interpolator yields 0 during the delay, so
 * the widget stays at fromSize until the ramp starts. Terminate then snaps it to toSize.
 */
using RenreTo;
using RenreTo.GUI;
using UnityEngine;

using System.Collections.Generic;


public class ScaleAnimation : WidgetAnimation
{
    private SequenceInterpolator interpolator;
    private Dictionary<int, Vector2> widgetToSize;

    private Vector2 fromSize = Vector2.zero;
    private Vector2 toSize = Vector2.one;

    private bool absolute = true;
    private bool scaleHeight = true;
    private bool scaleWidth = true;

    /// <summary>
    /// Shorthand that sets absolute to true.
    /// </summary>
    public ScaleAnimation (float duration, float delay, bool scaleWidth, bool scaleHeight, Vector2 fromSize, Vector2 toSize) :
        this (duration, delay, scaleWidth, scaleHeight, fromSize, toSize, true)
    {
    }

    public ScaleAnimation (float duration, float delay, bool scaleWidth, bool scaleHeight, Vector2 fromSize, Vector2 toSize, bool absolute)
    {
        this.absolute = absolute;
        this.fromSize = fromSize;
        this.toSize = toSize;
        this.scaleHeight = scaleHeight;
        this.scaleWidth = scaleWidth;

        widgetToSize = new Dictionary<int, Vector2> ();

        interpolator = new SequenceInterpolator ();
        interpolator.Add (new ConstantInterpolator (0, delay));
        interpolator.Add (new LinearInterpolator (0, 1, duration));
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

        if (scaleWidth) {
            // Example: fromSize.x 100 and toSize.x 300 with the interpolator at 0.5 give width
            // 200.
            target.SetWidth (fromSize.x + (toSize.x - fromSize.x) * interpolator.Interpolate (), absolute);
        }
        
        if (scaleHeight) {
            target.SetHeight (fromSize.y + (toSize.y - fromSize.y) * interpolator.Interpolate (), absolute);
        }
    }

    /// <summary>
    /// Final snap to toSize. In absolute mode both axes are set with true. Otherwise width gets
    /// false and height gets true when scaleWidth is set, and the reverse when it is not;
    /// scaleHeight is not consulted here.
    /// </summary>
    public void Terminate (Widget target)
    {
        if (absolute) {
            target.SetSize (toSize.x, toSize.y, true);
        } else {
            if (scaleWidth) {
                target.SetWidth (toSize.x, false);
                target.SetHeight (toSize.y, true);
            } else {
                target.SetWidth (toSize.x, true);
                target.SetHeight (toSize.y, false);
            }
        }
    }
    
    public bool HasFinished ()
    {
        return interpolator.HasFinished ();
    }
}
