/*
 * Makes a set of Toggle widgets behave like radio buttons. Turning one on turns the others off,
 * and turning the only active one off is undone. Clear is the only way to leave none on, and
 * GetActiveToggle reports the first toggle that is on.
 */
using System;

namespace RenreTo.GUI 
{
	public class ToggleGroup : Group 
	{
		/// <summary>
		/// While true, OnToggled ignores events, so Clear can switch a toggle off without it being
		/// forced back on.
		/// </summary>
		internal bool disableToggle = false;

		public ToggleGroup(string name) : base(name, new UnityEngine.GUIContent())
		{
		}

		public ToggleGroup(string name, string text) : base(name, new UnityEngine.GUIContent(text))
		{
		}

		public ToggleGroup(string name, UnityEngine.Texture image) : base(name, new UnityEngine.GUIContent(image))
		{
		}

		public ToggleGroup(string name, UnityEngine.GUIContent content) : base(name, content)
		{

		}

		/// <summary>
		/// Widgets that are not a Toggle are silently ignored, which is what the casts to Toggle
		/// below rely on.
		/// </summary>
		public override void Add (Widget widget)
		{
			if(widget is Toggle)
			{
				Toggle toggle = (Toggle) widget;
				toggle.OnToggled += this.OnToggled;
				base.Add(widget);
			}


		}

		private void OnToggled(Toggle source)
		{
			if(disableToggle)
				return;

			if(source.IsToggled())
			{
				foreach(Widget toggle in children.Values)
				{
					Toggle togg = (Toggle) toggle;
					if(!togg.Equals(source) && togg.IsToggled())
					{
						// This fires that toggle's handlers, which re-enters OnToggled as an "off"
						// event; source is still on, so that call returns at once.
						togg.SetToggled(false);
					}
				}
			}
			else
			{
				foreach(Widget togg in children.Values)
				{
					Toggle tog = (Toggle) togg;
					if(tog.IsToggled())
						return;
				}
				// Set through the field rather than SetToggled, so no event fires and one toggle
				// stays on.
				source.toggled = true;
			}
		}

		public void Clear()
		{
			this.disableToggle = true;
			foreach(Widget toggle in children.Values)
			{
				Toggle togg = (Toggle) toggle;
				if(togg.IsToggled())
				{
					togg.SetToggled(false);
					break;
				}
			}
			this.disableToggle = false;
		}

		public Toggle GetActiveToggle()
		{
			foreach(Widget toggle in children.Values)
			{
				Toggle togg = (Toggle) toggle;
				if(togg.IsToggled())
				{
					return togg;
				}
			}
			return null;
		}
	}
}
