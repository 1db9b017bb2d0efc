/*
 * Manages a TextMesh on a child object named "_Text" under a widget, and styles and places it from
 * the current skin. Init finds or creates that child and caches its transform, renderer and
 * TextMesh. Invalidate later applies the style's font, scaled size, colour and anchor, and places
 * the text inside the owner's area using the padding. Deinit only drops the cached references, so
 * Invalidate and Visible need Init to have run first.
 */
using System;
using UnityEngine;
using Fusion;

namespace Fusion.Gui
{
	[Serializable]
	public class TextComponent
	{
							//	Constants

		private static readonly string			GO_TEXT								= "_Text";

							//	Members

		private Widget3D						owner;
		private TextMesh						textMesh;
		private MeshRenderer					textMeshRenderer;
		private Transform						textMeshTransform;
		private bool							visible;

							//	Properties

		public bool Visible
		{
			// Reads the renderer cached by Init, so it needs Init to have run first.
			get { return this.textMeshRenderer.enabled; }
			set { this.textMeshRenderer.enabled = value; }
		}

							//	Constructors

		public TextComponent(Widget3D owner)
		{
			this.owner											= owner;
		}

							//	Public

		public void Init(string text)
		{
			if (this.owner == null)
			{
				return;
			}

			// An existing "_Text" child is reused, so repeated Init calls or a saved scene do not
			// create duplicate text objects.
			Transform textTransform								= this.owner.transform.Find(GO_TEXT);
			GameObject textGo									= null;
			if (textTransform == null)
			{
				// Unity adds a MeshRenderer along with the TextMesh, which is what the renderer
				// lookup below depends on.
				textGo											= new GameObject(GO_TEXT, typeof(TextMesh));

				// Position and rotation are copied before parenting, so the text starts exactly at
				// the owner's pose.
				textGo.transform.position						= this.owner.transform.position;
				textGo.transform.rotation						= this.owner.transform.rotation;
				textGo.transform.parent							= this.owner.transform;
			}
			else
			{
				textGo											= textTransform.gameObject;
				if (textGo.GetComponent<TextMesh>() == null)
				{
					textGo.AddComponent<TextMesh>();
				}
			}

			this.textMeshTransform								= textGo.transform;
			this.textMeshRenderer								= textGo.GetComponent<MeshRenderer>();
			this.textMesh										= textGo.GetComponent<TextMesh>();
			
			// Fixed character size; the visible size is driven by fontSize in Invalidate.
			this.textMesh.characterSize							= 10.5f;
			this.textMesh.color									= this.owner.GetCurrentStyleState().textColor;
			this.textMesh.text									= text;
		}

		public void Deinit()
		{
			// The child object and its mesh stay in the scene; only the cached references are
			// dropped.
			this.textMesh											= null;
			this.textMeshRenderer									= null;
			this.textMeshTransform									= null;
		}

		public void Invalidate(string text)
		{
			if (this.owner == null)
			{
				return;
			}

			// Without a skin or a matching style nothing is changed, and the text keeps whatever
			// Init or an earlier call applied.
			var skin											= SingletonBehaviour<GuiManager3D>.Instance.Skin;
			if (skin == null)
			{
				return;
			}

			var style											= SingletonBehaviour<GuiManager3D>.Instance.Skin.GetStyle(this.owner.Style);
			if (style == null)
			{
				return;
			}

			// Uses the style font if set, else the skin font.
			var f = style.font != null ? style.font : SingletonBehaviour<GuiManager3D>.Instance.Skin.font;

			// The renderer must use the font's own material so glyphs are drawn from that font's
			// texture.
			this.textMeshRenderer.sharedMaterial				= f.material;

			this.textMesh.font									= f;

			// A size above 0 on the style wins, else the skin size is used.
			int iFontSize										= style.fontSize > 0 ? style.fontSize : SingletonBehaviour<GuiManager3D>.Instance.Skin.fontSize;
			// The size is scaled by the smaller of the two screen factors, so text fits the
			// tighter axis; e.g. size 20 on a 1536x768 screen against a 1024x768 reference gives
			// factors 1.5 and 1, so 20.
			this.textMesh.fontSize								= Mathf.RoundToInt(iFontSize *
				Mathf.Min(SingletonBehaviour<GuiManager3D>.Instance.WidthFactor, SingletonBehaviour<GuiManager3D>.Instance.HeightFactor));
			
			this.textMesh.fontStyle								= style.fontStyle;
			this.textMesh.color									= this.owner.GetCurrentStyleState().textColor;
			this.textMesh.anchor								= style.alignment;
			this.textMesh.text									= text;

			// Placement runs last because it depends on the anchor set above.
			this.CalculateAlignment(style);
		}

							//	Private

		private void CalculateAlignment(GuiStyle3D style)
		{
			// Starts from the parent's world position.
			Vector3 shift				= this.textMeshTransform.parent == null ? Vector3.zero : this.textMeshTransform.parent.position;
			// Each anchor picks a point inside the owner's area; e.g. MiddleCenter in a 200x50
			// area offsets by (100, 25). The text alignment follows the horizontal part of the
			// anchor.
			switch (style.alignment)
			{
				case TextAnchor.LowerLeft:
					shift				+= new Vector3(style.padding.left, style.padding.bottom, 0);
					this.textMesh.alignment	= TextAlignment.Left;
					break;

				case TextAnchor.MiddleLeft:
					shift				+= new Vector3(style.padding.left, this.owner.Area.height * 0.5f, 0);
					this.textMesh.alignment	= TextAlignment.Left;
					break;

				case TextAnchor.UpperLeft:
					shift				+= new Vector3(style.padding.left, this.owner.Area.height - style.padding.top, 0);
					this.textMesh.alignment	= TextAlignment.Left;
					break;

				case TextAnchor.LowerCenter:
					shift				+= new Vector3(this.owner.Area.width * 0.5f, style.padding.bottom, 0);
					this.textMesh.alignment	= TextAlignment.Center;
					break;

				case TextAnchor.MiddleCenter:
					shift				+= new Vector3(this.owner.Area.width * 0.5f, this.owner.Area.height * 0.5f, 0);
					this.textMesh.alignment	= TextAlignment.Center;
					break;

				case TextAnchor.UpperCenter:
					shift				+= new Vector3(this.owner.Area.width * 0.5f, this.owner.Area.height - style.padding.top, 0);
					this.textMesh.alignment	= TextAlignment.Center;
					break;

				case TextAnchor.LowerRight:
					shift				+= new Vector3(this.owner.Area.width - style.padding.right, style.padding.bottom, 0);
					this.textMesh.alignment	= TextAlignment.Right;
					break;

				case TextAnchor.MiddleRight:
					shift				+= new Vector3(this.owner.Area.width - style.padding.right, this.owner.Area.height * 0.5f, 0);
					this.textMesh.alignment	= TextAlignment.Right;
					break;

				case TextAnchor.UpperRight:
					shift				+= new Vector3(this.owner.Area.width - style.padding.right, this.owner.Area.height - style.padding.top, 0);
					this.textMesh.alignment	= TextAlignment.Right;
					break;
			}

			// The four padding terms are scaled by WidthFactor, the vertical ones included, and
			// they partly cancel. E.g. padding left 10 and right 4 with a factor of 2 add 12 to x,
			// and top 6 and bottom 2 add -8 to y.
			Vector3 widthCorrection		= Vector3.right * style.padding.left * SingletonBehaviour<GuiManager3D>.Instance.WidthFactor;
			Vector3 widthCorrection2	= Vector3.left * style.padding.right * SingletonBehaviour<GuiManager3D>.Instance.WidthFactor;
			Vector3 heightCorrection	= Vector3.down * style.padding.top * SingletonBehaviour<GuiManager3D>.Instance.WidthFactor;
			Vector3 heightCorrection2	= Vector3.up * style.padding.bottom * SingletonBehaviour<GuiManager3D>.Instance.WidthFactor;

			this.textMeshTransform.position						= shift + widthCorrection + widthCorrection2 + heightCorrection + heightCorrection2;
		}
	}
}
