/*
 * Routes URIs to controller objects chosen by pattern mappings, after running any filters that
 * match the same URI. One Dispatcher component survives scene loads and reads mappings from a JSON
 * text asset at Awake. Those config-file mappings are checked before the ones set in the
 * inspector. When a URI's fragment names a scene other than the loaded one, Dispatch stores the
 * URI, loads that scene, and OnLevelWasLoaded dispatches it again there. For a local host it picks
 * the first matching controller, parses the query, runs the filters, then finds or creates the
 * controller and calls HandleRequest.
 */
using JsonFx.Json;
using RenreTo.MVC;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;


public class Dispatcher : MonoBehaviour {

	/// <summary>
	/// Holds a URI waiting for a scene load to finish. Dispatch sets it before LoadLevel and clears
	/// it at the end of a finished dispatch.
	/// </summary>
	public Uri uri;
	public Mapping[] mappings = new Mapping[0];
	public FilterMapping[] filterMappings = new FilterMapping[0];
	public TextAsset configFile;

	private List<Mapping> configFileMappings = new List<Mapping>();
	private List<FilterMapping> configFileFilterMappings = new List<FilterMapping>();

	private static Dispatcher instance = null;
	/// <summary>
	/// Returns any Dispatcher already in the scene, or adds one to a new "_Dispatcher" object, so
	/// callers never get null.
	/// </summary>
	public static Dispatcher Instance {
		get
		{
			if ( instance == null )
			{
				instance = (Dispatcher) FindObjectOfType(typeof(Dispatcher));
				
				if(instance == null) {
					GameObject container = new GameObject("_Dispatcher");
					instance = container.AddComponent<Dispatcher>();
				}
			}
			return instance;
		}
	}

	private void Awake()
	{
		// Keeps this component and its pending uri alive across LoadLevel, which the
		// OnLevelWasLoaded redispatch depends on.
		DontDestroyOnLoad(this);
		ParseConfigFile();
	}

	private void OnLevelWasLoaded(int level)
	{
		if(uri != null) {
			Dispatch(uri);
		}
	}

	// Handle the URIs
	public void Dispatch(Uri uri)
	{
		string fragment = uri.Fragment;
		if(!string.IsNullOrEmpty(fragment)) {
			// Drops the leading '#', so "#Menu" names the scene "Menu". If that scene is already
			// loaded, dispatch goes on in this scene.
			fragment = fragment.Substring(1);
			if(!Application.loadedLevelName.Equals(fragment)) {
				this.uri = uri;
				Application.LoadLevel(fragment);
				return;
			}
		}

		string ipAddress = Network.player.ipAddress;
		string host = uri.Host.ToLower();
		// Only loopback names or this player's own IP count as local; every other host is just
		// logged.
		if("localhost".Equals(host) || "127.0.0.1".Equals(host)
		   || ipAddress.Equals(host)) {

			// URI is local. Dispatch it.
			string controllerName = FindController(uri);
			if(string.IsNullOrEmpty(controllerName)) {
				return;
			}
			Dictionary<string,string> parameters = LoadParameters(uri);
						
			// Instantiate the controller
			Type controllerType = GetType(controllerName);
			if(controllerType == null) {
				Debug.LogWarning("Cannot find the controller type: " + controllerName);
				return;
			}
			
			// Now, trigger the filters
			if(!ApplyFilters(uri, parameters)) {
				return;
			}
			
			Controller controller = null;
			// A MonoBehaviour controller already in the scene is reused, otherwise it is added to
			// a new GameObject named after its type. Any other type gets a fresh instance on each
			// dispatch through its parameterless constructor.
			if(controllerType.IsSubclassOf(Type.GetType("UnityEngine.MonoBehaviour, UnityEngine"))) {
				controller = (Controller) FindObjectOfType(controllerType);
				if(controller == null) {
 					controller = new GameObject(controllerType.ToString()).AddComponent(controllerType) as Controller;
				}
			} else {
				controller = Activator.CreateInstance(controllerType) as Controller;
			}
			if(controller != null) {
				controller.HandleRequest(uri, parameters);
			} else {
				Debug.LogWarning("Cannot create the controller: " + controllerName);
			}
		} else {
			// URI is remote.
			Debug.LogWarning("Remote dispatching is not supported. URI: '" + uri + "'");
		}
		
		// Cleared so the next scene load does not repeat a finished request. The early returns
		// above skip this and leave uri as it was.
		this.uri = null;
	}
	
	// Parse the mapping file
	private void ParseConfigFile()
	{
		try{
			// On any exception the error is only logged, and the config lists stay empty or partly
			// filled.
			DispatcherConfig config = JsonReader.Deserialize<DispatcherConfig>(configFile.text);
			if(config == null) {
				return;
			}
			ParseConfigFileMappings(config.mappings);
			ParseConfigFileFilterMappings(config.filterMappings);

		} catch(Exception e) {
			Debug.LogError("Error parsing dispatcher config file: " + e.Message);
			Debug.LogError(e.StackTrace);
		}
	}
	
	private void ParseConfigFileMappings(Mapping[] mappings)
	{
		foreach(Mapping mapping in mappings) {
			if(mapping != null) {
				configFileMappings.Add(mapping);
			}
		}
	}
	private void ParseConfigFileFilterMappings(FilterMapping[] mappings)
	{
		foreach(FilterMapping mapping in mappings) {
			if(mapping != null) {
				configFileFilterMappings.Add(mapping);
			}
		}
	}
	
	/// <summary>
	/// Searches every loaded assembly and returns the first type whose full name matches, or null
	/// if none does.
	/// </summary>
	private Type GetType(string typeName)
	{
		Type type = null;
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		foreach (Assembly assembly in assemblies) {
			type = assembly.GetType(typeName);
			if(type != null) {
				break;
			}
		}
		return type;
	}

	// Find and apply the filters associated with the URI
	private bool ApplyFilters(Uri uri, Dictionary<string,string> parameters)
	{
		List<string> filterNames = FindFilters(uri);
		// Filters run in mapping order, then in array order within each mapping. A filter type
		// that is missing or can't be created is skipped with a warning, not treated as a
		// rejection.
		foreach(string filterName in filterNames) {
			// Find the filter
			Type filterType = GetType(filterName);
			if(filterType == null) {
				Debug.LogWarning("Cannot find the filter: " + filterName);
				continue;
			}
			
			// Instantiate the filter
			Filter filter = null;
			if(filterType.IsSubclassOf(Type.GetType("UnityEngine.MonoBehaviour, UnityEngine"))) {
				filter = (Filter) FindObjectOfType(filterType);
				if(filter == null) {
 					filter = new GameObject(filterType.ToString()).AddComponent(filterType) as Filter;
				}
			} else {
				filter = Activator.CreateInstance(filterType) as Filter;
			}
			if(filter != null) {
				if(!filter.Filter(uri, parameters)) {
					return false;
				}
			} else {
				Debug.LogWarning("Cannot create the filter: " + filterName);
			}
		}
		return true;
	}
	
	private List<string> FindFilters(Uri uri)
	{
		string url = uri.ToString();
		// The query is cut off, so patterns are matched only against scheme, host, path and
		// fragment.
		int index = url.IndexOf("?");
		if(index >= 0) {
			url = url.Substring(0, index);
		}

		List<string> filters = new List<string>();
		List<FilterMapping> filterMappings = new List<FilterMapping>();
		filterMappings.AddRange(configFileFilterMappings);
		filterMappings.AddRange(this.filterMappings);
		foreach(FilterMapping filterMapping in filterMappings) {
			string pattern = filterMapping.pattern.Replace("**","/?([0-9a-zA-Z\\.\\-_]+(/[0-9a-zA-Z\\.\\-_]+){0,})?");
			pattern = pattern.Replace("*", "[0-9a-zA-Z\\.\\-_]+");
			Regex regex = new Regex("^([a-zA-Z][0-9a-zA-Z+\\-\\.]*:)?/{0,2}" + pattern + "(#.*)?$");
			if(regex.IsMatch(url)) {
				// Every matching filter mapping adds its filters, and any duplicates are kept.
				filters.AddRange(filterMapping.filters);
			}
		}
		return filters;
	}

	// Find the controller associated with the URI
	private string FindController(Uri uri)
	{
		string url = uri.ToString();
		int index = url.IndexOf("?");
		if(index >= 0) {
			url = url.Substring(0, index);
		}

		List<Mapping> mappings = new List<Mapping>();
		mappings.AddRange(configFileMappings);
		mappings.AddRange(this.mappings);
		// The first match wins, so config-file mappings take precedence over inspector mappings.
		foreach(Mapping mapping in mappings) {
			string pattern = mapping.pattern.Replace("**","/?([0-9a-zA-Z\\.\\-_]+(/[0-9a-zA-Z\\.\\-_]+){0,})?");
			pattern = pattern.Replace("*", "[0-9a-zA-Z\\.\\-_]+");
			Regex regex = new Regex("^([a-zA-Z][0-9a-zA-Z+\\-\\.]*:)?/{0,2}" + pattern + "(#.*)?$");
			if(regex.IsMatch(url)) {
				return mapping.controller;
			}
		}
		return null;
	}
	
	// Load URI parameters into a dictionary
	private Dictionary<string, string> LoadParameters(Uri uri)
	{
		string query = uri.Query;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		if(!string.IsNullOrEmpty(query)) {
			// Strips the leading '?', so "?id=5&debug" gives id="5" and debug="".
			query = query.Remove(0, 1);
			string[] strParameters = query.Split('&');
			foreach(String strParam in strParameters) {
				string name = string.Empty;
				string value = string.Empty;
				int index = strParam.IndexOf('=');
				if(index >= 0) {
					string[] keyValue = strParam.Split('=');
					name = keyValue[0];
					value = keyValue[1];
				} else {
					name = strParam;
				}
				// Skips pieces with no name, such as those from "&&" or "=x".
				if(string.IsNullOrEmpty(name)) {
					continue;
				}

				parameters.Add(name, value);
			}
		}
			
		return parameters;
	}

	/// <summary>
	/// Pairs a URL pattern with the full type name of the controller to create.
	/// </summary>
	[Serializable]
	public class Mapping
	{
		public string pattern;
		public string controller;
	}

	[Serializable]
	public class FilterMapping
	{
		public string pattern;
		public string[] filters;
	}
	
	[Serializable]
	private class DispatcherConfig
	{
		public Mapping[] mappings = new Mapping[0];
		public FilterMapping[] filterMappings = new FilterMapping[0];
	}
}
