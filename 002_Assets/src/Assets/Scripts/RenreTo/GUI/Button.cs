/*
 * Draws a clickable button whose label can come from a localization key, and which can also be
 * fired from a keyboard shortcut. Mouse clicks detected by UnityEngine.GUI.Button in DrawButton
 * and shortcut presses in DrawWidget both go through FireClickHandlers to the subscribers of
 * OnClick. The text field keeps the untranslated key, while content.text holds what is shown.
 * InternalInvalidate refreshes the translation before the base layout runs.
 */
using System;
using UnityEngine;
using RenreTo.Gestures;

namespace RenreTo.GUI
{
	public delegate void ClickHandler(Widget source);

	/// <summary>
	/// Implementación de Widget de tipo Botón. Este widget responde a eventos de tipo
	/// click, además puede contener iconos y/o textos, y puede tener asociada una combinación de
	/// teclas tipo shortcut para dispararlo desde el teclado.
	/// </summary>
	public class Button : Widget
	{
		
		protected GUIContent content;
		private KeyCode shortcut;
		private string text;
		/// <summary>
		/// Holds the frame in which the shortcut last fired. DrawWidget can run several times in
		/// one frame, and this keeps one key press from firing the handlers more than once.
		/// </summary>
		private int lastShortcutFrame = -1;
		
		private ClickHandler ClickHandlerInvoker;
		
		public Button(string name) : this(name, string.Empty)
		{
		}

		public Button(string name, string text) : base(name)
		{
			content = new GUIContent(text);
		}

		public Button(string name, Texture image) : base(name)
		{
			content = new GUIContent(image);
		}

		public Button(string name, GUIContent content) : base(name)
		{
			this.content = content == null ? new GUIContent() : content;
		}
		
		public event ClickHandler OnClick
		{
			add { ClickHandlerInvoker += value; }
			remove { ClickHandlerInvoker -= value; }
		}
		
		public override void Destroy()
		{
			base.Destroy();
			if(content.image != null)
			{
				Resources.UnloadAsset(content.image);
			}
		}
		
		public KeyCode GetShortcut()
		{
			return shortcut;
		}

		public void SetShortcut(KeyCode shortcut)
		{
			this.shortcut = shortcut;
		}
		
		public string GetText()
		{
			return content.text;
		}

		public void SetText(string text)
		{
			// Clearing the stored key makes the next UpdateLanguage take this new text as the key
			// to translate.
			this.text = null;
			content.text = text;
			Invalidate();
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
			if(style == null)
			{
				return GetSize();
			}
			
			Vector2 size = GetSize();
			
			if(size.x > 0 && size.y > 0)
			{
				return size;
			}
			
			// Here only one dimension is set. The style's fixed measure is set for a moment so the
			// other dimension can be computed, then restored so the style is left as it was. In
			// the height case, the largest width from CalcMinMaxWidth is used.
			float oldMeasure = 0f;
			
			if(size.x > 0)
			{
				oldMeasure = style.fixedWidth;
				style.fixedWidth = size.x;
				Vector2 preferredSize = new Vector2(size.x, style.CalcHeight(content, size.x));
				style.fixedWidth = oldMeasure;
				return preferredSize;
			}
			
			if(size.y > 0)
			{
				oldMeasure = style.fixedHeight;
				style.fixedHeight = size.y;
				float w, maxWidth;
				style.CalcMinMaxWidth(content, out w, out maxWidth);
				Vector2 preferredSize = new Vector2(maxWidth, size.y);
				style.fixedHeight = oldMeasure;
				return preferredSize;
			}
			
			return style.CalcSize(content);
		}
		
		public override bool HasHandlers()
		{
			// Container hit testing passes over a widget for which this returns false. So a button
			// with no click subscribers and no base handlers does not catch touches.
			return ClickHandlerInvoker != null && ClickHandlerInvoker.GetInvocationList().Length > 0 || base.HasHandlers();
		}
		
		public override void InternalInvalidate()
		{
			UpdateLanguage();
			base.InternalInvalidate();
		}
		
		public override void UpdateLanguage()
		{
			// On the first call, the displayed text is saved as the key. Later calls translate
			// that saved key and never the text that is already translated.
			if(text == null && content != null)
			{
				text = content.text;
			}
			
			if(text != null)
			{
				content.text = Localize.Instance.LocalizeKey(text);
			}
		}

		protected override void DrawWidget()
		{
			if(shortcut != KeyCode.None && Input.GetKeyDown(shortcut)
				&& visibility.Equals(Visibility.Visible) && enabled
				&& lastShortcutFrame != Time.frameCount)
			{
				lastShortcutFrame = Time.frameCount;
				FireClickHandlers();
			}
			
			DrawButton(GetRect());
		}

		protected void DrawButton(Rect rect)
		{
			if(style != null)
			{
				if(UnityEngine.GUI.Button(rect, content, style))
				{
					FireClickHandlers();
				}
			}
			else if(UnityEngine.GUI.Button(rect, content))
			{
				FireClickHandlers();
			}
		}
		
		private void FireClickHandlers()
		{
			if(ClickHandlerInvoker != null)
			{
				ClickHandlerInvoker(this);
			}
		}
	}
}
