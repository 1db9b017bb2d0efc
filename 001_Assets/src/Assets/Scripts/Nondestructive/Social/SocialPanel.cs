/*
 * Immediate-mode GUI widget that shows one tappable icon per social platform in a row, with an
 * optional dimmed background and a centered shank above it. Icons are loaded from GuiFinal/Social
 * by each platform's lower-cased Name and keyed by that Name. Every list change calls Invalidate,
 * and InternalInvalidate recomputes the size from the platform count. DrawWidget works in screen
 * pixels, scales the relative icon metrics by the screen-to-relative height ratio, and raises
 * OnPlatformSelected when an icon is pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fusion.Social;
using RenreTo.GUI;

public class SocialPanel : Widget {
	
	public event PlatformSelectedHandler OnPlatformSelected;
	
	private bool shankVisible;
	private bool backgroundVisible;
	
	private Texture2D blackPixelTexture;
	private Texture2D shankTexture;
	
	/// <summary>
	/// Fixed once at type initialization. For example, a 1536-pixel screen over a relative height
	/// of 768 gives 2, and the reverse factor below gives 0.5.
	/// </summary>
	private static readonly float SCALE_FACTOR_Y = (float) GUIManager.GetScreenHeight() / (float) GUIManager.RelativeHeight;
	private static readonly float REVERSE_SCALE_FACTOR_Y = (float) GUIManager.RelativeHeight / (float) GUIManager.GetScreenHeight();
	
	/// <summary>
	/// Icon metrics are in relative units and start at the tablet values. Only the name-only
	/// constructor swaps in the larger non-tablet values. Shank sizes are drawn as raw screen
	/// pixels.
	/// </summary>
	private int ICON_SIZE = 45;
	private int ICON_SPACE = 4;
	private int ICON_MARGIN = 4;
	private int SHANK_WIDTH = 24;
	private int SHANK_HEIGHT = 17;
	
	private List<ISocialPlatform> socialPlatforms = new List<ISocialPlatform>();
	private Dictionary<string, Texture2D> icons;
	
	public SocialPanel(string name) :  base(name) {
		if(!MobileUtils.IsTablet()) {
			ICON_SIZE = 64;
			ICON_SPACE = 6;
			ICON_MARGIN = 6;
			SHANK_WIDTH = 25;
			SHANK_HEIGHT = 21;
		}
		shankVisible = true;
		
		icons = new Dictionary<string, Texture2D>();
		
		blackPixelTexture = Resources.Load("GuiFinal/Shared/Black50", typeof(Texture2D)) as Texture2D;
		shankTexture = Resources.Load("GuiFinal/Social/shank", typeof(Texture2D)) as Texture2D;
	}
	
	public SocialPanel(string name, ISocialPlatform[] socialPlatforms, bool shankVisible) : base(name) {
		this.shankVisible = shankVisible;
		this.socialPlatforms = new List<ISocialPlatform>(socialPlatforms);
		
		icons = new Dictionary<string, Texture2D>();
		
		blackPixelTexture = Resources.Load("GuiFinal/Shared/Black50", typeof(Texture2D)) as Texture2D;
		if(shankVisible) {
			shankTexture = Resources.Load("GuiFinal/Social/shank", typeof(Texture2D)) as Texture2D;
		}
		
		LoadPlatformIcons();
	}
	
	public void AddPlatform(ISocialPlatform socialPlatform) {
		socialPlatforms.Add(socialPlatform);
		// Dictionary.Add throws if a platform with the same Name is already present.
		icons.Add(socialPlatform.Name, Resources.Load("GuiFinal/Social/" + socialPlatform.Name.ToLower(), typeof(Texture2D)) as Texture2D);
		Invalidate();
	}
	
	public void RemovePlatform(ISocialPlatform socialPlatform) {
		socialPlatforms.Remove(socialPlatform);
		icons.Remove(socialPlatform.Name);
		Invalidate();
	}
	
	public void ClearPlatforms() {
		socialPlatforms.Clear();
		icons.Clear();
		Invalidate();
	}
	
	public void SetBackgroundVisible(bool backgroundVisible) {
		this.backgroundVisible = backgroundVisible;
		Invalidate();
	}
	
	public void SetShankVisible(bool shankVisible) {
		this.shankVisible = shankVisible;
		Invalidate();
	}
	
	private void LoadPlatformIcons() {
		foreach(ISocialPlatform socialPlatform in socialPlatforms) {
			icons.Add(socialPlatform.Name, Resources.Load("GuiFinal/Social/" + socialPlatform.Name.ToLower(), typeof(Texture2D)) as Texture2D);
		}
	}
	
	protected override void DrawWidget() {
		Rect rect = GetRect();
		// In screen pixels here. It pushes both the background and the icons down below the shank.
		float shankHeight = shankVisible ? SHANK_HEIGHT : 0;
		
		if(backgroundVisible) {
			float width = rect.xMax - rect.xMin;
			float height = rect.yMax - rect.yMin - shankHeight;
			
			// Draw background. 
			GUI.DrawTexture(new Rect(rect.xMin, rect.yMin + shankHeight, width, height), blackPixelTexture, ScaleMode.StretchToFill);
			// Draw shank.
			if(shankVisible) {
				// Centers the shank horizontally: a 200-wide rect at xMin 10 gives (200 - 24) *
				// 0.5 + 10 = 98 for the tablet shank.
				float partial = (rect.xMax - rect.xMin - SHANK_WIDTH) * 0.5f + rect.xMin;
				GUI.DrawTexture(new Rect(partial, rect.yMin, SHANK_WIDTH, SHANK_HEIGHT), shankTexture, ScaleMode.StretchToFill);
			}
		}
		
		// Draw icons.
		float x = rect.xMin + ICON_MARGIN * SCALE_FACTOR_Y;
		float y = rect.yMin + ICON_MARGIN * SCALE_FACTOR_Y + shankHeight;
		
		foreach(ISocialPlatform socialPlatform in socialPlatforms) {
			Rect iconRect = new Rect(x, y, ICON_SIZE * SCALE_FACTOR_Y, ICON_SIZE * SCALE_FACTOR_Y);
			GUI.DrawTexture(iconRect, icons[socialPlatform.Name], ScaleMode.StretchToFill);
			
			// Empty button, to detect touch & call handler.
			if(GUI.Button(iconRect, string.Empty, GUIStyle.none)) {
				if(OnPlatformSelected != null) {
					OnPlatformSelected.Invoke(socialPlatform);
				}
			}
			
			x += (ICON_SIZE + ICON_SPACE) * SCALE_FACTOR_Y;
		}
	}
	
	public override void InternalInvalidate () {
		// Size in relative units. Three tablet platforms give 45*3 + 4*2 + 2*4 = 151 wide, and the
		// shank pixels are converted back to relative units. With no platforms the space term is
		// -4, giving a width of 4.
		width.Value = ICON_SIZE * socialPlatforms.Count + ICON_SPACE * (socialPlatforms.Count - 1) + 2 * ICON_MARGIN;
		height.Value = (shankVisible ? SHANK_HEIGHT * REVERSE_SCALE_FACTOR_Y : 0.0f) + ICON_SIZE + 2 * ICON_MARGIN;
		base.InternalInvalidate ();
	}
}
