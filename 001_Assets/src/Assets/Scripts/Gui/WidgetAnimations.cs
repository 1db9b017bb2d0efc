/*
 * Runs all child animations in parallel on one widget each frame, acting as one WidgetAnimation
 * that finishes when every child has. Finished children move to a separate list. They are
 * terminated only when this group's Terminate runs.
 */
using RenreTo;
using RenreTo.GUI;
using UnityEngine;

using System.Collections.Generic;


public class WidgetAnimations : WidgetAnimation
{
    private List<WidgetAnimation> activeAnimations;
    private List<WidgetAnimation> finishAnimations;

    public WidgetAnimations ()
    {
        activeAnimations = new List<WidgetAnimation> ();
        finishAnimations = new List<WidgetAnimation> ();
    }


    public void Add (WidgetAnimation animation)
    {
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

        // Invalidation is locked around the children and followed by one explicit Invalidate, so
        // all of this frame's changes are applied together.
        target.SetInvalidationLocked (true);

        foreach (WidgetAnimation animation in activeAnimations) {
            animation.Execute (target);
        }
        
        target.SetInvalidationLocked (false);

        target.Invalidate ();

        // Walks backwards so that removing an entry does not shift the indices still to be
        // checked.
        for (int i = activeAnimations.Count - 1; i >= 0; --i) {
            if (activeAnimations [i].HasFinished ()) {
                finishAnimations.Add (activeAnimations [i]);
                activeAnimations.Remove (activeAnimations [i]);
            }
        }
    }

    /// <summary>
    /// Terminates only children that have already finished; any still active are not terminated.
    /// </summary>
    public void Terminate (Widget target)
    {
        foreach (WidgetAnimation animation in finishAnimations) {
            animation.Terminate (target);
        }
    }
    
    public bool HasFinished ()
    {
        return activeAnimations.Count == 0;
    }
}
