using System;
using System.Collections.Generic;

namespace RenreTo.MVC
{
	/// <summary>
	/// Runs before the controller; returning false stops the request.
	/// </summary>
	public interface Filter
	{
		/// <summary>
		/// Filters run in mapping order, and a false skips the ones after it.
		/// </summary>
		bool Filter(Uri uri, Dictionary<string, string> parameters);
	}
}
