using UnityEngine;

namespace RenreTo.GUI {
	/// <summary>
	/// An animation control class.
	/// </summary>	
	public class ImageAnimated : Image {
		
		/// <summary>
		/// The columns.
		/// </summary>
		protected int columns;
		
		/// <summary>
		/// The rows.
		/// </summary>
		protected int rows;
		
		/// <summary>
		/// The frame rate.
		/// </summary>
		protected int frameRate;
		
		/// <summary>
		/// The frames.
		/// </summary>
		protected int frames;
		
		/// <summary>
		/// The time.
		/// </summary>
		protected float time;
		
		/// <summary>
		/// The width of the texture.
		/// </summary>
		protected float textureWidth;
		
		/// <summary>
		/// The height of the texture.
		/// </summary>
		protected float textureHeight;
		
		/// <summary>
		/// The width of the frame.
		/// </summary>
		private float frameWidth;
		
		/// <summary>
		/// The height of the frame.
		/// </summary>
		private float frameHeight;
		
		/// <summary>
		/// The texture offset x.
		/// </summary>
		private float textureOffsetX;
		
		/// <summary>
		/// The texture offset y.
		/// </summary>
		private float textureOffsetY;
		
		/// <summary>
		/// The frame.
		/// </summary>
		private int frame;
		
		/// <summary>
		/// The play an wake.
		/// </summary>
		private bool playAnWake;
		
		/// <summary>
		/// The play an animation.
		/// </summary>
		private bool playAnimation;
		
		/// <summary>
		/// The loop.
		/// </summary>
		private bool loop;
		
		/// <param name="name">Name of the ImageAnimated</param>
		public ImageAnimated( string name ) : base( name ) {
			columns = 1;
			rows = 1;
			frameRate = 24;
			// A start time of 1 plays frames as if the animation began at game time 1. Play sets 0
			// so the next draw takes the current time.
			time = 1;
			frames = 1;
		}
		
		/// <param name="name">Name of the ImageAnimated</param>
		/// <param name="path">The path of the image in Resources folder.</param>
		public ImageAnimated( string name, string path ) : base( name, path ) {
			columns = 1;
			rows = 1;
			frameRate = 24;
			time = 1;
			frames = 1;
		}

		/// <param name="c">Column count.</param>
		public void SetColumns( [NotScalable] int c ) {
			columns = c;
		}

		/// <returns>The column count of the Animation.</returns>
		public int GetColumns() {
			return columns;
		}

		/// <param name="r">Row count.</param>
		public void SetRows( [NotScalable] int r ) {
			rows = r;
		}

		/// <returns>The row count of the Animation.</returns>
		public int GetRows() {
			return rows;
		}

		/// <summary>
		/// Sets the frame rate.
		/// </summary>
		/// <param name="f">Frames per second of the animation.</param>
		public void SetFrameRate( int f ) {
			frameRate = f;
		}

		/// <returns>The frame rate of the animation.</returns>
		public int GetFrameRate() {
			return frameRate;
		}

		/// <param name="t">The start time of the animation.</param>
		public void SetTime( float t ) {
			time = t;
		}

		/// <returns>The start time of the animation.</returns>
		public float GetTime() {
			return time;
		}

		/// <summary>
		/// Sets the frame count.
		/// Frame count can be lower than the column and row counts cumulative multiplication of the animation.
		/// If so the animation stops after reaching the frame limit.
		/// </summary>
		/// <param name="f">Frame count of the animation.</param>
		public void SetFrames( int f ) {
			frames = f;
		}

		/// <returns>The frame count of the animation.</returns>
		public int SetFrames() {
			return frames;
		}

		/// <param name="b">Set awake to play on application start.</param>
		public void SetPlayAnAwake( bool b ) {
			playAnWake = b;
			// Also starts or stops playback immediately, without resetting the start time.
			playAnimation = b;
		}

		/// <returns><c>true</c>, if awake play is active, <c>false</c> otherwise.</returns>
		public bool GetPlayAnAwake() {
			return playAnWake;
		}

		/// <summary>
		/// Sets the loop.
		/// </summary>
		/// <param name="l">If set to <c>true</c> loop.</param>
		public void SetLoop( bool l ) {
			loop = l;
		}

		/// <returns><c>true</c>, if loop state is active,<c>false</c> otherwise.</returns>
		public bool GetLoop() {
			return loop;
		}

		/// <summary>
		/// Draw this instance.
		/// </summary>
		protected override void DrawWidget() {
			if ( image == null )
				return;
			
			var rect = GetRect();
			
			Debug.Log( columns );
			
			// The sheet is scaled so one cell matches the rect. A 64x64 rect with 4 columns and 2
			// rows draws the sheet at 256x128.
			textureWidth = rect.width * columns;
			textureHeight = rect.height * rows;
			
			if( time <= 0.0f )
				time = Time.time;
			
			if ( playAnimation ) {
				// At 24 fps, 0.5 s elapsed gives frame 12. frames must be at least 1, or the
				// modulo throws.
				frame = Mathf.RoundToInt( ( Time.time - time ) * frameRate ) % frames;
				
				// On the last frame, looping restarts the timer. Otherwise playback stops and that
				// frame stays shown.
				if ( frame == frames - 1 ) {
					if ( loop )
						Play();// Reset timer
					else
						Stop();
				}
			}
			
			
			// Frames are read row by row: frame 5 with 4 columns is column 1, row 1. columns must
			// not be 0.
			textureOffsetX = -rect.width * ( frame % columns );
			textureOffsetY = -rect.height * ( frame / columns );
			
			// The group clips drawing to rect, so only the current cell of the shifted sheet is
			// visible.
			UnityEngine.GUI.BeginGroup( rect ); //Mask area
			UnityEngine.GUI.DrawTexture( new Rect( textureOffsetX, textureOffsetY, textureWidth, textureHeight ), image, scaleMode, alphaBlend ); //Animation
			UnityEngine.GUI.EndGroup();
		}
		
		/// <summary>
		/// Plays the animation.
		/// </summary>
		public void Play() {
			playAnimation = true;
			time = 0;
		}

		/// <returns><c>true</c>, if playing <c>false</c> otherwise.</returns>
		public bool IsPlaying() {
			return playAnimation;
		}

		/// <summary>
		/// Stops the animation.
		/// </summary>
		public void Stop() {
			playAnimation = false;
		}
	}
}
