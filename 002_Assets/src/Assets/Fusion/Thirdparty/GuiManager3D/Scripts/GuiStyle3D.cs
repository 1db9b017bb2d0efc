/*
 * Serialisable style data that a skin stores by name. A style holds one state per interaction mode
 * plus padding, font and alignment settings, and each state holds a background sprite name and a
 * text colour.
 */
using System;
using UnityEngine;

namespace Fusion.Gui
{
	[Serializable]
	public class GuiStyle3D
	{
							//	Fields

		public string										name;
		
		/// <summary>
		/// Of these states, Button reads only normal, active and locked.
		/// </summary>
		public GuiStyleState3D								normal;
		public GuiStyleState3D								active;
		public GuiStyleState3D								focused;
		public GuiStyleState3D								locked;

		public GuiStyleState3D								onNormal;
		public GuiStyleState3D								onActive;
		public GuiStyleState3D								onFocused;
		public GuiStyleState3D								onLocked;

		public RectOffset									border;
		/// <summary>
		/// TextComponent reads padding to place text inside the widget's area.
		/// </summary>
		public RectOffset									padding;

		public Font											font;
		public int											fontSize;
		public FontStyle									fontStyle;

		public TextAnchor									alignment						= TextAnchor.MiddleCenter;
	}

	[System.Serializable]
	public class GuiStyleState3D
	{
							//	Fields

		public string										background;
		public Color										textColor;

							//	Statics

		public static readonly GuiStyleState3D NONE											= new GuiStyleState3D();
	}
}
