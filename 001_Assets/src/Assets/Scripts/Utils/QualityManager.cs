/*
 * Picks a quality level per game place. The last place is remembered in a static field, so a
 * repeated request for the same place does nothing. Garage and track apply the same rule, and it
 * only acts on Android.
 */
using UnityEngine;

public class QualityManager : MonoBehaviour
{
    public enum Place
    {
        None,
        Garage,
        Track
    }
    
    private static Place currentQuality = Place.None;
    
    public static void SetQuality(Place place, bool applyExpensiveChanges = false)
    {
        // The cache is only checked here; calling SetGarageQuality or SetTrackQuality directly
        // always applies.
        if(currentQuality == place)
        {
            return;
        }
        
        currentQuality = place;
        
        switch(place)
        {
            case Place.Garage:
                SetGarageQuality(applyExpensiveChanges);
                break;
                
            case Place.Track:
                SetTrackQuality(applyExpensiveChanges);
                break;
        }
    }
    
    public static void SetGarageQuality(bool applyExpensiveChanges)
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            // Less than 768 MB of memory or fewer than four cores selects level 1, otherwise level
            // 2. For example, 1024 MB with two cores still gets level 1.
            if(UnityEngine.SystemInfo.systemMemorySize < 768 || UnityEngine.SystemInfo.processorCount < 4)
            {
                QualitySettings.SetQualityLevel(1);
            }
            else
            {
                QualitySettings.SetQualityLevel(2);
            }
        }
    }
    
    public static void SetTrackQuality(bool applyExpensiveChanges)
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            if(UnityEngine.SystemInfo.systemMemorySize < 768 || UnityEngine.SystemInfo.processorCount < 4)
            {
                QualitySettings.SetQualityLevel(1);
            }
            else
            {
                QualitySettings.SetQualityLevel(2);
            }
        }
    }
    
    public static bool IsLowEnd()
    {
        return false;
    }
}
