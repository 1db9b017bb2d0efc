/*
 * Obtains widgets from GUIBinder.BindUi: one for each non-empty path in jsonPaths on Awake, and
 * one for each handled request. Every result is kept so OnDestroy can detach them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RenreTo.MVC;
using RenreTo.GUI;

namespace RenreTo.GUI
{

	public class SceneGUI : MonoBehaviour, Controller
	{
		public string[] jsonPaths;
		
		private List<Widget> instantiatedWidgets = new List<Widget>();
		
		private void Awake()
		{
			foreach(string path in jsonPaths)
			{
				if(!string.IsNullOrEmpty(path))
				{
					instantiatedWidgets.Add(GUIBinder.BindUi(this,path));
				}
			}
		}
		
		private void OnDestroy()
		{
			while(instantiatedWidgets.Count > 0)
			{
				instantiatedWidgets[0].Detach();
				instantiatedWidgets.RemoveAt(0);
			}
		}
		
		public void HandleRequest(Uri uri, Dictionary<string,string> parameters)
		{
			string className = uri.AbsolutePath;
			
			if(string.IsNullOrEmpty(className))
			{
				return;
			}
			
			// The leading slash of the absolute path is dropped, so a request whose path is
			// "/Options" binds "Options".
			className = className.Substring(1);
			
			instantiatedWidgets.Add(GUIBinder.BindUi(this,className));
		}
	}
}
