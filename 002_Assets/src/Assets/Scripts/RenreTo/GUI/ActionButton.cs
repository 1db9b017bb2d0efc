using System;
using UnityEngine;

namespace RenreTo.GUI
{	
	/// <summary>
	/// Extension de Button orientada a realizar un sistema de interacción 
	/// limpio: en vez de asociar un callback a un botón, lo que se hace es
	/// asociar un scheme de URI (ver sistema de URIs definido en el paquete
	/// mvc de este framework)
	/// </summary>
	public class ActionButton : Button
	{
		/// <summary>
		/// Null or empty means a click dispatches nothing.
		/// </summary>
		private string action;
		
		public ActionButton(string name) : base(name)
		{
			// Every constructor subscribes this handler, so a click always goes through the action
			// URI rather than through a direct callback.
			OnClick += new ClickHandler(OnClickActionButton);
		}

		public ActionButton(string name, string text) : base(name, text)
		{
			OnClick += new ClickHandler(OnClickActionButton);
		}

		public ActionButton(string name, Texture image) : base(name, image)
		{
			OnClick += new ClickHandler(OnClickActionButton);
		}

		public ActionButton(string name, GUIContent content) : base(name, content)
		{
			OnClick += new ClickHandler(OnClickActionButton);
		}
		
		public string GetAction()
		{
			return action;
		}

		public void SetAction(string action)
		{
			this.action = action;
		}
		
		private void OnClickActionButton(Widget source)
		{
			// Si tiene acción la disparo
			if(!string.IsNullOrEmpty(action))
			{
				// An action that is not a valid absolute URI makes the Uri constructor throw
				// inside the click handler.
				Dispatcher.Instance.Dispatch(new Uri(action));
			}
		}
	}
}
