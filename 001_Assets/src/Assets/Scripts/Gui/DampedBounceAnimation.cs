/*
 * Moves a widget's four offsets from a start set to an end set with a bouncing ease. It is driven
 * by a non-looping interpolator that holds at zero for the delay and then ramps from 0 to 3.5 over
 * the given length.
 */
using RenreTo;
using RenreTo.GUI;
using UnityEngine;

public class DampedBounceAnimation : WidgetAnimation
{   
    private Widget.Offsets fromOffsets;
    private Widget.Offsets toOffsets;
    
    private SequenceInterpolator interpolator;
    
    public DampedBounceAnimation (Widget.Offsets fromOffsets, Widget.Offsets toOffsets, float lenght, float delay)
    {   
        this.fromOffsets = fromOffsets;
		this.toOffsets = toOffsets;
        
        this.interpolator = new SequenceInterpolator ();
        this.interpolator.Add (new ConstantInterpolator (0, delay));
        this.interpolator.Add (new LinearInterpolator (0, 3.5f, lenght));
        this.interpolator.Loop = false;
    }

    public void Execute (Widget target)
    {
        if (target == null || fromOffsets == null || toOffsets == null) {
            return;
        }
        
        // Each frame the start offsets are converted into the end offsets' units against the
        // parent size, so the two can be blended value by value.
        fromOffsets.Top.Convert (toOffsets.Top.Unit, target.GetParentHeightInPixels ());
        fromOffsets.Left.Convert (toOffsets.Left.Unit, target.GetParentWidthInPixels ());
        fromOffsets.Bottom.Convert (toOffsets.Bottom.Unit, target.GetParentHeightInPixels ());
        fromOffsets.Right.Convert (toOffsets.Right.Unit, target.GetParentWidthInPixels ());
        
        // The ease is 1 - |cos(3t) / 5^t|, which never exceeds 1, so the widget approaches the
        // target and falls back in shrinking bounces without overshooting. It is 0 at t = 0, which
        // covers the whole delay, and first reaches 1 near t = 0.52. At t = 3.5 it is about 0.998,
        // and Terminate adds no final snap.
        float xFactor = (-Mathf.Abs (Mathf.Cos (3 * interpolator.Interpolate ()) / Mathf.Pow (5, interpolator.Interpolate ())) + 1);
        
        float top = fromOffsets.Top.Value + (toOffsets.Top.Value - fromOffsets.Top.Value) * xFactor;
        float left = fromOffsets.Left.Value + (toOffsets.Left.Value - fromOffsets.Left.Value) * xFactor;
        float bottom = fromOffsets.Bottom.Value + (toOffsets.Bottom.Value - fromOffsets.Bottom.Value) * xFactor;
        float right = fromOffsets.Right.Value + (toOffsets.Right.Value - fromOffsets.Right.Value) * xFactor;

        target.SetOffsets (new Widget.Offsets (top, left, bottom, right));
    }
    
    public void Terminate (Widget target)
    {
    }
    
    public bool HasFinished ()
    {
        return interpolator.HasFinished ();
    }
}
