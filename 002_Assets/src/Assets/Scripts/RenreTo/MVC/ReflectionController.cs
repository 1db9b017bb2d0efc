/*
 * Plain-class counterpart of the scene controller. The 'method' parameter names an instance method
 * on the subclass, which is invoked with arguments matched by parameter name and converted with
 * Convert.ChangeType; missing arguments default to zero or null. Only NonPublic is in the binding
 * flags, so public methods are never reachable this way.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace RenreTo.MVC
{
	public class ReflectionController : Controller 
	{
		private static readonly string METHOD_KEY = "method";
		
		public void HandleRequest(Uri uri, Dictionary<string, string> parameters)
		{
			if(!parameters.ContainsKey(METHOD_KEY)) {
				return;
			}
	
			string method = parameters[METHOD_KEY];
		
			MethodInfo methodInfo = this.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
			if(methodInfo != null) {
				List<object> args = new List<object>();
			
				ParameterInfo[] paramsInfo = methodInfo.GetParameters();
				foreach(ParameterInfo paramInfo in paramsInfo) {
					if(parameters.ContainsKey(paramInfo.Name)) {
						args.Add(Convert.ChangeType(parameters[paramInfo.Name], paramInfo.ParameterType));
					} else {
						args.Add(paramInfo.ParameterType.IsValueType ? Activator.CreateInstance(paramInfo.ParameterType) : null);
					}
				}
			
				methodInfo.Invoke(this, args.ToArray());
			}
		}
	}
}
