using System;
using System.Collections.Generic;

namespace RenreTo.MVC
{
	/// <summary>
	/// Handles the requests that the Dispatcher maps to it.
	/// </summary>
	public interface Controller
	{
		/// <summary>
		/// parameters holds the query pairs; a name without '=' maps to an empty string.
		/// </summary>
		void HandleRequest(Uri uri, Dictionary<string, string> parameters);
	}
}
