using System;
using System.Collections;
using System.Collections.Generic;
using RenreTo.Gestures;
using UnityEngine;

namespace RenreTo.GUI {
	/// <summary>
	/// The orientation changed handler.
	/// </summary>
	public delegate void GUIOrientationChangedHandler();
	
	/// <summary>
	/// Use this class to draw Widgets on the screen.
	/// </summary>
	public class GUIManager : MonoBehaviour {
		
		/// <summary>
		/// The orientation changed handlers.
		/// </summary>
		public event GUIOrientationChangedHandler OnGUIOrientationChanged {
			add {
				GUIOrientationChangedHandlerInvoker += value;
			}
			
			remove {
				GUIOrientationChangedHandlerInvoker -= value;
			}
		}
		
		/// <summary>
		/// Is the GUIManager going to be in a standalone mode? Change this before starting the application.
		/// </summary>
		private static bool detachedMode;
		/// <summary>
		/// Should held widgets always listen for hover events if enabled?
		/// </summary>
		private static bool hoverEventsEnabled;
		/// <summary>
		/// The skin this GUI Manager should use to display widgets. Change this from inspector.
		/// </summary>
		public GUISkin skin;
		/// <summary>
		/// The orientation changed handler invoker.
		/// </summary>
		private GUIOrientationChangedHandler GUIOrientationChangedHandlerInvoker;
		
		/// <summary>
		/// Relative Width of the screen. All other values are calculated relatively.
		/// </summary>
		private static int relativeWidth;
		/// <summary>
		/// Relative Height of the screen. All other values are calculated relatively.
		/// </summary>
		private static int relativeHeight;
		/// <summary>
		/// Should this instance be persistent? If not, it will be destroyed while loading a new level. Change this from the inspector.
		/// </summary>
		public bool dontDestroyOnLoad;
		
		/// <summary>
		/// List of all root level Widgets. Contains all Widgets that are shown on the screen.
		/// </summary>
		private List<Widget> roots = new List<Widget>();
		/// <summary>
		/// The currently focused control. Implementation necessary for TextFields.
		/// </summary>
		private int focusedControl = -1;
		/// <summary>
		/// Widget that triggers touch events.
		/// </summary>
		private Widget activeWidget;
		private Widget hoverActiveWidget;
		private Rect hoverActiveRect;
		
		/// <summary>
		/// Last screen orientation update.
		/// </summary>
		private static ScreenOrientation lastScreenOrientation;
		
		private static GUIManager instance;

		/// <summary>
		/// Lazily finds or creates the "_GUIManager" object and its component. A manager that was
		/// already placed in the scene is reused rather than duplicated.
		/// </summary>
		public static GUIManager SharedInstance {
			get {
				if ( instance == null ) {
					// This might be an old scene, search if there's a GUI manager held
					var gui = GameObject.Find( "_GUIManager" );

					if ( gui == null )
						gui = new GameObject( "_GUIManager" );

					instance = gui.GetComponent<GUIManager>();

					if ( instance == null )
						instance = gui.AddComponent<GUIManager>();
				}

				return instance;
			}
		}

		public static bool Exists() {
			return instance != null;
		}
		
		public static bool DetachedMode {
			get {
				return detachedMode;
			}
			set {
				detachedMode = value;
			}
		}
		
		public static bool HoverEventsEnabled {
			get {
				return hoverEventsEnabled;
			}
			set {
				hoverEventsEnabled = value;
			}
		}
		
		/// <returns>True if current screen resolution is different from the relative height and width</returns>
		public static bool Resize {
			get {
				// True when either dimension differs from the relative size, e.g. 1024x768
				// relative on a 2048x1536 screen.
				return ( Screen.height != relativeHeight ) || ( Screen.width != relativeWidth );
			}
		}

		public static int RelativeWidth {
			get {
				return relativeWidth;
			}
			set {
				relativeWidth = value;
			}
		}

		public static int RelativeHeight {
			get {
				return relativeHeight;
			}
			set {
				relativeHeight = value;
			}
		}
		
		/// <returns>Copy of the list of roots</returns>
		public List<Widget> Roots {
			get {
				// Callers get a copy, so adding or removing through it never changes the attached
				// roots.
				return new List<Widget>( roots );
			}
		}
		
		public Widget GetRoot( string name ) {
			foreach ( Widget widget in roots ) {
				if ( widget.GetName().Equals( name ) )
					return widget;
			}
			
			return null;
		}
		
		public Widget ActiveWidget {
			get {
				return activeWidget;
			}
		}
		
		/// <summary>
		/// Attaches a root Widget to this GUI Manager
		/// </summary>
		/// <param name="widget">Widget to attach</param>
		public void Attach( Widget widget ) {
			// In detached mode, attaching destroys this manager's GameObject and the widget is
			// never added.
			if ( detachedMode ) {
				Destroy( this.gameObject );
				return;
			}
			
			// Only parentless widgets become roots. A widget that has a parent is taken out of the
			// roots instead of added.
			if ( widget.GetParent() == null ) {
				if ( !roots.Contains( widget ) ) {
					roots.Add( widget );
					widget.Attach();
				}
			} else
				roots.Remove( widget );
		}
		
		/// <summary>
		/// Detaches an attached root Widget
		/// </summary>
		/// <param name="widget">Widget to detach</param>
		public void Detach( Widget widget ) {
			// Widget.Detach runs only for widgets that were actually roots.
			if ( roots.Remove( widget ) )
				widget.Detach();
		}

		public void DetachAll() {
			// Iterate downwards because some Widgets might retain their parents
			// Thus removing them from the roots list while iterating
			for ( int i = roots.Count - 1; i >= 0; i-- )
				Detach( roots[i] );
		}
		
		public void DestroyAll( Action callback ) {
			StartCoroutine( DestroyAllCoroutine( callback ) );
		}
		
		private IEnumerator DestroyAllCoroutine( Action callback ) {
			// Iterate downwards because some Widgets might retain their parents
			// Thus removing them from the roots list while iterating
			for ( int i = roots.Count - 1; i >= 0; i-- ) {
				Widget root = roots[i];
				
				// Detach it first because the Destroy method cuts parent-child relation
				root.Detach();
				root.Destroy();
			}

			// The callback runs only after the unload finishes and a full GC has run, so it sees
			// the memory already freed.
			var unloadOP = Resources.UnloadUnusedAssets();
			unloadOP.priority = 0;
			yield return unloadOP;

			System.GC.Collect();
			callback();
		}
		
		/// <summary>
		/// Checks to see if any Widget is attached to the GUI manager.
		/// </summary>
		/// <param name="widget">The Widget to check for.</param>
		/// <returns>True if widget is attached; False if it is not attached.</returns>
		public bool IsAttached( Widget widget ) {
			// Attachment test only available in the root levels, so go up to the top
			Widget parent = widget.GetParent();
			
			// Only top-level widgets are in roots, so a child counts as attached when its topmost
			// ancestor is.
			if ( parent != null ) {
				while ( parent.GetParent() != null )
					parent = parent.GetParent();
				
				return IsAttached( parent );
			}
			
			return roots.Contains( widget );
		}

		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public void Destroy() {
			Destroy( this.gameObject );
		}

		/// <summary>
		/// Updates the language of the attached Widgets.
		/// </summary>
		public void UpdateLanguage() {
			for ( int i = roots.Count - 1; i >= 0; i-- )
				roots[i].UpdateLanguage();
		}
	
		private void Awake() {
			// The newest manager always becomes the shared instance, even if another one already
			// exists.
			instance = this;

			// Skips the layout pass of OnGUI, so widgets must not use GUILayout calls.
			useGUILayout = false;

			if ( dontDestroyOnLoad )
				DontDestroyOnLoad( this );
		
			var gestureSystem = GestureSystem.SharedInstance;
			gestureSystem.OnTouchBegan += OnTouchBegan;
			gestureSystem.OnTouchEnded += OnTouchEnded;
			gestureSystem.OnTap += OnTap;
			gestureSystem.OnDrag += OnDrag;
			gestureSystem.OnMultiDrag += OnMultiDrag;
			gestureSystem.OnPinch += OnPinch;
			gestureSystem.OnRotate += OnRotate;
			gestureSystem.OnPattern += OnPattern;
			
			// Starting from Unknown makes the first Update with autorotation enabled treat the
			// current orientation as a change.
			lastScreenOrientation = ScreenOrientation.Unknown;
		}

		private void OnDestroy() {
			// Cleared first so SharedInstance no longer returns this dying manager.
			instance = null;
			DetachAll();

			// Unsubscribes only when a gesture system still exists, so teardown never goes through
			// SharedInstance without one.
			if ( GestureSystem.Exists() ) {
				var gestureSystem = GestureSystem.SharedInstance;
				gestureSystem.OnTouchBegan -= OnTouchBegan;
				gestureSystem.OnTouchEnded -= OnTouchEnded;
				gestureSystem.OnTap -= OnTap;
				gestureSystem.OnDrag -= OnDrag;
				gestureSystem.OnMultiDrag -= OnMultiDrag;
				gestureSystem.OnPinch -= OnPinch;
				gestureSystem.OnRotate -= OnRotate;
				gestureSystem.OnPattern -= OnPattern;
			}
		}

		private void Update() {
			// Detect changes in screen orientation
			if ( Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight || Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown ) {
				ScreenOrientation lastOrientation = lastScreenOrientation;
				lastScreenOrientation = Screen.orientation;

				if ( lastOrientation != lastScreenOrientation ) {
					InvalidateAll();

					if ( GUIOrientationChangedHandlerInvoker != null )
						GUIOrientationChangedHandlerInvoker();
				}
			} else if ( GUIOrientationChangedHandlerInvoker != null ) {
				// With autorotation off, the handlers fire once and are then all dropped. Anything
				// subscribed later fires once on the next Update.
				GUIOrientationChangedHandlerInvoker();
				GUIOrientationChangedHandlerInvoker = null;
			}
		}

		private void OnGUI() {
			UnityEngine.GUI.skin = skin;
			
			int originalDepth = UnityEngine.GUI.depth;

			// The whole pass uses the depth of the first root, and the original depth is restored
			// afterwards.
			if ( roots.Count > 0 )
				UnityEngine.GUI.depth = roots[0].GetDepth();

			// Roots are drawn in list order, so later roots appear on top. BringToFront and
			// SendToBack rely on this.
			for ( int j = 0; j < roots.Count; j++ )
				roots[j].Draw();

			UnityEngine.GUI.depth = originalDepth;

			// Fix unity's make all TextFields selected on iOS bug;
			int hotControl = GUIUtility.hotControl;
			// Gives keyboard focus to a newly pressed control, so only that TextField is selected.
			if( ( hotControl != 0 ) && ( hotControl != focusedControl ) ) {
				focusedControl = GUIUtility.hotControl;
				GUIUtility.keyboardControl = focusedControl;
			}
		}

		public void InvalidateAll() {
			for ( int i = 0; i < roots.Count; i++ )
				roots[i].Invalidate();
		}

		public static int GetScreenWidth() {
			// Landscape reports the longer side as width, whatever Screen reports: 1080x1920 gives
			// 1920. Unknown or face orientations fall back to Screen.width.
			if ( ( lastScreenOrientation == ScreenOrientation.LandscapeLeft ) || ( lastScreenOrientation == ScreenOrientation.LandscapeRight ) )
				return Mathf.Max( Screen.width, Screen.height );

			if ( ( lastScreenOrientation == ScreenOrientation.Portrait ) || ( lastScreenOrientation == ScreenOrientation.PortraitUpsideDown ) )
				return Mathf.Min( Screen.width, Screen.height );

			return Screen.width;
		}

		public static int GetScreenHeight() {
			// The mirror of GetScreenWidth: landscape reports the shorter side as height.
			if ( ( lastScreenOrientation == ScreenOrientation.LandscapeLeft ) || ( lastScreenOrientation == ScreenOrientation.LandscapeRight ) )
				return Mathf.Min( Screen.width, Screen.height );

			if ( ( lastScreenOrientation == ScreenOrientation.Portrait ) || ( lastScreenOrientation == ScreenOrientation.PortraitUpsideDown ) )
				return Mathf.Max( Screen.width, Screen.height );

			return Screen.height;
		}

		public ScreenOrientation GetLastScreenOrientation() {
			return lastScreenOrientation;
		}
		
		private void OnTouchBegan( TouchBeganEvent e ) {
			// The previous touch target is cleared, so a touch that misses every root sends later
			// gestures nowhere.
			activeWidget = null;
			
			// Walks from the last-drawn (topmost) root down, so the front root wins a touch on
			// overlapping areas.
			for ( int i = roots.Count - 1; i >= 0; i-- ) {
				Widget root = roots[i];
				
				if ( ( root.GetVisibility() == Visibility.Visible ) && root.IsEnabled() && root.Contains( e.Touch.Position ) ) {
					activeWidget = root.GetWidgetAtPosition( e.Touch.Position );
					// Bubbles up to the nearest ancestor with any handler. If none exists, the
					// next root underneath is tried.
					while ( ( activeWidget != null ) && !activeWidget.HasHandlers() )
						activeWidget = activeWidget.GetParent();
						
					if ( activeWidget != null )
						break;
				}
			}
			
			if ( activeWidget != null )
				activeWidget.PerformTouchBegan( e );
		}
		
		private void OnTouchEnded( TouchEndedEvent e ) {
			if ( activeWidget != null )
				activeWidget.PerformTouchEnded( e );
		}
		
		private void OnTap( TapEvent e ) {
			if ( activeWidget != null ) {
				Widget temp = activeWidget;
				// Bubbles from the touched widget to the nearest ancestor with tap handlers. The
				// other gesture methods follow the same pattern.
				while ( ( temp != null ) && !temp.HasTapHandlers() )
					temp = temp.GetParent();
				
				if ( temp != null ) 
					temp.PerformTap( e );
			}
		}
		
		private void OnDrag( DragEvent e ) {
			if ( activeWidget != null ) {
				Widget temp = activeWidget;
				while ( ( temp != null ) && !temp.HasDragHandlers() )
					temp = temp.GetParent();
				
				if ( temp != null ) 
					temp.PerformDrag( e );
			}
		}
		
		private void OnMultiDrag( DragEvent e ) {
			if ( activeWidget != null ) {
				Widget temp = activeWidget;
				while ( ( temp != null ) && !temp.HasDragHandlers() )
					temp = temp.GetParent();
				
				if ( temp != null ) 
					temp.PerformMultiDrag( e );
			}
		}
		
		private void OnPinch( PinchEvent e ) {
			if ( activeWidget != null ) {
				Widget temp = activeWidget;
				while ( ( temp != null ) && !temp.HasPinchHandlers() )
					temp = temp.GetParent();
				
				if ( temp != null )
					temp.PerformPinch( e );
			}
		}
		
		private void OnRotate( RotateEvent e ) {
			if ( activeWidget != null ) {
				Widget temp = activeWidget;
				while ( ( temp != null ) && !temp.HasRotateHandlers() )
					temp = temp.GetParent();
				
				if ( temp != null )
					temp.PerformRotate( e );
			}
		}
		
		private void OnPattern( PatternEvent e ) {
			if ( activeWidget != null ) {
				Widget temp = activeWidget;
				while ( ( temp != null ) && !temp.HasPatternHandlers() )
					temp = temp.GetParent();
				
				if ( temp != null ) 
					temp.PerformPattern( e );
			}
		}
		
		public void BringToFront( Widget root ) {
			// Non-roots are ignored. Appending to the end makes the root drawn last and hit-tested
			// first.
			if ( !roots.Contains( root ) )
				return;
			
			roots.Remove( root );
			roots.Add( root );
		}
		
		public void SendToBack( Widget root ) {
			roots.Remove( root );
			// Index 0 is drawn first and hit-tested last.
			roots.Insert( 0, root );
		}
	}
}
