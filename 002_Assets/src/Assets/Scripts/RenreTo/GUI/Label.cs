/*
 * Draws a Unity GUI label from a GUIContent and keeps its text localised. The text as first given
 * is treated as a key in text, and UpdateLanguage writes the localised string into the content, so
 * the content shows the translation while the key is kept apart. Every invalidation localises
 * again and then, when wrap flags are set, resizes the widget from the style's measurements,
 * converting on-screen pixels back to layout units with REVERSE_SCALE_FACTOR.
 */
using UnityEngine;
using RenreTo;

namespace RenreTo.GUI
{
	public class Label : Widget
	{
		/// <summary>
		/// Divides layout height by screen height, so multiplying a measured screen size by it
		/// gives layout units; being static, it is computed once when the class is first used.
		/// </summary>
		private static float REVERSE_SCALE_FACTOR = (float)GUIManager.RelativeHeight / (float)GUIManager.GetScreenHeight();

		/// <summary>
		/// The localisation key; null means the next UpdateLanguage takes the content's current
		/// text as the new key.
		/// </summary>
		private string text;
		private GUIContent content;
		private bool wrapContentWidth;
		private bool wrapContentHeight;

		public Label(string name)
			: this(name, new GUIContent())
		{
		}

		public Label(string name, string text)
			: this(name, new GUIContent(text))
		{
		}

		public Label(string name, Texture image)
			: this(name, new GUIContent(image))
		{
		}

		public Label(string name, GUIContent content)
			: base(name)
		{
			// A null content is replaced with an empty one, so later reads of content need no null
			// check.
			this.content = (content == null) ? new GUIContent() : content;
			this.wrapContentWidth = this.wrapContentHeight = false;
			// Records the given text as the key and replaces the shown text with its localised
			// form straight away.
			this.UpdateLanguage();
		}

		public override void Destroy()
		{
			base.Destroy();
			// Unloads the content's image through Resources.
			Resources.UnloadAsset(this.content.image);
		}

		public string GetText()
		{
			return this.content.text;
		}

		public void SetText(string text)
		{
			// Clearing the key means the next UpdateLanguage, run on invalidation, takes this new
			// text as the key and localises it.
			this.text = null;
			this.content.text = text;
			Invalidate();
		}

		public Texture GetImage()
		{
			return this.content.image;
		}

		public void SetImage(Texture image)
		{
			this.content.image = image;
		}

		public string GetTooltip()
		{
			return this.content.tooltip;
		}

		public void SetTooltip(string tooltip)
		{
			this.content.tooltip = tooltip;
		}

		/// <summary>
		/// Returns the set size when both sides are set or there is no style; otherwise it measures
		/// the content for whichever side is missing.
		/// </summary>
		public override Vector2 GetPreferredSize()
		{
			if (this.style == null)
				return this.GetSize();

			Vector2 size = this.GetSize();

			if (size.x > 0 && size.y > 0)
				return size;

			float oldValue = 0;

			// With only the width set, the height is measured with fixedWidth set to it, and the
			// style's old value is restored before returning.
			if (size.x > 0)
			{
				oldValue = style.fixedWidth;
				this.style.fixedWidth = size.x;
				Vector2 result = new Vector2(size.x, this.style.CalcHeight(this.content, size.x));
				this.style.fixedWidth = oldValue;

				return result;
			}

			// With only the height set, the width is the content's widest unwrapped measurement.
			if (size.y > 0)
			{
				oldValue = style.fixedHeight;
				this.style.fixedHeight = size.y;

				float min;
				float max;
				this.style.CalcMinMaxWidth(this.content, out min, out max);
				Vector2 result = new Vector2(max, size.y);
				this.style.fixedHeight = oldValue;

				return result;
			}

			// With neither side set, the content's natural size is returned.
			return this.style.CalcSize(this.content);
		}

		public bool GetWrapContentWidth()
		{
			return this.wrapContentWidth;
		}

		public void SetWrapContentWidth(bool wrapContent)
		{
			this.wrapContentWidth = wrapContent;
			Invalidate();
		}

		public bool GetWrapContentHeight()
		{
			return this.wrapContentHeight;
		}

		public void SetWrapContentHeight(bool wrapContent)
		{
			this.wrapContentHeight = wrapContent;
			Invalidate();
		}
		public override void SetStyle(GUIStyle style)
		{
			base.SetStyle(style);
			this.Invalidate();
		}

		/// <summary>
		/// Takes the key from the content if none is held, then shows its localised string; the key
		/// itself is never overwritten by the translation.
		/// </summary>
		public override void UpdateLanguage()
		{
			if (this.text == null && this.content != null)
			{
				this.text = this.content.text;
			}

			if (this.text != null)
			{
				this.content.text = Localize.Instance.LocalizeKey(this.text);
			}
		}

		public override void InternalInvalidate()
		{
			// Localising first means the wrap measurements below use the translated text.
			this.UpdateLanguage();
			this.WrapContent();
			base.InternalInvalidate();
		}

		protected override void DrawWidget()
		{
			if (style != null)
			{
				UnityEngine.GUI.Label(GetRect(), content, style);
			}
			else
			{
				UnityEngine.GUI.Label(GetRect(), content);
			}
		}

		private void WrapContent()
		{
			if (this.wrapContentWidth && this.style != null)
			{
				float min;
				float max;
				this.style.CalcMinMaxWidth(this.content, out min, out max);

				// The widest line is converted to layout units; with a factor of 0.5, text
				// measured 200 wide gives a width of 100.
				width = new Measure(max * Label.REVERSE_SCALE_FACTOR, MeasureUnit.Pixels);
			}

			// Height wrapping is skipped when the style has no explicit font size; otherwise the
			// measured height at the current width plus the top and bottom padding is converted
			// the same way.
			if (this.wrapContentHeight && this.style != null && this.style.fontSize > 0)
			{
				height = new Measure((this.style.CalcHeight(this.content, GetWidthInPixels()) + style.padding.top + style.padding.bottom) * Label.REVERSE_SCALE_FACTOR, MeasureUnit.Pixels);
			}
		}
	}
}
