/*
 * A text-only widget that shows its string through a TextComponent and keeps that text in sync
 * with invalidation and visibility.
 */
using UnityEngine;
using Fusion;
using Fusion.Gui;

namespace Fusion.Gui
{
	[AddComponentMenu("Widgets 3D/Label")]
	public class Label : Widget3D
	{
							//	Fields

		[SerializeField]
		private	string					text;

		[System.NonSerialized]
		private TextComponent			textComponent;

							//	Properties

		public string Text
		{
			get														{ return this.text; }
			set
			{
				this.text											= value;

				// Before Init there is no text component, so only the field is stored; Init later
				// builds the text from it.
				if (this.textComponent != null)
				{
					this.textComponent.Invalidate(this.text);
				}
			}
		}

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				// Needs Init to have run, since the text component it hides is created there.
				this.textComponent.Visible							= value;
				base.Visible										= value;
			}
		}

							//	Overrides

		public override void Init()
		{
			base.Init();

			this.textComponent										= new TextComponent(this);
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

			// Skips the text update while the widget is not initialised.
			if (this.textComponent != null)
			{
				this.textComponent.Invalidate(this.Text);
			}
		}
	}
}
