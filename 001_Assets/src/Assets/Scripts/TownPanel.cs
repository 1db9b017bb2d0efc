/*
 * Shows one town as a panel whose layout comes from a JSON file through GUIBinder.BindUi; the code
 * relies on that binding to assign the quests, playButton, image and title fields. The town's
 * quests, read from QuestDAO, fill the list as QuestListItem rows, and the town's enabled flag
 * decides the image tint and whether the play button is shown. Touch and drag handlers pass events
 * up to the parent widget. Play stores the town in SessionManager and loads the town's scene.
 */
using RenreTo.GUI;
using RenreTo.Gestures;
using System.Collections.Generic;
using UnityEngine;

public class TownPanel : Group
{
	/// <summary>
	/// One quest row: the icon, a title localized from the quest type, a rewards line, and a
	/// completion icon when the quest's State is 2.
	/// </summary>
	public class QuestListItem : ListItem
	{
		private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUIFinal/Skin:Scroll");
		protected override void SelectionChange(bool selected) {}
		
		/// <summary>
		/// Fits the row to its new parent, minus 1.1 times the scroll bar's fixed width; a parent
		/// 600 wide with a 20 wide bar gives 578. Detaching with null leaves the width as it was.
		/// </summary>
		public override void SetParent(Widget widget)
		{
			base.SetParent(widget);
			if (widget != null)
			{
				this.SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f);
			}
		}
		
		public QuestListItem(string name, Quest quest, bool isLast) : base(name)
		{
			Group group = new Group(name + "Group");
			group.SetAnchors(new Widget.Anchors(true, true, false, true));
			group.SetWidth(570f);
			group.SetHeight(79.8f);
			group.SetStretchMode(Widget.StretchMode.BOTH);
			group.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:Black75"));
			
			Image icon = new Image("Icon", quest.Icon);
			icon.SetAnchors(new Widget.Anchors(true, true, true, false));
			icon.SetLeftOffset(7f);
			icon.SetWidth(64f);
			icon.SetHeight(64f);
			icon.SetStretchMode(Widget.StretchMode.BOTH);
			
			// The title is a localization key built from the quest type, in the form
			// @{FreeRoaming.TownPanel.Quest.<Type>}.
			Label title = new Label("Title", "@{FreeRoaming.TownPanel.Quest." + quest.Type + "}");
			title.SetAnchors(new Widget.Anchors(true, true, false, false));
			title.SetTopOffset(1f);
			title.SetLeftOffset(78f);
			title.SetWrapContentWidth(true);
			title.SetWrapContentHeight(true);
			title.SetStretchMode(Widget.StretchMode.BOTH);
			title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:StoreItemPanelDescriptionLabel"));
			
			// A reward of 50 and 10 xp gives "Rewards   # 50 + 10XP".
			Label info = new Label("Rewards", "Rewards" + "   " + "# " + quest.Reward + " + " + quest.Xp + "XP");
			info.SetAnchors(new Widget.Anchors(false, true, true, false));
			info.SetBottomOffset(-3f);
			info.SetLeftOffset(78f);
			info.SetWrapContentWidth(true);
			info.SetWrapContentHeight(true);
			info.SetStretchMode(Widget.StretchMode.BOTH);
			info.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:StoreItemPanelPriceLabel"));
			info.GetStyle().padding.left = 0;
			info.GetStyle().alignment = TextAnchor.LowerLeft;
			
			if (quest.State == 2)
			{
				Image completeIcon = new Image("CompleteIcon", "GuiFinal/Quest/QuestComplete");
				completeIcon.SetAnchors(new Widget.Anchors(true, false, true, true));
				completeIcon.SetRightOffset(7f);
				completeIcon.SetWidth(64f);
				completeIcon.SetHeight(64f);
				completeIcon.SetStretchMode(Widget.StretchMode.BOTH);
				group.Add(completeIcon);
			}
			
			group.Add(icon);
			group.Add(title);
			group.Add(info);
			
			this.Add(group);
			
			base.CellSpacing = 8;
			
			SetItemHeight(79.8f, isLast);
			
			this.SetStretchMode(Widget.StretchMode.BOTH);
		}
	}
	
	private Town town;
	private List quests;
	private Button playButton;
	private Image image;
	private Label title;
	
	public TownPanel(Town town) : base("Town_" + town.Id, new GUIContent())
	{
		this.town = town;
		
		// The bound layout root also supplies the panel's own width and height.
		Container root = GUIBinder.BindUi(this, "GUI/Json/Interface/TownPanel");
		
		title.SetText(town.Name);
		this.SetWidth(root.GetWidth());
		this.SetHeight(root.GetHeight());
		this.SetAnchors(new Widget.Anchors(true, true, true, false));
		this.Add(root);
		
		// The list is emptied before this town's quests are added.
		quests.RemoveAll();
		List<Quest> qs = new QuestDAO().GetQuestsByTown(town.Id);
		for (int i = 0; i < qs.Count; i++)
		{
			// Rows are named Quest_0, Quest_1 and so on, and only the final index is flagged as
			// last.
			quests.AddItem(new QuestListItem("Quest_" + i, qs[i], i == qs.Count - 1));
		}

		// A disabled town is tinted pink, and its play button is left as the layout set it.
		if (town.Enabled)
		{
			image.SetColor(Color.white);
			playButton.SetVisibility(Visibility.VISIBLE);
		}
		else
		{
			image.SetColor(Constants.COLOR_PINKGUM);
		}
	}

	/// <summary>
	/// Passes the event to the parent, so a drag or touch that starts on the panel is handled by
	/// the widget that contains it.
	/// </summary>
	private void OnPanelDrag(DragEvent e)
	{
		if (parent != null)
		{
			parent.PerformDrag(e);
		}
	}
	
	private void OnPanelTouchBegan(TouchBeganEvent e)
	{
		if (parent != null)
		{
			parent.PerformTouchBegan(e);
		}
	}
	
	private void OnPanelTouchEnded(TouchEndedEvent e)
	{
		if (parent != null)
		{
			parent.PerformTouchEnded(e);
		}
	}
	
	/// <summary>
	/// Shrinks the button to 100 while it is pressed; TouchEnded sets it back to 128.
	/// </summary>
	private void OnPlayTouchBegan(TouchBeganEvent e)
	{
		playButton.SetSize(100f, 100f);
	}
	
	private void OnPlayTouchEnded(TouchEndedEvent e)
	{
		playButton.SetSize(128f, 128f);
	}
	
	private void OnPlayClicked(Widget source)
	{
		Play();
	}

	private void Play()
	{
	    // The town is stored in the session before the scene load begins.
	    SessionManager.Instance.Set(Constants.TOWN, town);
		SceneUtils.LoadScene(town.Scene, QualityManager.Place.Track, string.Empty);
	}
}
