/*
 * Maps sprite names to UV rectangles inside one shared texture, so a style can name a background
 * and look up where it sits in the atlas.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Fusion.Gui
{
	public class Atlas : ScriptableObject
	{
							//	Classes

		[Serializable]
		public class TextureInfo
		{
			public string									name;
			public Rect										uvRect;
		}

							//	Fields

		public Texture2D									texture;
		public TextureInfo[]								info;

							//	Public

		public Rect GetUV(string name)
		{
			// Searches the array in order, so the first entry with a matching name wins; an
			// unknown name gives an all-zero Rect instead of null.
			TextureInfo texInfo																= this.info.FirstOrDefault(i => i.name == name);
			return texInfo != null ? texInfo.uvRect : new Rect(0, 0, 0, 0);
		}
	}
}
