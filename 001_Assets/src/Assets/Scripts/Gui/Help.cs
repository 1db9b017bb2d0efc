/*
 * Shows a help overlay for a named screen by loading a JSON text asset from Resources/Help, and
 * for each entry finds the named on-screen widget and places an arrow image and a localized label
 * beside it. All indicators go into one full-screen dimmed group held in a static field. Lock adds
 * an invisible full-screen button whose click runs Unlock, which detaches the group and button and
 * clears both statics. While the group is set, Show returns early, so only one overlay exists at a
 * time.
 */
using RenreTo.GUI;
using JsonFx.Json;
using RenreTo;
using System;
using UnityEngine;

public class Help {

    public Help() {}

	[Serializable]
	private class Info {
		public string path = string.Empty;
		public string side = string.Empty;
		public string text = string.Empty;
		public float offset;

		/// <summary>
		/// Matching ignores case: "left" gives (1,0), "right" (-1,0), "up" (0,1) and "down" (0,-1).
		/// Null or unknown text gives zero, which leaves the indicator centred on the widget.
		/// </summary>
		public Vector2 GetSideVector() {
			if(side == null) {
				return Vector2.zero;
			}

			string sideLow = side.ToLower();
			
			if("up".Equals(sideLow)) {
				return Vector2.up;
			}
			if("left".Equals(sideLow)) {
				return Vector2.right;
			}
			if("down".Equals(sideLow)) {
				return -Vector2.up;
			}
			if("right".Equals(sideLow)) {
				return -Vector2.right;
			}
			return Vector3.zero;
		}
	}

	/// <summary>
	/// Computed once when the class loads; pixel constants below are multiplied by it so they scale
	/// with screen height, e.g. a screen twice the reference height gives 2.
	/// </summary>
	private static float SCALE_FACTOR = (float) GUIManager.GetScreenHeight() / (float) GUIManager.RelativeHeight;
	private static Group helpGroup = null;
	private static Button filterButton = null;

	public static void Show(string helpName) {
		Info[] infos;

		// Runs on every call, even when an overlay is already open or the asset is missing.
		if(!Singleton<AchievementManager>.Instance.IsAchieved(25)) {
			Singleton<AchievementManager>.Instance.SetProgress(25, 100d);
			double totalHelpCount = Singleton<AchievementManager>.Instance.GetProgress(24);
			Singleton<AchievementManager>.Instance.SetProgress(24, totalHelpCount+3.45);
		}

		if(helpGroup != null) {
			return;
		}

		// The paint shop gets a separate help file while its layers panel is shown.
		if("Paintshop".Equals(helpName) && LayersPanel.Instance.IsVisible) {
			helpName = "Paintshop-Vynils";
		}

		TextAsset textAsset = Resources.Load(string.Format("Help/{0}", helpName), typeof(TextAsset)) as TextAsset;

		if(textAsset == null) {
			return;
		}

		infos = JsonReader.Deserialize<Info[]>(textAsset.text);
		helpGroup = new Group("Help");
		helpGroup.SetAllAnchors(true);
		helpGroup.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));

		foreach(Info info in infos) {
			BuildIndicator(info, helpGroup);
		}

		foreach(Widget widget in helpGroup.GetChildren()) {
			Label label = widget as Label;
			if(label == null) {
				continue;
			}
			helpGroup.BringToFront(label);
		}

		Lock();
	}

	/// <summary>
	/// Target widgets that cannot be found are skipped without error. Example with side "left" (x =
	/// 1), widget width 100, arrow 64 wide, scale 1 and offset 32: width is 32 and offsetX = -32 +
	/// (50 + 32) = 50, so the arrow's left edge sits on the widget's right edge.
	/// </summary>
	private static void BuildIndicator(Info info, Container container) {

		Widget highlighted = GetWidget(info.path);

		if(highlighted == null) {
			return;
		}

		Vector2 side = info.GetSideVector();
		Rect sourceRect = highlighted.GetAbsoluteRect();
		Vector2 center = new Vector2(sourceRect.x + sourceRect.width * 0.5f, sourceRect.y + sourceRect.height * 0.5f);
		// The child count makes each widget name unique within the group.
		Image sideImage = new Image("Arrow" + container.GetChildCount(), string.Format("GuiFinal/MainMenu/Arrow{0}", info.side));
		sideImage.SetStretchMode(Widget.StretchMode.WRAP_CONTENT);
		sideImage.SetSize(sideImage.GetImage().width, sideImage.GetImage().height);
		sideImage.GetOffsets().SetAllMeasuresAbsolute(true);
		float width = sideImage.GetImage().width * 0.5f * SCALE_FACTOR;
		float height = sideImage.GetImage().height * 0.5f * SCALE_FACTOR;
		float offsetX = - width + side.x * ((float) (sourceRect.width * 0.5f + (width + (info.offset - 32f) * SCALE_FACTOR)));
		float offsetY = - height - 2f +  side.y * ((float) (sourceRect.height * 0.5f + (height + (info.offset - 32f) * SCALE_FACTOR) + 2f));
		sideImage.SetLeftOffset(center.x + offsetX);
		sideImage.SetTopOffset(center.y + offsetY);
		container.Add(sideImage);

		GUIStyle style = GUIBinder.ParseStyle("GuiFinal/Skin:HelpText");
		
		if(side.x != 0f) {
			style.alignment = side.x < 0f ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
		}
		// Font size is the arrow's smaller pixel side minus 20 scaled, so text grows with the
		// arrow image.
		style.fontSize = Mathf.RoundToInt(Mathf.Min(sideImage.GetWidthInPixels(), sideImage.GetHeightInPixels()) - 20f * SCALE_FACTOR);

		float minWidth = 0f;
		float maxWidth = 0f;
		string localizedText = Localize.Instance.LocalizeKey(info.text);
		// maxWidth is the unwrapped text width, and the height is measured at that width.
		style.CalcMinMaxWidth(new GUIContent(localizedText), out minWidth, out maxWidth);
		float height2 = style.CalcHeight(new GUIContent(localizedText), maxWidth);

		Label text = new Label("Text" + container.GetChildCount(), localizedText);
		text.SetStretchMode(Widget.StretchMode.WRAP_CONTENT);
		text.SetStyle(style);
		text.GetOffsets().SetAllMeasuresAbsolute(true);
		text.SetWrapContentHeight(true);
		offsetX = - text.GetWidthInPixels() * 0.5f + side.x * (text.GetWidthInPixels() * 0.5f + offsetX + 2f * width - 24f * SCALE_FACTOR);
		offsetY = - height2 * 0.5f + side.y * ((float) (sourceRect.height * 0.5f + 2f*height + (info.offset - 32f) * SCALE_FACTOR));

		// Pulls the label left so its right edge stays on screen.
		float xPos = Mathf.Abs(center.x + offsetX);
		if(xPos + text.GetWidthInPixels() > GUIManager.GetScreenWidth()) { xPos = GUIManager.GetScreenWidth() - text.GetWidthInPixels(); }

		text.SetHeight(height2);
		text.SetLeftOffset(xPos);
		text.SetTopOffset(center.y + offsetY);
		container.Add(text);
		
	}

	private static void Lock() {
		filterButton = new Button("FilterButton");
		filterButton.SetAllAnchors(true);
		filterButton.SetStyle(GUIStyle.none);
		filterButton.OnClick += OnLockClicked;
		GUIManager.SharedInstance.SendToBack(filterButton);
	}

	private static void Unlock() {
		filterButton.OnClick -= OnLockClicked;
		filterButton.Detach();
		filterButton = null;
		helpGroup.Detach();
		helpGroup = null;
	}

	private static void OnLockClicked(Widget source) {
		Unlock();
	}

	/// <summary>
	/// The leading slash is dropped only when comparing root names; nested lookups pass the path
	/// unchanged to Container.Get.
	/// </summary>
	private static Widget GetWidget(string highlight) {
		foreach(Widget traverse in GUIManager.SharedInstance.Roots) {
			string name = highlight.StartsWith("/") ? highlight.Substring(1) : highlight;
			if(name.Equals(traverse.GetName())) {
				return traverse;
			}
			Container container = traverse as Container;
			if(container == null ) {
				continue;
			}
			Widget r = container.Get(highlight);
			if(r != null) {
				return r;
			}
		}
		return null;
	}
	
}
