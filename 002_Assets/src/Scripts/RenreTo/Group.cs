using UnityEngine;

namespace RenreTo.GUI {
	/// <summary>
	/// A control that can contain other controls.
	/// </summary>
	public class Group : Container {
		
		/// <summary>
		/// The GUIContent for the Control.
		/// </summary>
		protected GUIContent content;
		
		/// <param name="name">Name of the Group</param>
		public Group( string name ) : this( name, new GUIContent() ) {}

		/// <param name="name">Name of the Group</param>
		/// <param name="text">The text to be displayed in the Group.</param>
		public Group( string name, string text ) : this( name, new GUIContent( text ) ) {}

		/// <param name="name">Name of the Group</param>
		/// <param name="image">The image to be contained in the Group.</param>
		public Group( string name, Texture image ) : this( name, new GUIContent( image ) ) {}

		/// <param name="name">Name of the Group</param>
		/// <param name="content">The Content to be displayed in the Group.</param>
		public Group( string name, GUIContent content ) : base( name ) {
			// A null content is replaced so the text, image and tooltip accessors never
			// dereference null.
			this.content = ( content == null ) ? new GUIContent() : content;
		}
		
		/// <returns>The text.</returns>
		public string GetText() {
			return content.text;
		}

		/// <summary>
		/// Sets the text.
		/// </summary>
		/// <param name="text">Text.</param>
		public void SetText( string text ) {
			content.text = text;
		}

		/// <returns>The image.</returns>
		public Texture GetImage() {
			return content.image;
		}

		/// <summary>
		/// Sets the image.
		/// </summary>
		/// <param name="image">Image.</param>
		public void SetImage( Texture image ) {
			content.image = image;
		}

		/// <returns>The tooltip.</returns>
		public string GetTooltip() {
			return content.tooltip;
		}

		/// <summary>
		/// Sets the tooltip.
		/// </summary>
		/// <param name="tooltip">Tooltip.</param>
		public void SetTooltip( string tooltip ) {
			content.tooltip = tooltip;
		}

		/// <summary>
		/// Draw this instance.
		/// </summary>
		protected override void DrawWidget() {
			// The style is optional; without one, the overload without a style is used.
			if ( style != null )
				UnityEngine.GUI.BeginGroup( GetRect(), content, style );
			else
				UnityEngine.GUI.BeginGroup( GetRect(), content );
			
			// Children are drawn between BeginGroup and EndGroup, so their rects are relative to
			// this group's top-left corner and clipped to it.
			DrawChildren();
			
			UnityEngine.GUI.EndGroup();
		}
	}
}
