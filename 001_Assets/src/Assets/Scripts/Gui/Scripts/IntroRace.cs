/*
 * On start, with no story 2 stored, sets the session race data and loads the track and its intro
 * additively; otherwise it loads scene.
 */
using UnityEngine;
using System.Collections;
using Fusion;


public class IntroRace: MonoBehaviour {

	public string scene = "_Garage";
	// Use this for initialization
	IEnumerator	Start(){
		
		StoryDAO storyDAO =new StoryDAO();
		Story startStory = storyDAO.GetStory(2);
		if(startStory == null) 
		{
			
			SessionManager.Instance.Set (Constants.QUICKRACE, false, true);
			SessionManager.Instance.Set (Constants.RACE, Race.All[0], true);
			Application.LoadLevelAdditive ("Town01Track01");
			Application.LoadLevelAdditive ("Town01Track01-Intro");
			// Yields one frame before removing story 1, if it is stored.
			yield return 0;
			
			Story story1 = storyDAO.GetStory(1);
			
			if (story1 != null)
				storyDAO.Remove(story1);

		}
		else
		{
			Application.LoadLevel(scene);
		}
	}
	
}
