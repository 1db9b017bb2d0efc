/*
 * A singleton that runs an orthographic GUI camera sized so one world unit equals one screen
 * pixel. It also keeps the tree of Widget3D objects and routes touches to them. Widgets join
 * through AddWidget, which links each one to its nearest widget ancestor or makes it a root, and
 * initialises it. Each frame Update refreshes Touches. A finger's Began phase picks the widget
 * under the point, and that widget gets the rest of the finger's phases. Invalidate moves the
 * camera above every other camera, re-centres it on the screen and re-invalidates all widgets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fusion;

namespace Fusion.Gui
{
	[RequireComponent(typeof(Camera))]
	[ExecuteInEditMode]
	[AddComponentMenu("Widgets 3D/Gui Manager 3D")]
	public class GuiManager3D : SingletonBehaviour<GuiManager3D>
	{
		//	Fields

		[SerializeField]
		private int										guiLayer;

		[SerializeField]
		private float									relativeWidth										= 1024;
		[SerializeField]
		private float									relativeHeight										= 768;
		[SerializeField]
		private float									relativeDPI											= 132; // ipad

		[SerializeField]
		private StretchMode								stretchMode;

		[SerializeField]
		private GUISkin3D								skin;

		[NonSerialized]
		private Material								material;

		[NonSerialized]
		private Transform								t;

		/// <summary>
		/// Links each finger id to the widget hit by that finger's Began touch, until the finger
		/// ends or is cancelled.
		/// </summary>
		[NonSerialized]
		private Dictionary<int, Widget3D>				controllers;

		/// <summary>
		/// Widgets with no Widget3D ancestor; hit testing visits them in the order they were added.
		/// </summary>
		[NonSerialized]
		private List<Widget3D>							roots												= new List<Widget3D>();
		
							//	Properties

		public LayerMask GuiLayer { get { return (LayerMask)this.guiLayer; } }

		public Material GuiMaterial
		{
			get
			{
				// The material is built lazily on first access and only once a skin with an atlas
				// texture exists; the Skin setter sets it back to null so it is rebuilt for a new
				// atlas.
				if (this.material == null && this.skin != null && this.skin.atlas != null && this.skin.atlas.texture != null)
				{
					this.material									= new Material(Shader.Find("Fusion/Gui/GuiShader"));
					this.material.mainTexture						= this.skin.atlas.texture;
				}
				
				return this.material;
			}
		}

		public float									ScreenWidth											{ get { return Screen.width; } }
		public float									ScreenHeight										{ get { return Screen.height; } }
		public float									ScreenAspect										{ get { return this.ScreenWidth / this.ScreenHeight; } }
		public float									DPI													{ get { return Screen.dpi; } }

		public float									RelativeWidth										{ get { return this.relativeWidth; } }
		public float									RelativeHeight										{ get { return this.relativeHeight; } }
		public float									RelativeAspect										{ get { return this.relativeWidth / this.relativeHeight; } }
		public float									RelativeDPI											{ get { return this.relativeDPI; } }

		/// <summary>
		/// Ratio of the real screen to the reference layout; e.g. a 2048-pixel-wide screen with a
		/// reference width of 1024 gives 2.
		/// </summary>
		public float									WidthFactor											{ get { return this.ScreenWidth / this.relativeWidth; } }
		public float									HeightFactor										{ get { return this.ScreenHeight / this.relativeHeight; } }
		public StretchMode StretchMode																		{ get { return this.stretchMode; } set { this.stretchMode = value; } }
																										 
		public GUISkin3D Skin																				{ get { return this.skin; } set { this.skin = value; this.material = null; Invalidate(); } }
		public Touches Touches																				{ get; private set; }

		private Camera Cam																					{ get; set; }
		
							//	Public

		public void AddWidget(Widget3D widget)
		{
			if (widget != null)
			{
				// Walks up the transform ancestors and stops at the nearest one that carries a
				// Widget3D.
				for (Transform t = widget.transform.parent; t != null; t = t.parent)
				{
					Widget3D wt = t.GetComponent<Widget3D>();
					if (wt != null)
					{
						if (wt.Children == null)
						{
							wt.Children					= new List<Widget3D>();
						}
						
						// The parent is initialised before the child, so a child's Init can rely
						// on its parent being set up.
						if (!wt.IsInitialized)
						{
							wt.Init();
						}
						
						widget.Parent					= wt;
						wt.Children.Add(widget);
						widget.Init();
						
						return;
					}
				}

				// No widget ancestor was found, so the widget becomes a root.
				this.roots.Add(widget);
				widget.Init();
			}
		}

		public void RemoveWidget(Widget3D widget)
		{
			// Detaches the widget from the first ancestor that has a Children list, then also
			// drops it from the roots in case it was a root.
			for (Transform t = widget.transform.parent; t != null; t = t.parent)
			{
				Widget3D wt = t.GetComponent<Widget3D>();
				if (wt != null && wt.Children != null)
				{
					wt.Children.Remove(widget);
					break;
				}
			}
			
			this.roots.Remove(widget);
		}

		public void Reparentize()
		{
			// Rebuilds the whole tree: every widget's links are cleared first, so AddWidget
			// relinks each one from scratch and calls Init on it again.
			this.roots.Clear();
			
			var widgets = GameObject.FindObjectsOfType(typeof(Widget3D)) as Widget3D[];
			Array.ForEach(widgets, w => { w.Parent = null; w.Children = new List<Widget3D>(); });
			Array.ForEach(widgets, w => AddWidget(w));
			
			this.Invalidate();
		}

		public Widget3D GetWidget(Vector2 point)
		{
			foreach(var root in roots)
			{
				Widget3D res = root.GetWidget(point);
				if (res != null)
				{
					return res;
				}
			}
			
			return null;
		}

		public void Invalidate()
		{
			if (this.Cam == null)	Cam				= GetComponent<Camera>();
			if (this.t == null)		t				= transform;

			// find maximum depth of another cameras
			float maxDepth															= 0;
			// Places the GUI camera one step above the highest depth among all other cameras,
			// starting from 0; e.g. other depths of -1 and 2 give 3, and only negative depths give
			// 1.
			Array.ForEach(GameObject.FindObjectsOfType(typeof(Camera)) as Camera[], c =>
			{
				if (!c.Equals(this.Cam))
				{
					bool check														= true;
					bool raycastTarget												= true;
					if (c.depth > maxDepth && (check || raycastTarget))
					{
						maxDepth													= c.depth;
					}
				}
			});
			
			this.Cam.depth							= maxDepth + 1;
			this.Cam.aspect							= this.ScreenAspect;

			// Centring the camera on (width/2, height/2) with an orthographic size of half the
			// height makes world x and y equal pixel coordinates; e.g. 1024x768 gives position
			// (512, 384) and size 384.
			this.t.position							= new Vector3(this.ScreenWidth * 0.5f, this.ScreenHeight * 0.5f, -0.1f);
			this.Cam.orthographicSize				= this.ScreenHeight * 0.5f;

			if (this.roots != null)
			{
				// Each root is invalidated on its own, and its exception is written to the screen
				// log, so one failing widget does not stop the others.
				this.roots.ForEach(w =>
				{
					try
					{
						w.Invalidate(true);
					}
					catch (Exception ex)
					{
						ScreenLog.Log(ex.Message);
						ScreenLog.Warn(ex.InnerException == null ? string.Empty : ex.InnerException.Message);
						ScreenLog.Error(ex.StackTrace);
					}
				});
			}

			// invalidate rest widgets
			var widgets																= GameObject.FindObjectsOfType(typeof(Widget3D)) as Widget3D[];
			Array.ForEach(widgets, w =>
			{
				try
				{
					w.Invalidate(true);
				}
				finally
				{
					
				}
			});
		}

		public void StretchModeInherited()
		{
			// Sets every widget in the scene to inherit its stretch mode.
			Array.ForEach(GameObject.FindObjectsOfType(typeof(Widget3D)) as Widget3D[],
				w => w.StretchMode	= StretchMode.Inherited);
		}
		
							//	Calls

		void Start()
		{
			this.controllers											= new Dictionary<int, Widget3D>();
			this.Touches												= new Touches();

			this.t														= this.transform;
			this.t.position												= new Vector3(this.ScreenWidth * 0.5f, this.ScreenHeight * 0.5f, -0.1f);
			this.t.rotation												= Quaternion.Euler(0, 0, 0);

			this.Cam													= this.GetComponent<Camera>();
			// Clears only depth, so the GUI draws over whatever the lower cameras have rendered.
			this.Cam.clearFlags											= CameraClearFlags.Depth;
			this.Cam.backgroundColor									= Color.white * 0.25f;
			this.Cam.isOrthoGraphic										= true;
			this.Cam.orthographicSize									= this.ScreenHeight * 0.5f;
			this.Cam.farClipPlane										= 1000;
			this.Cam.depth												= 1;
			// Renders only the configured GUI layer.
			this.Cam.cullingMask										= 1 << this.guiLayer;
	
			// Widgets are initialised before the first Invalidate, because invalidation builds on
			// the initialised text components.
			this.InitAll();
			this.Invalidate();
		}

		void Update()
		{
			if (this.Touches == null)
			{
				this.Touches											= new Touches();
			}

			this.Touches.Update();

			foreach (var i in this.Touches.All.Values)
			{
				if (i.Phase == TouchPhase.Began)
				{
					Widget3D widget											= this.GetWidget(i.Position);
					if (widget != null)
					{
						// A new finger is bound to the widget under its point, and that widget
						// gets every later phase of the finger.
						this.controllers.Add(i.FingerId, widget);
						widget.OnTouch(i);
					}
				}
				else
				{
					// Later phases go to the bound widget even when the finger has moved off it;
					// fingers that began on empty space are ignored.
					if (this.controllers.ContainsKey(i.FingerId))
					{
						this.controllers[i.FingerId].OnTouch(i);
						
						if(i.Phase == TouchPhase.Ended || i.Phase == TouchPhase.Canceled)
						{
							// Releases the binding after the final phase has been sent, so the
							// widget still sees Ended or Canceled.
							this.controllers.Remove(i.FingerId);
						}
					}
				}
			}
		}

		void OnDestroy()
		{
			// Clears the hide flags on the camera's transform and on the camera.
			t.hideFlags												= 0;
			Cam.hideFlags											= 0;
		}

		private void InitAll()
		{
			Array.ForEach(GameObject.FindObjectsOfType(typeof(Widget3D)) as Widget3D[], w => w.Init());
		}

		private void DeinitAll()
		{
			Array.ForEach(GameObject.FindObjectsOfType(typeof(Widget3D)) as Widget3D[], w => w.Deinit());
		}
	}
}
