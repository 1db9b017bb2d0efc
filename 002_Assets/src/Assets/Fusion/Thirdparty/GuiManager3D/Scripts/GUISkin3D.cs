/*
 * A skin asset that holds the atlas, a default font and size, and a list of named styles. Lookups
 * for a style's font or size fall back to the skin's defaults when the style is missing or leaves
 * them unset.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Fusion.Gui
{
	[Serializable]
	public class GUISkin3D : ScriptableObject
	{
							//	Fields

		public Atlas									atlas;
		public Font										font;
		public int										fontSize;
		public GuiStyle3D[]								styles															= new GuiStyle3D[0];

							//	Calls

		private void OnEnable()
		{
			// Makes sure there is always a default font by loading the built-in Arial when none is
			// assigned.
			if (this.font == null)
				this.font							= Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		}

							//	Public

		public GuiStyle3D GetStyle(string styleName)
		{
			return System.Linq.Enumerable.FirstOrDefault(this.styles, s => s.name == styleName);
		}

		public Font GetFont(string styleName)
		{
			GuiStyle3D style							= this.GetStyle(styleName);
			// Uses the skin font when there is no style with that name or the style sets no font.
			return (style == null || style.font == null) ? this.font : style.font;
		}

		public int GetFontSize(string styleName)
		{
			GuiStyle3D style							= this.GetStyle(styleName);
			// A fontSize of 0 counts as unset, so the skin size is used; e.g. a style size of 0
			// with a skin size of 24 returns 24.
			return (style == null || style.fontSize == 0) ? this.fontSize : style.fontSize;
		}
	}
}
