using UnityEngine;

namespace RenreTo.GUI {
	/// <summary>
	/// A simple control for drawing an image.
	/// </summary>
	public class Image : Widget {
		
		/// <summary>
		/// The image that this control will display.
		/// </summary>
		protected Texture image;
		
		/// <summary>
		/// The scale mode for the image.
		/// </summary>
		protected ScaleMode scaleMode;
		
		/// <summary>
		/// Should image alpha values be used during display?
		/// </summary>
		protected bool alphaBlend;
		
		/// <summary>
		/// The aspect ratio width/height.
		/// </summary>
		protected float aspectRatio;
		
		/// <param name="name">Name of the Image</param>
		public Image( string name ) : base( name ) {
			image = null;
			// Only this constructor stretches to fill. The others default to ScaleToFit.
			scaleMode = ScaleMode.StretchToFill;
			alphaBlend = true;
			aspectRatio = 0;
		}

		/// <param name="name">Name of the Image</param>
		/// <param name="path">The path of the image in Resources folder.</param>
		public Image( string name, string path ) : base( name ) {
			image = (Texture) Resources.Load( path, typeof( Texture ) );
			scaleMode = ScaleMode.ScaleToFit;
			alphaBlend = true;
			aspectRatio = 0;
		}
		
		/// <param name="name">Name of the Image</param>
		/// <param name="image">The Texture that the control will render</param>
		public Image( string name, Texture image ) : base( name ) {
			this.image = image;
			scaleMode = ScaleMode.ScaleToFit;
			alphaBlend = true;
			aspectRatio = 0;
		}

		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public override void Destroy() {
			base.Destroy();
			
			if ( image != null ) {
				// Since Unity currently does not garbage collect the Textures (i.e. Texture2D), we need to unload them manually
				Resources.UnloadAsset( image );
				image = null;
			}
		}

		/// <returns>The Texture that this control is rendering.</returns>
		public Texture GetImage() {
			return image;
		}

		/// <summary>
		/// Sets the image.
		/// </summary>
		/// <param name="path">Path.</param>
		public void SetImage( string path ) {
			// Resources.Load returns null for an unknown path, and the image then draws nothing.
			image = (Texture) Resources.Load(path, typeof( Texture ) );
		}

		/// <summary>
		/// Sets the image.
		/// </summary>
		/// <param name="image">The Texture to be rendered.</param>
		public void SetImage( Texture image ) {
			this.image = image;
		}
		
		/// <summary>
		/// Loads an image from the streaming assets folder and sets it when loading is done.
		/// </summary>
		/// <param name="path">Path.</param>
		public void SetImageAsync( string path ) {
			var assets = Application.streamingAssetsPath;
			// The path is appended without a separator, so it needs a leading one, e.g.
			// "/icons/a.png". The texture appears only once loading completes.
			TextureLoader.Load( assets + path, OnTextureLoaded );
		}


		/// <returns>The scale mode.</returns>
		public ScaleMode GetScaleMode() {
			return scaleMode;
		}

		/// <summary>
		/// Sets the scale mode.
		/// </summary>
		/// <param name="scaleMode">Scale mode.</param>
		public void SetScaleMode( ScaleMode scaleMode ) {
			this.scaleMode = scaleMode;
		}

		/// <returns>True if alpha blending is on.</returns>
		public bool IsAlphaBlend() {
			return alphaBlend;
		}

		/// <summary>
		/// Sets the alpha blend.
		/// </summary>
		/// <param name="alphaBlend">If set to <c>true</c> alpha blend.</param>
		public void SetAlphaBlend( bool alphaBlend ) {
			this.alphaBlend = alphaBlend;
		}

		/// <returns>The aspect ratio.</returns>
		public float GetAspectRatio() {
			return aspectRatio;
		}

		/// <summary>
		/// Sets the aspect ratio.
		/// </summary>
		/// <param name="aspectRatio">Aspect ratio.</param>
		public void SetAspectRatio( float aspectRatio ) {
			this.aspectRatio = aspectRatio;
		}
		
		/// <returns>The preferred dimensions of the image</returns>
		public override Vector2 GetPreferredSize() {
			// Zero when there is no image, e.g. while an async load is pending.
			return ( image == null ) ? Vector2.zero : new Vector2( image.width, image.height );
		}

		/// <summary>
		/// Draw this instance.
		/// </summary>
		protected override void DrawWidget() {
			if ( image == null )
				return;
			
			UnityEngine.GUI.DrawTexture( GetRect(), image, scaleMode, alphaBlend );
		}

		/// <summary>
		/// Method for returning external texture requests.
		/// </summary>
		/// <param name="path">External Path</param>
		/// <param name="texture">Loaded texture</param>
		private void OnTextureLoaded( string path, Texture2D texture ) {
			// Replaces whatever image is current when the load completes, including one set after
			// the request.
			image = texture;
		}
	}
}
