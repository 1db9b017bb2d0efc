/*
 * Draws a box that cannot be interacted with and shows a text, an image or both. The getters and
 * setters edit one GUIContent in place, and both drawing and size measurement read from it. A null
 * content passed to the constructor becomes an empty one.
 */
using UnityEngine;

namespace RenreTo.GUI
{
	/// <summary>
	/// Implementación de Widget de tipo Caja: no es seleccionable, no responde a 
	/// ningún evento y/o gesto y admite una imagen y un texto.
	/// </summary>
	public class Box : Widget
	{
		private GUIContent content;

		public Box(string name) : this(name, string.Empty)
		{
		}

		public Box(string name, string text) : base(name)
		{
			content = new GUIContent(text);
		}

		public Box(string name, Texture image) : base(name)
		{
			content = new GUIContent(image);
		}

		public Box(string name, GUIContent content) : base(name)
		{
			this.content = content == null ? new GUIContent() : content;
		}

		public override void Destroy()
		{
			base.Destroy();
			// After the base teardown, an image held by the content is released through
			// Resources.UnloadAsset.
			if(content.image != null)
			{
				Resources.UnloadAsset(content.image);
			}
		}

		public string GetText()
		{
			return content.text;
		}

		public void SetText(string text)
		{
			content.text = text;
		}

		public Texture GetImage()
		{
			return content.image;
		}

		public void SetImage(Texture image)
		{
			content.image = image;
		}
		
		public string GetTooltip()
		{
			return content.tooltip;
		}

		public void SetTooltip(string tooltip)
		{
			content.tooltip = tooltip;
		}

		public override Vector2 GetPreferredSize()
		{
			// Without a style, the current size is returned. With a style, the size is what the
			// style needs to fit the content.
			return style == null ? GetSize() : style.CalcSize(content);
		}

		protected override void DrawWidget()
		{
			if(style != null)
			{
				UnityEngine.GUI.Box(GetRect(), content, style);
			}
			else
			{
				UnityEngine.GUI.Box(GetRect(), content);
			}
		}
	}
}
