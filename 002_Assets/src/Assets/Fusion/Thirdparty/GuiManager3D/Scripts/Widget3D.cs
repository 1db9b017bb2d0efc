/*
 * Invalidate recomputes Area from the transform position and the width and height scaled by the
 * manager's factors. With updateMesh set, it also rebuilds the background quad from the current
 * style. Start registers the widget with GuiManager3D and OnDestroy removes it. A touch reaches a
 * widget in two steps: GetWidget finds the deepest visible widget under the point, then OnTouch
 * hands the touch to each registered recognizer. Update advances the attached animation once per
 * frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fusion;

namespace Fusion.Gui
{
	/// <summary>
	/// Base of the 3D widgets: a rectangle of the Gui camera's pixel space whose lower left corner is the transform's position,
	/// with a background quad from the skin's atlas, children found through the transform hierarchy (GuiManager3D.AddWidget),
	/// gesture recognizers fed by GuiManager3D.Update and an optional animation played every frame.
	/// </summary>
	public abstract class Widget3D : MonoBehaviour
	{
							//	Fields

		[SerializeField]
		private string									style;

		/// <summary>
		/// Width and height are in reference units; Invalidate multiplies them by the manager's
		/// WidthFactor and HeightFactor to get pixels.
		/// </summary>
		[SerializeField]
		private float									width;

		[SerializeField]
		private float									height;

		[SerializeField]
		private StretchMode								stretchMode;

		[SerializeField]
		private bool									visible												= true;

		/// <summary>
		/// Not serialized, so recognizers exist only after runtime Register calls.
		/// </summary>
		[NonSerialized]
		protected List<GestureRecognizer>				recognizers											= new List<GestureRecognizer>();

		[NonSerialized]
		private Animation								animation;

							//	Properties

		public List<Widget3D> Children																		{ get; set; }
		public Widget3D Parent																				{ get; set; }
		public bool IsInitialized																			{ get; private set; }
		public Rect Area																					{ get; private set; }

		public string Style
		{
			get																								{ return this.style; }
			set																								{ this.style = value; this.Invalidate(true); }
		}

		public Vector3 Position
		{
			get																								{ return this.transform.position; }
			// Only Area is refreshed because the quad's vertices are relative to the transform, so
			// moving the widget needs no new mesh.
			set																								{ this.transform.position = value; this.Invalidate(false); }
		}

		public StretchMode StretchMode
		{
			get																								{ return this.stretchMode; }
			set																								{ this.stretchMode = value; }
		}

		public virtual bool Visible
		{
			get																								{ return this.visible; }
			set
			{
				// The renderer follows value here, but UpdateMesh also requires a background, so
				// the next rebuild can turn the renderer off again.
				this.visible																				= value;

				MeshRenderer meshRenderer																	= this.GetComponent<MeshRenderer>();
				if (meshRenderer != null)
				{
					meshRenderer.enabled																	= value;
				}
			}
		}

		public Animation Animation
		{
			get																								{ return this.animation; }
			set
			{
				this.animation																				= value;
				// A new animation gets its target and Init right away; null stops Update from
				// animating.
				if (this.animation != null)
				{
					this.animation.Target																	= this;
					this.animation.Init();
				}
			}
		}

		public float Width
		{
			get																								{ return this.width; }
			set																								{ this.width = value; this.Invalidate(true); }
		}

							//	Public

		public virtual void Init()
		{
			// An existing list is kept, so children added before Init stay.
			if (this.Children == null)
			{
				this.Children																				= new List<Widget3D>();
			}

			this.IsInitialized																				= true;
			this.Invalidate(true);
		}

		public virtual void Deinit()
		{
			this.IsInitialized																				= false;
		}

		public void Invalidate()
		{
			this.Invalidate(true);
		}

		public virtual void Invalidate(bool updateMesh)
		{
			GuiManager3D manager																			= SingletonBehaviour<GuiManager3D>.Instance;
			Vector3 position																				= this.transform.position;

			// Example: position (100, 50), width 200 and WidthFactor 1.5 give an Area 300 wide
			// with its lower left corner at (100, 50).
			this.Area																						= new Rect(position.x, position.y, this.width * manager.WidthFactor, this.height * manager.HeightFactor);

			if (updateMesh)
			{
				this.UpdateMesh(manager);
			}
		}

		/// <summary>The deepest visible widget under the point (screen coordinates, y down, as TouchInfo gives them).</summary>
		public virtual Widget3D GetWidget(Vector2 point)
		{
			// A hidden or disabled widget hides its whole subtree from hit tests.
			if (!this.Visible || !this.enabled)
			{
				return null;
			}

			if (this.Children != null)
			{
				// Children are tested from last to first, so a later child wins over an earlier
				// one, and any child hit wins over this widget.
				for (int i = this.Children.Count - 1; i >= 0; i--)
				{
					Widget3D child																			= this.Children[i].GetWidget(point);
					if (child != null)
					{
						return child;
					}
				}
			}

			// Flips y to match Area's upward axis; with Screen.height 800, a touch at y 100 is
			// tested at 700.
			return this.Area.Contains(new Vector2(point.x, Screen.height - point.y)) ? this : null;
		}

		public virtual void OnTouch(TouchInfo touch)
		{
			// Every recognizer gets every touch, in registration order.
			this.recognizers.ForEach(r => r.Recognize(touch));
		}

		public void Register(GestureRecognizer recognizer)
		{
			if (!this.recognizers.Contains(recognizer))
			{
				this.recognizers.Add(recognizer);
			}
		}

		public virtual GuiStyleState3D GetCurrentStyleState()
		{
			GUISkin3D skin																					= SingletonBehaviour<GuiManager3D>.Instance.Skin;
			// With no skin or an empty style, the state is GuiStyleState3D.NONE.
			GuiStyle3D guiStyle																				= (skin == null || string.IsNullOrEmpty(this.style)) ? null : skin.GetStyle(this.style);

			return guiStyle == null || guiStyle.normal == null ? GuiStyleState3D.NONE : guiStyle.normal;
		}

							//	Calls

		void Start()
		{
			SingletonBehaviour<GuiManager3D>.Instance.AddWidget(this);
		}

		void Update()
		{
			if (this.animation != null)
			{
				this.animation.Animate();
			}
		}

		void OnDestroy()
		{
			// FindObjectOfType is used instead of Instance, which would create a new manager
			// GameObject when none exists.
			GuiManager3D manager																			= (GuiManager3D)FindObjectOfType(typeof(GuiManager3D));
			if (manager != null)
			{
				manager.RemoveWidget(this);
			}
		}

							//	Private

		private void UpdateMesh(GuiManager3D manager)
		{
			MeshFilter filter																				= this.GetComponent<MeshFilter>();
			MeshRenderer meshRenderer																		= this.GetComponent<MeshRenderer>();
			if (filter == null || meshRenderer == null)
			{
				return;
			}

			GuiStyleState3D state																			= this.GetCurrentStyleState();
			bool hasBackground																				= manager.Skin != null && manager.Skin.atlas != null && !string.IsNullOrEmpty(state.background);
			Rect uv																							= hasBackground ? manager.Skin.atlas.GetUV(state.background) : new Rect(0, 0, 0, 0);

			Mesh mesh																						= new Mesh();
			// The vertices are the bottom left, bottom right, top left and top right corners, in
			// pixels of Area.
			mesh.vertices																					= new Vector3[] { Vector3.zero, new Vector3(this.Area.width, 0, 0), new Vector3(0, this.Area.height, 0), new Vector3(this.Area.width, this.Area.height, 0) };
			mesh.uv																							= new Vector2[] { new Vector2(uv.x, uv.y), new Vector2(uv.x + uv.width, uv.y), new Vector2(uv.x, uv.y + uv.height), new Vector2(uv.x + uv.width, uv.y + uv.height) };
			// Both triangles wind clockwise as seen from negative z, which is the side Unity
			// renders as front.
			mesh.triangles																					= new int[] { 0, 2, 1, 2, 3, 1 };

			filter.mesh																						= mesh;
			meshRenderer.sharedMaterial																		= manager.GuiMaterial;
			// Without a background in the atlas the widget draws nothing itself, although it still
			// takes part in hit tests.
			meshRenderer.enabled																			= this.visible && hasBackground;
		}
	}
}
