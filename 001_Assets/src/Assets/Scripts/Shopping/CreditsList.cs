/*
 * Builds a screen of credits from a text resource and scrolls it up the screen, using the logo
 * group left on screen by Credits. Awake lays out one label per non-empty line and animates the
 * list's top offset. It also starts a 64-second timer, and OnTimeout ends the scene. Within the
 * first 60 seconds, a touch or key press shortens that wait to four seconds. OnDestroy detaches
 * the three groups this screen uses.
 */
using UnityEngine;
using RenreTo.Concurrency;
using RenreTo.GUI;
using JsonFx.Json;

public class CreditsList : MonoBehaviour
{
	private Group evvetiaLogoGroup;
	private Group creditsGroup;
	private Group listGroup;

	private Timer timer;

	private float time;
	private bool canceled;

	void Awake()
	{
		CropMarkEffect.Install(0.15f, 0.5f);

		evvetiaLogoGroup = GUIManager.SharedInstance.GetRoot("EvvetiaLogoGroup") as Group;

		// guiScale converts relative units to pixels and f converts pixels back. With a screen
		// twice RelativeHeight, guiScale is 2 and f is 0.5, so a phone label font becomes 104.
		float guiScale = (float) GUIManager.GetScreenHeight() / GUIManager.RelativeHeight;
		float f = (float) GUIManager.RelativeHeight / GUIManager.GetScreenHeight();
		float cropWithOffset = 75 * guiScale;
		const float width = 618;

		GUIStyle styleTitle;
		GUIStyle styleSubTitle;
		GUIStyle styleLabel;

		// Tablets use exactly half the phone font sizes, heights and gaps.
		if (MobileUtils.IsTablet())
		{
			styleTitle = GUIBinder.ParseStyle("GuiFinal/Skin:CreditsTitle");
			styleTitle.fontSize = Mathf.RoundToInt(45 * guiScale);
			
			styleSubTitle = GUIBinder.ParseStyle("GuiFinal/Skin:CreditsTitle");
			styleSubTitle.fontSize = Mathf.RoundToInt(32 * guiScale);
			
			styleLabel = GUIBinder.ParseStyle("GuiFinal/Skin:CreditsLabel");
			styleLabel.fontSize = Mathf.RoundToInt(26 * guiScale);
		}
	
		else
		{
			styleTitle = GUIBinder.ParseStyle("GuiFinal/Skin:CreditsTitle");
			styleTitle.fontSize = Mathf.RoundToInt(90 * guiScale);
			
			styleSubTitle = GUIBinder.ParseStyle("GuiFinal/Skin:CreditsTitle");
			styleSubTitle.fontSize = Mathf.RoundToInt(64 * guiScale);
			
			styleLabel = GUIBinder.ParseStyle("GuiFinal/Skin:CreditsLabel");
			styleLabel.fontSize = Mathf.RoundToInt(52 * guiScale);
		}

		creditsGroup = new Group("CreditsGroup");
		creditsGroup.SetAllAnchors(true);
		creditsGroup.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black75"));

		listGroup = new Group("CreditsListGroup");
		listGroup.SetAnchors(new Widget.Anchors(true, true, false, true));
		listGroup.SetWidth(width);


		TextAsset file = Resources.Load("GuiFinal/Credits", typeof(TextAsset)) as TextAsset;

		float lastTop = 0;

		// Empty lines are dropped. A leading "@" marks a title and a leading "#" marks a subtitle;
		// both have that first character removed, while every other line is shown as written.
		string[] lines = file.text.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);
		int i = 0;

		foreach (string line in lines)
		{
			Label label = new Label("CreditsListLabel" + (i++));
			label.SetAnchors(new Widget.Anchors(true, true, false, true));
			label.SetLeftOffset(cropWithOffset);
			label.SetStretchMode(Widget.StretchMode.Horizontal);
			bool isTitle = line.StartsWith("@");
			bool isSubTitle = line.StartsWith("#");

			if (MobileUtils.IsTablet())
			{
				if (isTitle)
				{
					label.SetStyle(styleTitle);
					label.SetHeight(45);
					label.SetText(line.Substring(1));
					label.SetTopOffset(lastTop);
					// lastTop advances by the label's pixel height converted to relative units,
					// plus a gap. If the height is 90 pixels and f is 0.5, the next label starts
					// 47 units lower. Subtitles also add a gap above themselves.
					lastTop += label.GetHeightInPixels() * f + 2;
				}
				
				else if (isSubTitle)
				{
					label.SetStyle(styleSubTitle);
					label.SetHeight(32);
					label.SetText(line.Substring(1));
					lastTop += 10;
					label.SetTopOffset(lastTop);
					lastTop += label.GetHeightInPixels() * f + 4;
				}
				
				else
				{
					label.SetStyle(styleLabel);
					label.SetHeight(26);
					label.SetText(line);
					label.SetTopOffset(lastTop);
					lastTop += label.GetHeightInPixels() * f + 10;
				}
			}

			else
			{
				if (isTitle)
				{
					label.SetStyle(styleTitle);
					label.SetHeight(90);
					label.SetText(line.Substring(1));
					label.SetTopOffset(lastTop);
					lastTop += label.GetHeightInPixels() * f + 4;
				}
				
				else if (isSubTitle)
				{
					label.SetStyle(styleSubTitle);
					label.SetHeight(64);
					label.SetText(line.Substring(1));
					lastTop += 20;
					label.SetTopOffset(lastTop);
					lastTop += label.GetHeightInPixels() * f + 8;
				}
				
				else
				{
					label.SetStyle(styleLabel);
					label.SetHeight(52);
					label.SetText(line);
					label.SetTopOffset(lastTop);
					lastTop += label.GetHeightInPixels() * f + 20;
				}
			}
			

			listGroup.Add(label);

		}

		// Adds one extra label line of padding after the last entry, so that the list scrolls
		// fully off the screen.
		lastTop += styleLabel.CalcHeight(new GUIContent("ABC"), width);

		listGroup.SetHeight(lastTop);

		// The list starts just below the uncropped screen area and animates its top offset to
		// -lastTop. This moves its bottom edge up to the top.
		listGroup.SetTopOffset((GUIManager.GetScreenHeight() - CropMarkEffect.Instance.GetCropHeight()) * f);
		Widget.Offsets offsets = listGroup.GetOffsets();
		Widget.Offsets finalOffsets = new Widget.Offsets(offsets);

		finalOffsets.Top.Value = -lastTop;

		listGroup.SetWidgetAnimation(new OffsetsAnimation(offsets, finalOffsets, 60), null);

		// The credits group is sent to the back after the list, so its dark backdrop ends up
		// behind the list, and the logo is then brought to the front.
		GUIManager.SharedInstance.SendToBack(listGroup);

		creditsGroup.SetWidgetAnimation(new FadeInAnimation(4), null);
		GUIManager.SharedInstance.SendToBack(creditsGroup);

		GUIManager.SharedInstance.BringToFront(evvetiaLogoGroup);
		evvetiaLogoGroup.SetWidgetAnimation(new FadeInAnimation(0.3f, 60), null);

		timer = new Timer(OnTimeout, 64);
		timer.Schedule();
	}

	void Update()
	{
		time += Time.deltaTime;

		// Only the first input counts. It fades the logo in immediately and replaces the 64-second
		// timer with a four-second one.
		if (time < 60)
		{
			if (Input.touchCount > 0 || Input.anyKeyDown)
			{
				if (!canceled)
				{
					canceled = true;
					evvetiaLogoGroup.SetWidgetAnimation(new FadeInAnimation(0.3f), null);
					timer.Stop();
					timer = new Timer(OnTimeout, 4);
					timer.Schedule();
				}
			}
		}
	}

	void OnDestroy()
	{
		// The logo group was created by Credits but is detached here along with this screen's own
		// groups.
		evvetiaLogoGroup.Detach();
		creditsGroup.Detach();
		listGroup.Detach();

		timer = null;
	}

	void OnTimeout(Timer timer)
	{
		// Achievement 29 is set to 100 only the first time. That same time, achievement 24 also
		// gains 3.45 progress.
		if (!Singleton<AchievementManager>.Instance.IsAchieved(29))
		{
			Singleton<AchievementManager>.Instance.SetProgress(29, 100);
			Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
		}

		SceneUtils.LoadScene("_Garage", QualityManager.Place.Garage);
	}
}
