/*
 * Plays child animations one after another on the same widget, in the order they were added, while
 * itself acting as one WidgetAnimation. Each Execute advances only the first active child. Once
 * that child reports finished it is terminated and dropped, and the next child starts on the
 * following call.
 */
using RenreTo;
using RenreTo.GUI;
using UnityEngine;

using System.Collections.Generic;


public class SequenceAnimations : WidgetAnimation
{
    private List<WidgetAnimation> activeAnimations;
    private List<WidgetAnimation> finishAnimations;

    public SequenceAnimations ()
    {
        activeAnimations = new List<WidgetAnimation> ();
        finishAnimations = new List<WidgetAnimation> ();
    }


    public void Add (WidgetAnimation animation)
    {
        // Duplicates are ignored, so one animation cannot play twice in a sequence.
        if (!activeAnimations.Contains (animation)) {
            activeAnimations.Add (animation);
        }
    }
    
    public void Remove (WidgetAnimation animation)
    {
        if (activeAnimations.Contains (animation)) {
            activeAnimations.Remove (animation);
        }
    }

    public void Execute (Widget target)
    {
        if (target == null) {
            return;
        }

        if (activeAnimations.Count > 0) {
            activeAnimations [0].Execute (target);
            if (activeAnimations [0].HasFinished ()) {
                finishAnimations.Add (activeAnimations [0]);
                activeAnimations [0].Terminate (target);
                activeAnimations.Remove (activeAnimations [0]);
            }
        }
    }
    
    /// <summary>
    /// Nothing is left to do here, because each child was already terminated as it finished.
    /// </summary>
    public void Terminate (Widget target)
    {
    }
    
    /// <summary>
    /// True once every child has been dropped, so an empty sequence is finished at once.
    /// </summary>
    public bool HasFinished ()
    {
        return activeAnimations.Count == 0;
    }
}
