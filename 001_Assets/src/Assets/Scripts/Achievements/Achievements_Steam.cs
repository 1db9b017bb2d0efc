/*
 * Keeps one component as a static instance so that the static Unlock and Reset can reach Steam
 * through it. A list caches names known to be unlocked, so repeated unlocks skip the Steam query.
 * Unlock checks the cache, then Steam, and only if neither reports the name as achieved does it
 * start a coroutine that waits, sets the achievement and stores stats. Reset clears only an
 * achievement currently reported as achieved and removes it from the cache. An instance must have
 * run Awake before any static call, because the statics dereference it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Steamworks;

namespace Zennetro
{
    public class Achievements : MonoBehaviour
    {    
        public bool debugEnabled = false;

        /// <summary>
        /// Set by the first Awake to run; later instances log an error and are never used by the
        /// static methods.
        /// </summary>
        private static Achievements m_Instance;
        /// <summary>
        /// Names confirmed as unlocked, filled after a Steam query says achieved or after a
        /// successful set.
        /// </summary>
        private List<string> m_SentAchievs = new List<string>();

        void Awake()
        {
            if(m_Instance == null)
            {
                m_Instance = this;
            }
            else
            {
                Debug.LogError("There can be only one Achievements instance");
            }
        }

        /// <summary>
        /// A cache hit returns true without calling Steam. Otherwise Steam is queried and only a
        /// positive answer is cached, so an unknown or not-yet-achieved name returns false and is
        /// queried again on the next call.
        /// </summary>
        private bool IsAlreadyAchieved(string achievementName)
        {
            // Only a shortcut, since LastIndexOf on an empty list returns -1 anyway.
            if(m_SentAchievs.Count > 0)
            {
                if(m_SentAchievs.LastIndexOf(achievementName) >= 0)
                {
                    if(debugEnabled)
                        Debug.Log("Achievement "+achievementName+" already there!");                
                    return true;
                }
            }        

            bool achieved = false;
            if(Get (achievementName, out achieved))
            {
                if(achieved)
                {
                    m_SentAchievs.Add(achievementName);
                }
                return achieved;
            }

            return false;
        }

        /// <summary>
        /// Returns whether Steam recognised the name; the out value is meaningful only when this is
        /// true.
        /// </summary>
        private bool Get(string achievementName, out bool achieved)
        {
            bool found = SteamInterface.Stats.GetAchievement(achievementName, out achieved);

            if(debugEnabled)
                Debug.Log("Steam GetAchievement: achievementName:"+achievementName+" - found:"+found+" - achieved:"+achieved);

            return found;
        }

        /// <summary>
        /// The result is the StoreStats outcome, not whether the name was found, so success here
        /// means the stats were stored.
        /// </summary>
        private bool Set(string achievementName)
        {
            bool found = SteamInterface.Stats.SetAchievement(achievementName);
            bool storeStats = SteamInterface.Stats.StoreStats();

            if(debugEnabled)
                Debug.Log("Steam SetAchievement: achievementName:"+achievementName+" - found:"+found+" - storeStats:"+storeStats);

            return storeStats;        
        }

        /// <summary>
        /// Follows the same pattern as Set; Reset ignores the result.
        /// </summary>
        private bool Clear(string achievementName)
        {
            bool found = SteamInterface.Stats.ClearAchievement(achievementName);
            bool storeStats = SteamInterface.Stats.StoreStats();

            if(debugEnabled)
                Debug.Log("Steam ClearAchievement: achievementName:"+achievementName+" - found:"+found+" - storeStats:"+storeStats);

            return storeStats;        
        }

        /// <summary>
        /// The name is cached only when the store succeeded, so a failed set is retried by the next
        /// Unlock.
        /// </summary>
        private IEnumerator UnlockRoutine(string achievementName, float delay)
        {
            yield return new WaitForSeconds(delay);

            if(Set(achievementName))
            {                
                m_SentAchievs.Add(achievementName);
            }
            else
            {
            	if(debugEnabled)
            		Debug.LogWarning("Steamworks: achievement "+achievementName+" not found!");
            }
        }

        /// <summary>
        /// Throws NullReferenceException if no instance has run Awake.
        /// </summary>
        public static void Unlock(string achievementName, float delay = 0)
        {        
            if(!m_Instance.IsAlreadyAchieved(achievementName))
            {    
                m_Instance.StartCoroutine(m_Instance.UnlockRoutine(achievementName, delay));
            }
        }

        /// <summary>
        /// IsAlreadyAchieved may add the name to the cache first; the Remove below then takes it
        /// out again.
        /// </summary>
        public static void Reset(string achievementName)
        {
            if(m_Instance.IsAlreadyAchieved(achievementName))
            {
                m_Instance.Clear(achievementName);    
                m_Instance.m_SentAchievs.Remove(achievementName); 
            }
        }
    }
}
