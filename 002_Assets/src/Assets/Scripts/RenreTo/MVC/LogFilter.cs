/*
 * Logs the dispatched URI and each parameter to the Unity console, then always lets the request
 * through by returning true.
 */
using RenreTo.MVC;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenreTo.MVC
{
	public class LogFilter : Filter
	{
		public bool Filter(Uri uri, Dictionary<string, string> parameters)
		{
			Debug.Log("DISPATCHING: " + uri.ToString());
			foreach(string key in parameters.Keys) {
				Debug.Log("- " + key + " = " + parameters[key]);
			}
			Debug.Log("---------------------------------");
			return true;
		}
	}
}
