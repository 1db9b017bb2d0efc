/*
 * Pulses a widget's size with a damped cosine and keeps it centred on the screen. An interpolator
 * holds at zero for the delay and then ramps to curvePos. Each widget's original size is cached by
 * id on its first frame, so every frame scales from that size rather than compounding. Terminate
 * restores the cached size and forgets it.
 */
using RenreTo;
using RenreTo.GUI;
using UnityEngine;

using System.Collections.Generic;


public class DampedSinAnimation : WidgetAnimation
{
    private SequenceInterpolator interpolator;
    private Dictionary<int, Vector2> widgetToSize;

    /// <summary>
    /// These defaults are always overwritten by the constructor.
    /// </summary>
    private float amplitudeModifier = 5;
    private float frequency = 2;
    private float zeroDisplacement = 1;
    
    public DampedSinAnimation (float lenght, float curvePos, float frequency, float zeroDisplacement, float amplitudeModifier, float delay)
    {   
        this.amplitudeModifier = amplitudeModifier;
        this.frequency = frequency;
        this.zeroDisplacement = zeroDisplacement;
        this.interpolator = new SequenceInterpolator ();
        this.interpolator.Add (new ConstantInterpolator (0, delay));
        this.interpolator.Add (new LinearInterpolator (0, curvePos, lenght));
        
        this.widgetToSize = new Dictionary<int, Vector2> ();
    }

    public void Execute (Widget target)
    {
        if (target == null) {
            return;
        }
        
        if (!this.widgetToSize.ContainsKey (target.GetId ())) {
            this.widgetToSize.Add (target.GetId (), target.GetSize ());
        }
        
        // Scale factor is (2.5·cos(4·t^frequency) + 2.5) / amplitudeModifier^t + zeroDisplacement.
        // At t = 0 it equals 5 + zeroDisplacement, for example 6 with a displacement of 1. It
        // settles toward zeroDisplacement as the divisor grows.
        float xFactor = ((2.5f * Mathf.Cos (4 * Mathf.Pow (interpolator.Interpolate (), frequency)) + 2.5f) / Mathf.Pow (amplitudeModifier, interpolator.Interpolate ())) + zeroDisplacement;
        
        target.SetSize (this.widgetToSize [target.GetId ()].x * xFactor, this.widgetToSize [target.GetId ()].y * xFactor);
        
        // Centring uses the new pixel size, so it has to follow SetSize.
        target.SetLeftOffset ((GUIManager.GetScreenWidth () - target.GetWidthInPixels ()) * 0.5f);
        target.SetTopOffset ((GUIManager.GetScreenHeight () - target.GetHeightInPixels ()) * 0.5f);
    }
    
    public void Terminate (Widget target)
    {
        if (target == null) {
            return;
        }
        
        if (widgetToSize.ContainsKey (target.GetId ())) {
            Vector2 size = widgetToSize [target.GetId ()];
            target.SetSize (size.x, size.y);
        }
        
        widgetToSize.Remove (target.GetId ());
    }
    
    public bool HasFinished ()
    {
        return interpolator.HasFinished ();
    }
}
