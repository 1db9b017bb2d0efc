/*
 * Plays a purchase effect on a buy button: a glow image fades out over it while the button fades
 * to half alpha.
 */
using UnityEngine;
using RenreTo.GUI;

public class BuyButtonHelper{
	public BuyButtonHelper(){
	}

	public static void PlayAnimation(Button buyButton){
		Rect r = buyButton.GetAbsoluteRect();
		
		Texture2D texture = Resources.Load("GUI/Rush/buybuttomlight", typeof(Texture2D)) as Texture2D;
		// The 11-unit offset below is scaled by screen height, the same way as in the store panel.
		float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;
		
		Image img = new Image("BuyImage", texture);
		img.SetStretchMode(Widget.StretchMode.StretchBounds);
		img.GetOffsets().SetAllMeasuresAbsolute(true);
		// Places the glow with absolute offsets, up and to the left of the button's on-screen
		// rect.
		img.SetLeftOffset(r.x - 11 * SCALE_FACTOR_Y);
		img.SetTopOffset(r.y - 11 * SCALE_FACTOR_Y);
		// The glow is drawn at half the texture's pixel size and is not scaled.
		img.SetWidth(texture.width * 0.5f);
		img.SetHeight(texture.height * 0.5f);
		img.SetWidgetAnimation(new FadeOutAnimation(0.5f, 0, true), null);
			
		buyButton.SetWidgetAnimation(new FadeOutAnimation(0.25f, 0.5f), null);
	}
}
