/*
 * A touchable widget with a text caption whose look follows the lock and press state. Touches
 * update IsPressed, and a lock is passed on to the widget's recognizers. Either change triggers a
 * mesh invalidation. GetCurrentStyleState then picks the matching state from the skin style, and
 * the text component reads that state's colour.
 */
using UnityEngine;
using System;
using Fusion;
using Fusion.Gui;

namespace Fusion.Gui
{
	[AddComponentMenu("Widgets 3D/Button")]
	public class Button : Widget3D
	{
							//	Fields

		[SerializeField]
		private string							text;

		[NonSerialized]
		private TextComponent					textComponent;

		[NonSerialized]
		private bool							locked;

							//	Properties

		public string Text
		{
			get															{ return this.text; }
			set
			{
				this.text												= value;
				this.Invalidate();
			}
		}

		public bool Lock
		{
			get															{ return this.locked; }
			set
			{
				this.locked												= value;
				// Passes the lock on to each gesture recognizer, so a locked button stops
				// reporting taps as well as changing its look.
				this.recognizers.ForEach(r => r.Lock					= value);
				this.Invalidate(true);
			}
		}

		public bool IsPressed
		{
			get; private set;
		}
		
							//	Overrides

		public override void Init()
		{
			base.Init();
			
			this.textComponent											= new TextComponent(this);
			this.textComponent.Init(this.text);
		}

		public override void Deinit()
		{
			base.Deinit();
			
			this.textComponent.Deinit();
		}

		public override void Invalidate(bool updateMesh)
		{
			base.Invalidate(updateMesh);

			if (this.textComponent != null)
			{
				this.textComponent.Invalidate(this.Text);
			}
		}

		public override void OnTouch(TouchInfo touch)
		{
			base.OnTouch(touch);

			// Counts as pressed for the Began, Moved and Stationary phases; only a finger that
			// lifts or is cancelled releases the button.
			bool pressed				= touch.Phase != TouchPhase.Ended && touch.Phase != TouchPhase.Canceled;
			// Rebuilds only when the state flips, so a held finger that moves every frame does not
			// rebuild the mesh every frame.
			if (pressed != this.IsPressed)
			{
				this.IsPressed			= pressed;
				this.Invalidate(true);
			}
		}

		public override GuiStyleState3D GetCurrentStyleState()
		{
			if (string.IsNullOrEmpty(this.Style))
			{
				return GuiStyleState3D.NONE;
			}

			var skin 								= SingletonBehaviour<GuiManager3D>.Instance.Skin;
			if (skin == null)
			{
				return GuiStyleState3D.NONE;
			}

			var style 								= skin.GetStyle(this.Style);
			if (style == null)
			{
				return GuiStyleState3D.NONE;
			}

			// Locked takes priority over pressed, so a locked button shows its locked state even
			// while a finger is down.
			if (this.Lock)		return style.locked;
			return this.IsPressed ? style.active : style.normal;
		}
	}
}
