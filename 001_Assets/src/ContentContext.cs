/*
 * Resolves the widgets of one content area a single time and hands them out through getters. The
 * area holds a main screen and sub-screens for multiplayer connection, race settings and lobby
 * host, async challenge settings and vehicle, store, share, options, rush and free roaming. The
 * constructor passes the root group and listener to StateContext. For each sub-screen it finds the
 * root under an "XInclude/X" path, then finds the children relative to parents it has already
 * stored. Every field is private and written only in the constructor, so each getter returns the
 * same object for the whole life of the context. Callers attach behavior to the returned widgets;
 * this class handles no input itself.
 */
using System.Collections.Generic;
using UnityEngine;
using RenreTo.GUI;

/// <summary>
/// A StateContext that caches widget references by path; it adds no state beyond those references
/// and no methods besides the constructor and the getters.
/// </summary>
public class ContentContext : StateContext
{
	/// <summary>
	/// The root group passed to the constructor, kept as it is; it is the same object the base
	/// constructor receives.
	/// </summary>
	private Group contents;
	private Group mainContents;
	private Group playerPanel;
	private Image playerIcon;
	/// <summary>
	/// The name is capitalized, unlike its neighbours; GetPlayerName is the only member that reads
	/// it.
	/// </summary>
	private Label PlayerName;
	private Button nextVehicle;
	private Button prevVehicle;
	/// <summary>
	/// Found under mainContents like the other main-screen widgets, but it is then detached and
	/// re-attached in the constructor before any getter can return it.
	/// </summary>
	private SocialPanel socialPanel;

	//MultiplayerConnectionsModesContents
	private Group multiplayerConnectionsModesContents;
	/// <summary>
	/// Each field in this block hangs off multiplayerConnectionsModesContents, either directly or
	/// through multiplayerConnectionModesPanel; the create and join entries are typed as Group, not
	/// Button.
	/// </summary>
	private Label multiplayerConnectionModesTitle;
	private Group multiplayerConnectionModesPanel;
	private Label multiplayerConnectionModesPanelTitle;
	private Group multiplayerConnectionModesPanelIcon;
	private Group multiplayerConnectionModesPanelCreateNetworkGameButton;
	private Group multiplayerConnectionModesPanelJoinNetworkGameButton;

	//MultiplayerRaceSettingsContents
	private Group multiplayerRaceSettingsContents;
	/// <summary>
	/// The race settings screen has three sibling panels (track selector, pink slips, bet cash),
	/// each with its own Title label. Only the track selector has mode toggles.
	/// </summary>
	private Label multiplayerRaceSettingsTitle;
	private Group multiplayerRaceSettingsPanels;
	private Group multiplayerRaceSettingsTrackSelectorPanel;
	private Group multiplayerRaceSettingsPinkSlipsPanel;
	private Group multiplayerRaceSettingsBetCashPanel;
	private Label multiplayerRaceSettingsTrackSelectorPanelTitle;
	private Label multiplayerRaceSettingsPinkSlipsPanelTitle;
	private Label multiplayerRaceSettingsBetCashPanelTitle;
	private Image multiplayerRaceSettingsTrackSelectorPanelIcon;
	private Image multiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton;
	private Toggle multiplayerRaceSettingsTrackSelectorPanelSimpleRaceMode;
	private Toggle multiplayerRaceSettingsTrackSelectorPanelEliminationMode;
	private Image multiplayerRaceSettingsTrackSelectorPanelNextRaceButton;
	private Group multiplayerRaceSettingsPinkSlipsPanelIcon;
	private Label multiplayerRaceSettingsPinkSlipsPanelYesButton;
	private Label multiplayerRaceSettingsPinkSlipsPanelNoButton;
	private Group multiplayerRaceSettingsBetCashPanelIcon;
	private Label multiplayerRaceSettingsBetCashPanelMoney;
	private Group multiplayerRaceSettingsBetCashPanelLessMoneyButton;
	private Group multiplayerRaceSettingsBetCashPanelMoreMoneyButton;

	//MultiplayerLobbyHostContents
	private Group multiplayerLobbyHostContents;
	/// <summary>
	/// The lobby host screen reuses the three-panel layout but keeps only read-only labels (mode,
	/// yes/no, bet), with no titles for the pink slips or bet cash panels and no buttons.
	/// </summary>
	private Label multiplayerLobbyHostTitle;
	private Group multiplayerLobbyHostPanels;
	private Group multiplayerLobbyHostTrackSelectorPanel;
	private Group multiplayerLobbyHostPinkSlipsPanel;
	private Group multiplayerLobbyHostBetCashPanel;
	private Label multiplayerLobbyHostTrackSelectorPanelTitle;
	private Image multiplayerLobbyHostTrackSelectorPanelIcon;
	private Label multiplayerLobbyHostTrackSelectorPanelMode;
	private Label multiplayerLobbyHostPinkSlipsPanelYesOrNo;
	private Label multiplayerLobbyHostBetCashPanelBet;

	//AsyncChallengeSettingsContents
	private Group asyncChallengeSettingsContents;
	/// <summary>
	/// These mirror the multiplayer race settings fields one for one, except that there are no
	/// SimpleRaceMode or EliminationMode toggles.
	/// </summary>
	private Label asyncChallengeSettingsTitle;
	private Group asyncChallengeSettingsPanels;
	private Group asyncChallengeSettingsTrackSelectorPanel;
	private Group asyncChallengeSettingsPinkSlipsPanel;
	private Group asyncChallengeSettingsBetCashPanel;
	private Label asyncChallengeSettingsTrackSelectorPanelTitle;
	private Label asyncChallengeSettingsPinkSlipsPanelTitle;
	private Label asyncChallengeSettingsBetCashPanelTitle;
	private Image asyncChallengeSettingsTrackSelectorPanelIcon;
	private Image asyncChallengeSettingsTrackSelectorPanelPreviousRaceButton;
	private Image asyncChallengeSettingsTrackSelectorPanelNextRaceButton;
	private Group asyncChallengeSettingsPinkSlipsPanelIcon;
	private Label asyncChallengeSettingsPinkSlipsPanelYesButton;
	private Label asyncChallengeSettingsPinkSlipsPanelNoButton;
	private Group asyncChallengeSettingsBetCashPanelIcon;
	private Label asyncChallengeSettingsBetCashPanelMoney;
	private Group asyncChallengeSettingsBetCashPanelLessMoneyButton;
	private Group asyncChallengeSettingsBetCashPanelMoreMoneyButton;

	//AsyncChallengeVehicleContents
	private Group asyncChallengeVehicleContents;
	private Label asyncChallengeVehicleTitle;

	//StoreContents.
	private Group storeContents;
	private Label storeTitle;
	private Group storeItems;
	private PageIndicator storePageIndicator;

	//ShareContents.
	private Group shareContents;
	private Label shareTitle;
	private Group sharePlatformPanel;
	private Image sharePlatformIcon;
	private Label sharePlatformText;
	/// <summary>
	/// List here is a non-generic GUI type; System.Collections.Generic only supplies the generic
	/// List&lt;T&gt;, which cannot be named without a type argument.
	/// </summary>
	private List shareFeaturesList;
	private Toggle shareLogInOutButton;
	private Button shareInviteButton;
	private Button shareChallengeButton;
	private List shareFriendsList;
	private List shareAchievementsList;
	private List shareScoresList;
	private List shareChallengesList;

	//OptionsContents
	private Group optionsContents;
	/// <summary>
	/// The options screen splits into two sub-groups under optionsPanels, MiscPanels and
	/// ControlsPanels, plus a page indicator that sits on optionsContents itself.
	/// </summary>
	private Label optionsTitle;
	private Group optionsPanels;
	private Group optionsMiscPanels;
	private Group optionsControlsPanels;
	private PageIndicator optionsPageIndicator;
	private Slider optionsMusicSlider;
	private Image optionsMusicSliderFw;
	private Slider optionsFxSlider;
	private Image optionsFxSliderFw;
	private Toggle optionsSpeedKMPH;
	private Toggle optionsSpeedMPH;
	private Toggle optionsBackMode;
	private Toggle optionsAsphaltMode;
	private Toggle optionsLanguageSpanish;
	private Toggle optionsLanguagePortuguese;
	private Toggle optionsLanguageItalian;
	private Toggle optionsLanguageGerman;
	private Toggle optionsLanguageKorean;
	private Toggle optionsLanguageJapanese;
	private Toggle optionsLanguageFrench;
	private Toggle optionsLanguageChinese;
	private Toggle optionsLanguageEnglish;
	private Toggle optionsLanguageVietnamese;
	private Button optionsControlsPanelsFilter;
	private Toggle optionsTiltToSteerMode;
	private Toggle optionsTiltAndIconsMode;
	private Toggle optionsOnScreenControlsMode;
	private Toggle optionsTapToSteerMode;

	//RushContents.
	private Group rushContents;
	private Label rushTitle;
	private Group rushRaces;
	private PageIndicator rushPageIndicator;

	//FreeRoamingContents.
	private Group freeRoamingContents;
	/// <summary>
	/// Free roaming has no title label, unlike the store and rush sections, which share its
	/// items-plus-PageIndicator layout.
	/// </summary>
	private Group freeRoamingTowns;
	private PageIndicator freeRoamingPageIndicator;

	/// <summary>
	/// All lookups run here, in order, so a path that is wrong or renamed in the layout shows up
	/// when the context is built, not later when a getter is called. Within each section the parent
	/// field must be assigned before its children, because the child lookups read that field.
	/// </summary>
	public ContentContext(Group group, IStateListener listener)
		: base(group, listener)
	{
		// Stored only so GetContents can return it; the lookups below use the parameter directly.
		contents = group;

		//Retrieve main contents
		mainContents = group.Get<Group>("MainContentsInclude/MainContents");
		// The main screen root lives one level down inside an include group; every other
		// main-screen lookup is relative to this result.
		playerPanel = mainContents.Get<Group>("PlayerPanel");
		playerIcon = playerPanel.Get<Image>("PlayerIcon");
		PlayerName = playerPanel.Get<Label>("PlayerName");
		nextVehicle = mainContents.Get<Button>("NextVehicle");
		prevVehicle = mainContents.Get<Button>("PrevVehicle");
		socialPanel = mainContents.Get<SocialPanel>("SocialPanel");
		// Detach is called and then Attach, in that order, right after the lookup and only once
		// per context; keep the pair together and ahead of any code that hands out socialPanel.
		socialPanel.Detach();
		socialPanel.Attach();

		//Retrieve MultiplayerConnectionModesContents.
		multiplayerConnectionsModesContents = group.Get<Group>("MultiplayerConnectionModesContentsInclude/MultiplayerConnectionModesContents");
		multiplayerConnectionModesTitle = multiplayerConnectionsModesContents.Get<Label>("Title");
		multiplayerConnectionModesPanel = multiplayerConnectionsModesContents.Get<Group>("ConnectionPanel");
		multiplayerConnectionModesPanelTitle = multiplayerConnectionModesPanel.Get<Label>("Title");
		// These three share the "ConnectionModes/" prefix under the panel; if that intermediate
		// group is renamed, all three lookups must change together.
		multiplayerConnectionModesPanelIcon = multiplayerConnectionModesPanel.Get<Group>("ConnectionModes/Icon");
		multiplayerConnectionModesPanelCreateNetworkGameButton = multiplayerConnectionModesPanel.Get<Group>("ConnectionModes/CreateNetworkGame");
		multiplayerConnectionModesPanelJoinNetworkGameButton = multiplayerConnectionModesPanel.Get<Group>("ConnectionModes/JoinNetworkGame");

		//Retrieve MultiplayerRaceSettingsContents.
		multiplayerRaceSettingsContents = group.Get<Group>("MultiplayerRaceSettingsContentsInclude/MultiplayerRaceSettingsContents");
		multiplayerRaceSettingsTitle = multiplayerRaceSettingsContents.Get<Label>("Title");
		// RaceSettingsPanels is the shared parent of the three panels below; the async challenge
		// section looks up the same child name under its own root.
		multiplayerRaceSettingsPanels = multiplayerRaceSettingsContents.Get<Group>("RaceSettingsPanels");
		multiplayerRaceSettingsTrackSelectorPanel = multiplayerRaceSettingsPanels.Get<Group>("TrackSelectorPanel");
		multiplayerRaceSettingsPinkSlipsPanel = multiplayerRaceSettingsPanels.Get<Group>("PinkSlipsPanel");
		multiplayerRaceSettingsBetCashPanel = multiplayerRaceSettingsPanels.Get<Group>("BetCashPanel");
		multiplayerRaceSettingsTrackSelectorPanelTitle = multiplayerRaceSettingsTrackSelectorPanel.Get<Label>("Title");
		multiplayerRaceSettingsPinkSlipsPanelTitle = multiplayerRaceSettingsPinkSlipsPanel.Get<Label>("Title");
		multiplayerRaceSettingsBetCashPanelTitle = multiplayerRaceSettingsBetCashPanel.Get<Label>("Title");
		// Track selector children sit under "TrackSelector/"; the previous and next buttons add
		// one more level (PreviousRace/, NextRace/) and are typed Image, not Button.
		multiplayerRaceSettingsTrackSelectorPanelIcon = multiplayerRaceSettingsTrackSelectorPanel.Get<Image>("TrackSelector/Icon");
		multiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton = multiplayerRaceSettingsTrackSelectorPanel.Get<Image>("TrackSelector/PreviousRace/PreviousRaceButton");
		// The two mode toggles share the "TrackSelector/Modes/" parent; this section has them, the
		// async challenge section does not.
		multiplayerRaceSettingsTrackSelectorPanelSimpleRaceMode = multiplayerRaceSettingsTrackSelectorPanel.Get<Toggle>("TrackSelector/Modes/SimpleRaceMode");
		multiplayerRaceSettingsTrackSelectorPanelEliminationMode = multiplayerRaceSettingsTrackSelectorPanel.Get<Toggle>("TrackSelector/Modes/EliminationMode");
		multiplayerRaceSettingsTrackSelectorPanelNextRaceButton = multiplayerRaceSettingsTrackSelectorPanel.Get<Image>("TrackSelector/NextRace/NextRaceButton");
		multiplayerRaceSettingsPinkSlipsPanelIcon = multiplayerRaceSettingsPinkSlipsPanel.Get<Group>("PinkSlips/Icon");
		// The yes and no choices are fetched as Label, not Button or Toggle, so whatever makes
		// them clickable has to be wired by the caller.
		multiplayerRaceSettingsPinkSlipsPanelYesButton = multiplayerRaceSettingsPinkSlipsPanel.Get<Label>("PinkSlips/YesButton");
		multiplayerRaceSettingsPinkSlipsPanelNoButton = multiplayerRaceSettingsPinkSlipsPanel.Get<Label>("PinkSlips/NoButton");
		multiplayerRaceSettingsBetCashPanelIcon = multiplayerRaceSettingsBetCashPanel.Get<Group>("BetCash/Icon");
		multiplayerRaceSettingsBetCashPanelMoney = multiplayerRaceSettingsBetCashPanelIcon.Get<Label>("Money");
		multiplayerRaceSettingsBetCashPanelLessMoneyButton = multiplayerRaceSettingsBetCashPanel.Get<Group>("BetCash/LessMoney");
		multiplayerRaceSettingsBetCashPanelMoreMoneyButton = multiplayerRaceSettingsBetCashPanel.Get<Group>("BetCash/MoreMoney");

		//Retrieve MultiplayerLobbyHostContents.
		multiplayerLobbyHostContents = group.Get<Group>("MultiplayerLobbyHostContentsInclude/MultiplayerLobbyHostContents");
		multiplayerLobbyHostTitle = multiplayerLobbyHostContents.Get<Label>("Title");
		multiplayerLobbyHostPanels = multiplayerLobbyHostContents.Get<Group>("LobbyHostPanels");
		multiplayerLobbyHostTrackSelectorPanel = multiplayerLobbyHostPanels.Get<Group>("TrackSelectorPanel");
		multiplayerLobbyHostPinkSlipsPanel = multiplayerLobbyHostPanels.Get<Group>("PinkSlipsPanel");
		multiplayerLobbyHostBetCashPanel = multiplayerLobbyHostPanels.Get<Group>("BetCashPanel");
		multiplayerLobbyHostTrackSelectorPanelTitle = multiplayerLobbyHostTrackSelectorPanel.Get<Label>("Title");
		multiplayerLobbyHostTrackSelectorPanelIcon = multiplayerLobbyHostTrackSelectorPanel.Get<Image>("TrackSelector/Icon");
		// The mode is shown as text here, where race settings offers toggles; a single Label
		// replaces the SimpleRaceMode/EliminationMode pair.
		multiplayerLobbyHostTrackSelectorPanelMode = multiplayerLobbyHostTrackSelectorPanel.Get<Label>("TrackSelector/Mode");
		// One label covers both answers, where race settings has separate yes and no labels.
		multiplayerLobbyHostPinkSlipsPanelYesOrNo = multiplayerLobbyHostPinkSlipsPanel.Get<Label>("PinkSlips/YesOrNo");
		multiplayerLobbyHostBetCashPanelBet = multiplayerLobbyHostBetCashPanel.Get<Label>("BetCash/Bet");

		//Retrieve AsyncChallengeSettingsContents.
		asyncChallengeSettingsContents = group.Get<Group>("AsyncChallengeSettingsContentsInclude/AsyncChallengeSettingsContents");
		asyncChallengeSettingsTitle = asyncChallengeSettingsContents.Get<Label>("Title");
		asyncChallengeSettingsPanels = asyncChallengeSettingsContents.Get<Group>("RaceSettingsPanels");
		asyncChallengeSettingsTrackSelectorPanel = asyncChallengeSettingsPanels.Get<Group>("TrackSelectorPanel");
		asyncChallengeSettingsPinkSlipsPanel = asyncChallengeSettingsPanels.Get<Group>("PinkSlipsPanel");
		asyncChallengeSettingsBetCashPanel = asyncChallengeSettingsPanels.Get<Group>("BetCashPanel");
		asyncChallengeSettingsTrackSelectorPanelTitle = asyncChallengeSettingsTrackSelectorPanel.Get<Label>("Title");
		asyncChallengeSettingsPinkSlipsPanelTitle = asyncChallengeSettingsPinkSlipsPanel.Get<Label>("Title");
		asyncChallengeSettingsBetCashPanelTitle = asyncChallengeSettingsBetCashPanel.Get<Label>("Title");
		asyncChallengeSettingsTrackSelectorPanelIcon = asyncChallengeSettingsTrackSelectorPanel.Get<Image>("TrackSelector/Icon");
		asyncChallengeSettingsTrackSelectorPanelPreviousRaceButton = asyncChallengeSettingsTrackSelectorPanel.Get<Image>("TrackSelector/PreviousRace/PreviousRaceButton");
		asyncChallengeSettingsTrackSelectorPanelNextRaceButton = asyncChallengeSettingsTrackSelectorPanel.Get<Image>("TrackSelector/NextRace/NextRaceButton");
		asyncChallengeSettingsPinkSlipsPanelIcon = asyncChallengeSettingsPinkSlipsPanel.Get<Group>("PinkSlips/Icon");
		asyncChallengeSettingsPinkSlipsPanelYesButton = asyncChallengeSettingsPinkSlipsPanel.Get<Label>("PinkSlips/YesButton");
		asyncChallengeSettingsPinkSlipsPanelNoButton = asyncChallengeSettingsPinkSlipsPanel.Get<Label>("PinkSlips/NoButton");
		asyncChallengeSettingsBetCashPanelIcon = asyncChallengeSettingsBetCashPanel.Get<Group>("BetCash/Icon");
		asyncChallengeSettingsBetCashPanelMoney = asyncChallengeSettingsBetCashPanelIcon.Get<Label>("Money");
		asyncChallengeSettingsBetCashPanelLessMoneyButton = asyncChallengeSettingsBetCashPanel.Get<Group>("BetCash/LessMoney");
		asyncChallengeSettingsBetCashPanelMoreMoneyButton = asyncChallengeSettingsBetCashPanel.Get<Group>("BetCash/MoreMoney");

		//Retrieve AsyncChallengeVehicleContents.
		asyncChallengeVehicleContents = group.Get<Group>("AsyncChallengeVehicleContentsInclude/AsyncChallengeVehicleContents");
		// The vehicle section resolves only its root and a title; nothing else is cached for it.
		asyncChallengeVehicleTitle = asyncChallengeVehicleContents.Get<Label>("Title");

		//Retrieve StoreContents.
		storeContents = group.Get<Group>("StoreContentsInclude/StoreContents");
		storeTitle = storeContents.Get<Label>("Title");
		// Items is kept as a plain Group; entries and paging are left to callers together with
		// storePageIndicator.
		storeItems = storeContents.Get<Group>("Items");
		storePageIndicator = storeContents.Get<PageIndicator>("PageIndicator");

		//Retrieve ShareContents.
		shareContents = group.Get<Group>("ShareContentsInclude/ShareContents");
		shareTitle = shareContents.Get<Label>("Title");
		sharePlatformPanel = shareContents.Get<Group>("PlatformPanel");
		// Icon and Text share the "Title/" prefix inside PlatformPanel; that Title is a group
		// here, not a Label as in the other sections.
		sharePlatformIcon = sharePlatformPanel.Get<Image>("Title/Icon");
		sharePlatformText = sharePlatformPanel.Get<Label>("Title/Text");
		// Share lookups are grouped by the three feature panels: FeaturesPanel1 holds the features
		// list, FeaturesPanel2 the log-in toggle and the invite and challenge buttons,
		// FeaturesPanel3 four lists.
		shareFeaturesList = sharePlatformPanel.Get<List>("FeaturesPanel1/FeaturesList");
		// Log in/out is a Toggle, so one control carries both states, while invite and challenge
		// are plain Buttons.
		shareLogInOutButton = sharePlatformPanel.Get<Toggle>("FeaturesPanel2/LogInOut");
		shareInviteButton = sharePlatformPanel.Get<Button>("FeaturesPanel2/Invite");
		shareChallengeButton = sharePlatformPanel.Get<Button>("FeaturesPanel2/Challenge");
		// These four lists sit side by side under FeaturesPanel3; each getter returns its own list
		// object.
		shareFriendsList = sharePlatformPanel.Get<List>("FeaturesPanel3/FriendsList");
		shareAchievementsList = sharePlatformPanel.Get<List>("FeaturesPanel3/AchievementsList");
		shareScoresList = sharePlatformPanel.Get<List>("FeaturesPanel3/ScoresList");
		shareChallengesList = sharePlatformPanel.Get<List>("FeaturesPanel3/ChallengesList");

		//Retrieve OptionsContents.
		optionsContents = group.Get<Group>("OptionsContentsInclude/OptionsContents");
		optionsTitle = optionsContents.Get<Label>("Title");
		optionsPanels = optionsContents.Get<Group>("Panels");
		optionsMiscPanels = optionsPanels.Get<Group>("MiscPanels");
		// Music and effects each have a Slider plus a companion Image ("Fw") at the same level
		// under "MusicPanel/Controls/"; each pair is cached separately.
		optionsMusicSlider = optionsMiscPanels.Get<Slider>("MusicPanel/Controls/MusicSlider");
		optionsMusicSliderFw = optionsMiscPanels.Get<Image>("MusicPanel/Controls/MusicSliderFw");
		optionsFxSlider = optionsMiscPanels.Get<Slider>("MusicPanel/Controls/FxSlider");
		optionsFxSliderFw = optionsMiscPanels.Get<Image>("MusicPanel/Controls/FxSliderFw");
		// KMPH and MPH share the "SpeedControlsToggleGroup" parent, just as the camera modes share
		// "CameraModeToggleGroup" below.
		optionsSpeedKMPH = optionsMiscPanels.Get<Toggle>("SpeedPanel/Controls/SpeedControlsToggleGroup/KMPH");
		optionsSpeedMPH = optionsMiscPanels.Get<Toggle>("SpeedPanel/Controls/SpeedControlsToggleGroup/MPH");
		optionsBackMode = optionsMiscPanels.Get<Toggle>("CameraPanel/Controls/CameraModeToggleGroup/BackMode");
		optionsAsphaltMode = optionsMiscPanels.Get<Toggle>("CameraPanel/Controls/CameraModeToggleGroup/AsphaltMode");
		// The ten language toggles all sit under
		// "LanguagePanel/Controls/OptionsLanguagesToggleGroup/"; adding a language needs a field,
		// a lookup here and a getter.
		optionsLanguageSpanish = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/Spanish");
		optionsLanguagePortuguese = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/Portuguese");
		optionsLanguageItalian = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/Italian");
		optionsLanguageGerman = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/German");
		optionsLanguageKorean = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/Korean");
		optionsLanguageJapanese = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/Japanese");
		optionsLanguageFrench = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/French");
		optionsLanguageChinese = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/Chinese");
		optionsLanguageEnglish = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/English");
		optionsLanguageVietnamese = optionsMiscPanels.Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/Vietnamese");
		// Assigned here, after the misc lookups, and read immediately by the next five lines; it
		// must stay ahead of them.
		optionsControlsPanels = optionsPanels.Get<Group>("ControlsPanels");
		optionsControlsPanelsFilter = optionsControlsPanels.Get<Button>("ControlsPanelsFilter");
		// Each control scheme lives in its own "<Name>Panel/Controls/<Name>" path, so the four
		// lookups differ only in the scheme name.
		optionsTiltToSteerMode = optionsControlsPanels.Get<Toggle>("TiltToSteerModePanel/Controls/TiltToSteerMode");
		optionsTiltAndIconsMode = optionsControlsPanels.Get<Toggle>("TiltAndIconsModePanel/Controls/TiltAndIconsMode");
		optionsOnScreenControlsMode = optionsControlsPanels.Get<Toggle>("OnScreenControlsModePanel/Controls/OnScreenControlsMode");
		optionsTapToSteerMode = optionsControlsPanels.Get<Toggle>("TapToSteerModePanel/Controls/TapToSteerMode");
		// Resolved last in the options block but independent of the panel lookups, since its
		// parent is optionsContents.
		optionsPageIndicator = optionsContents.Get<PageIndicator>("PageIndicator");

		//Retrieve RushContents.
		rushContents = group.Get<Group>("RushContentsInclude/RushContents");
		// Rush uses the same Title, list group and PageIndicator layout as the store, with "Races"
		// in place of "Items".
		rushTitle = rushContents.Get<Label>("Title");
		rushRaces = rushContents.Get<Group>("Races");
		rushPageIndicator = rushContents.Get<PageIndicator>("PageIndicator");

		//Retrieve FreeRoamingContents.
		freeRoamingContents = group.Get<Group>("FreeRoamingContentsInclude/FreeRoamingContents");
		// Only Towns and PageIndicator are looked up; free roaming has no Title.
		freeRoamingTowns = freeRoamingContents.Get<Group>("Towns");
		freeRoamingPageIndicator = freeRoamingContents.Get<PageIndicator>("PageIndicator");
	}

	/// <summary>
	/// Returns the constructor's group argument itself, the root of every path resolved in the
	/// constructor.
	/// </summary>
	public Group GetContents()
	{
		return contents;
	}

	public Group GetMainContents()
	{
	    return mainContents;
	}

	public Group GetPlayerPanel()
	{
	    return playerPanel;
	}

    public Image GetPlayerIcon()
    {
	    return playerIcon;
    }

	/// <summary>
	/// Returns the PlayerName field unchanged; the getter name is the only place the usual casing
	/// appears.
	/// </summary>
	public Label GetPlayerName()
	{
	    return PlayerName;
	}

   	public Button GetNextVehicle()
	{
	    return nextVehicle;
	}

    public Button GetPrevVehicle()
	{
	    return prevVehicle;
	}

	/// <summary>
	/// Returns the panel after its Detach/Attach pair has run in the constructor.
	/// </summary>
	public SocialPanel GetSocialPanel(){
		return socialPanel;
	}
	
	//MultiplayerConnectionsModesContents
	public Group GetMultiplayerConnectionsModesContents()
	{
	    return multiplayerConnectionsModesContents;
	}

	/// <summary>
	/// The section's own title, as opposed to the panel title returned by
	/// GetMultiplayerConnectionModesPanelTitle.
	/// </summary>
	public Label GetMultiplayerConnectionModesTitle()
	{
	    return multiplayerConnectionModesTitle;
	}

	public Group GetMultiplayerConnectionModesPanel()
	{
	    return multiplayerConnectionModesPanel;
	}

	public Label GetMultiplayerConnectionModesPanelTitle()
	{
	    return multiplayerConnectionModesPanelTitle;
	}
	
	public Group GetMultiplayerConnectionModesPanelIcon()
	{
	    return multiplayerConnectionModesPanelIcon;
	}
	
	/// <summary>
	/// Returns a Group rather than a Button; callers must attach any press handling to the group.
	/// </summary>
	public Group GetMultiplayerConnectionModesPanelCreateNetworkGameButton()
	{
	    return multiplayerConnectionModesPanelCreateNetworkGameButton;
	}
	
	public Group GetMultiplayerConnectionModesPanelJoinNetworkGameButton()
	{
	    return multiplayerConnectionModesPanelJoinNetworkGameButton;
	}

	//MultiplayerRaceSettingsContents
	public Group GetMultiplayerRaceSettingsContents()
	{
	    return multiplayerRaceSettingsContents;
	}
	
	/// <summary>
	/// Each race-settings getter returns the reference cached by the constructor; none of them
	/// looks anything up again.
	/// </summary>
	public Label GetMultiplayerRaceSettingsTitle()
	{
	    return multiplayerRaceSettingsTitle;
	}
	
	public Group GetMultiplayerRaceSettingsPanels()
	{
	    return multiplayerRaceSettingsPanels;
	}
	
	public Group GetMultiplayerRaceSettingsTrackSelectorPanel()
	{
	    return multiplayerRaceSettingsTrackSelectorPanel;
	}
	
	public Group GetMultiplayerRaceSettingsPinkSlipsPanel()
	{
	    return multiplayerRaceSettingsPinkSlipsPanel;
	}
	
	public Group GetMultiplayerRaceSettingsBetCashPanel()
	{
	    return multiplayerRaceSettingsBetCashPanel;
	}
	
	public Label GetMultiplayerRaceSettingsTrackSelectorPanelTitle()
	{
	    return multiplayerRaceSettingsTrackSelectorPanelTitle;
	}
	
	public Label GetMultiplayerRaceSettingsPinkSlipsPanelTitle()
	{
	    return multiplayerRaceSettingsPinkSlipsPanelTitle;
	}
	
	public Label GetMultiplayerRaceSettingsBetCashPanelTitle()
	{
	    return multiplayerRaceSettingsBetCashPanelTitle;
	}
	
	public Image GetMultiplayerRaceSettingsTrackSelectorPanelIcon()
	{
	    return multiplayerRaceSettingsTrackSelectorPanelIcon;
	}
	
	public Image GetMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton()
	{
	    return multiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton;
	}
	
	/// <summary>
	/// This toggle and the elimination toggle exist only in the multiplayer race settings section.
	/// </summary>
	public Toggle GetMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceMode()
	{
	    return multiplayerRaceSettingsTrackSelectorPanelSimpleRaceMode;
	}
	
	public Toggle GetMultiplayerRaceSettingsTrackSelectorPanelEliminationMode()
	{
	    return multiplayerRaceSettingsTrackSelectorPanelEliminationMode;
	}
	
	public Image GetMultiplayerRaceSettingsTrackSelectorPanelNextRaceButton()
	{
	    return multiplayerRaceSettingsTrackSelectorPanelNextRaceButton;
	}
	
	public Group GetMultiplayerRaceSettingsPinkSlipsPanelIcon()
	{
	    return multiplayerRaceSettingsPinkSlipsPanelIcon;
	}
	
	public Label GetMultiplayerRaceSettingsPinkSlipsPanelYesButton()
	{
	    return multiplayerRaceSettingsPinkSlipsPanelYesButton;
	}
	
	public Label GetMultiplayerRaceSettingsPinkSlipsPanelNoButton()
	{
	    return multiplayerRaceSettingsPinkSlipsPanelNoButton;
	}
	
	public Group GetMultiplayerRaceSettingsBetCashPanelIcon()
	{
	    return multiplayerRaceSettingsBetCashPanelIcon;
	}
	
	/// <summary>
	/// The label found inside the bet cash icon group, not directly under the panel.
	/// </summary>
	public Label GetMultiplayerRaceSettingsBetCashPanelMoney()
	{
	    return multiplayerRaceSettingsBetCashPanelMoney;
	}
	
	public Group GetMultiplayerRaceSettingsBetCashPanelLessMoneyButton()
	{
	    return multiplayerRaceSettingsBetCashPanelLessMoneyButton;
	}
	
	public Group GetMultiplayerRaceSettingsBetCashPanelMoreMoneyButton()
	{
	    return multiplayerRaceSettingsBetCashPanelMoreMoneyButton;
	}
	
	//MultiplayerLobbyHostContents
	public Group GetMultiplayerLobbyHostContents()
	{
	    return multiplayerLobbyHostContents;
	}
	
	/// <summary>
	/// The lobby host getters expose display labels only; the screen has no editable controls
	/// cached here.
	/// </summary>
	public Label GetMultiplayerLobbyHostTitle()
	{
	    return multiplayerLobbyHostTitle;
	}
	
	public Group GetMultiplayerLobbyHostPanels()
	{
	    return multiplayerLobbyHostPanels;
	}
	
	public Group GetMultiplayerLobbyHostTrackSelectorPanel()
	{
	    return multiplayerLobbyHostTrackSelectorPanel;
	}
	
	public Group GetMultiplayerLobbyHostPinkSlipsPanel()
	{
	    return multiplayerLobbyHostPinkSlipsPanel;
	}
	
	public Group GetMultiplayerLobbyHostBetCashPanel()
	{
	    return multiplayerLobbyHostBetCashPanel;
	}
	
	public Label GetMultiplayerLobbyHostTrackSelectorPanelTitle()
	{
	    return multiplayerLobbyHostTrackSelectorPanelTitle;
	}
	
	public Image GetMultiplayerLobbyHostTrackSelectorPanelIcon()
	{
	    return multiplayerLobbyHostTrackSelectorPanelIcon;
	}
	
	public Label GetMultiplayerLobbyHostTrackSelectorPanelMode()
	{
	    return multiplayerLobbyHostTrackSelectorPanelMode;
	}
	
	/// <summary>
	/// One label for the pink slips answer, unlike the separate yes and no labels in the settings
	/// sections.
	/// </summary>
	public Label GetMultiplayerLobbyHostPinkSlipsPanelYesOrNo()
	{
	    return multiplayerLobbyHostPinkSlipsPanelYesOrNo;
	}
	
	public Label GetMultiplayerLobbyHostBetCashPanelBet()
	{
	    return multiplayerLobbyHostBetCashPanelBet;
	}

	//AsyncChallengeSettingsContents
	public Group GetAsyncChallengeSettingsContents()
	{
	    return asyncChallengeSettingsContents;
	}
	
	/// <summary>
	/// The async challenge getters parallel the multiplayer race settings getters, but there are no
	/// getters for mode toggles.
	/// </summary>
	public Label GetAsyncChallengeSettingsTitle()
	{
	    return asyncChallengeSettingsTitle;
	}
	
	public Group GetAsyncChallengeSettingsPanels()
	{
	    return asyncChallengeSettingsPanels;
	}
	
	public Group GetAsyncChallengeSettingsTrackSelectorPanel()
	{
	    return asyncChallengeSettingsTrackSelectorPanel;
	}
	
	public Group GetAsyncChallengeSettingsPinkSlipsPanel()
	{
	    return asyncChallengeSettingsPinkSlipsPanel;
	}
	
	public Group GetAsyncChallengeSettingsBetCashPanel()
	{
	    return asyncChallengeSettingsBetCashPanel;
	}
	
	public Label GetAsyncChallengeSettingsTrackSelectorPanelTitle()
	{
	    return asyncChallengeSettingsTrackSelectorPanelTitle;
	}
	
	public Label GetAsyncChallengeSettingsPinkSlipsPanelTitle()
	{
	    return asyncChallengeSettingsPinkSlipsPanelTitle;
	}
	
	public Label GetAsyncChallengeSettingsBetCashPanelTitle()
	{
	    return asyncChallengeSettingsBetCashPanelTitle;
	}
	
	public Image GetAsyncChallengeSettingsTrackSelectorPanelIcon()
	{
	    return asyncChallengeSettingsTrackSelectorPanelIcon;
	}
	
	public Image GetAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButton()
	{
	    return asyncChallengeSettingsTrackSelectorPanelPreviousRaceButton;
	}

	/// <summary>
	/// Returns an Image, like its previous-race counterpart; there is no Button type behind either.
	/// </summary>
	public Image GetAsyncChallengeSettingsTrackSelectorPanelNextRaceButton()
	{
	    return asyncChallengeSettingsTrackSelectorPanelNextRaceButton;
	}
	
	public Group GetAsyncChallengeSettingsPinkSlipsPanelIcon()
	{
	    return asyncChallengeSettingsPinkSlipsPanelIcon;
	}
	
	public Label GetAsyncChallengeSettingsPinkSlipsPanelYesButton()
	{
	    return asyncChallengeSettingsPinkSlipsPanelYesButton;
	}
	
	public Label GetAsyncChallengeSettingsPinkSlipsPanelNoButton()
	{
	    return asyncChallengeSettingsPinkSlipsPanelNoButton;
	}
	
	public Group GetAsyncChallengeSettingsBetCashPanelIcon()
	{
	    return asyncChallengeSettingsBetCashPanelIcon;
	}
	
	/// <summary>
	/// As in the multiplayer section, this label sits inside the bet cash icon group.
	/// </summary>
	public Label GetAsyncChallengeSettingsBetCashPanelMoney()
	{
	    return asyncChallengeSettingsBetCashPanelMoney;
	}
	
	public Group GetAsyncChallengeSettingsBetCashPanelLessMoneyButton()
	{
	    return asyncChallengeSettingsBetCashPanelLessMoneyButton;
	}
	
	public Group GetAsyncChallengeSettingsBetCashPanelMoreMoneyButton()
	{
	    return asyncChallengeSettingsBetCashPanelMoreMoneyButton;
	}

	//AsyncChallengeVehicleContents
	public Group GetAsyncChallengeVehicleContents()
	{
	    return asyncChallengeVehicleContents;
	}
	
	/// <summary>
	/// The only widget besides the root cached for the vehicle section.
	/// </summary>
	public Label GetAsyncChallengeVehicleTitle()
	{
	    return asyncChallengeVehicleTitle;
	}

	
	//StoreContents
	public Group GetStoreContents()
	{
		return storeContents;
	}

    /// <summary>
    /// Store, rush and free roaming getters each return the root, the items container and the page
    /// indicator cached at construction.
    /// </summary>
    public Label GetStoreTitle()
	{
	   return storeTitle;
	}

    public Group GetStoreItems() 
	{
		return storeItems;
	}

    /// <summary>
    /// Paging state lives in the returned indicator; this class keeps no page index.
    /// </summary>
    public PageIndicator GetStorePageIndicator()
	{
	   return storePageIndicator;
	}

	//ShareContents
	public Group GetShareContents()
	{
		return shareContents;
	}

    public Label GetShareTitle()
	{
	   return shareTitle;
	}

	public Group GetSharePlatformPanel() 
	{
		return sharePlatformPanel;
	}

    public Image GetSharePlatformIcon()
	{
	   	return sharePlatformIcon;
	}

    public Label GetSharePlatformText()
	{
	   	return sharePlatformText;
	}

	/// <summary>
	/// Returns the non-generic GUI List from FeaturesPanel1.
	/// </summary>
	public List GetShareFeaturesList()
	{
		return shareFeaturesList;
	}

    /// <summary>
    /// One Toggle carries both states, logged in and logged out.
    /// </summary>
    public Toggle GetShareLogInOutButton()
	{
	   	return shareLogInOutButton;
	}

    public Button GetShareInviteButton()
	{
	   	return shareInviteButton;
	}

    public Button GetShareChallengeButton()
	{
	   	return shareChallengeButton;
	}
	
	/// <summary>
	/// Each of the four FeaturesPanel3 lists has its own getter and its own cached reference.
	/// </summary>
	public List GetShareFriendsList()
	{
		return shareFriendsList;
	}
	
	public List GetShareAchievementsList()
	{
		return shareAchievementsList;
	}
	
	public List GetShareScoresList()
	{
		return shareScoresList;
	}
	
	public List GetShareChallengesList()
	{
		return shareChallengesList;
	}

	//OptionsContents
	public Group GetOptionsContents()
	{
		return optionsContents;
	}

    /// <summary>
    /// Options getters return widgets from both sub-groups; which one a widget belongs to follows
    /// from its path in the constructor.
    /// </summary>
    public Label GetOptionsTitle()
	{
	   return optionsTitle;
	}

    public Group GetOptionsPanels() 
	{
		return optionsPanels;
	}

	public Group GetOptionsMiscPanels()
	{
	   return optionsMiscPanels;
	}

    /// <summary>
    /// The indicator is a child of optionsContents, not of the panels group returned by
    /// GetOptionsPanels.
    /// </summary>
    public PageIndicator GetOptionsPageIndicator()
	{
	   return optionsPageIndicator;
	}

	/// <summary>
	/// Parent of the filter button and the four control-scheme toggles.
	/// </summary>
	public  Group GetOptionsControlsPanels()
	{
		return optionsControlsPanels;
	}

	/// <summary>
	/// Pairs with GetOptionsMusicSliderFw; the two widgets are separate lookups with no link made
	/// here.
	/// </summary>
	public Slider GetOptionsMusicSlider()
	{
	   return optionsMusicSlider;
	}

	public Image GetOptionsMusicSliderFw()
	{
	   return optionsMusicSliderFw;
	}

	public Slider GetOptionsFxSlider()
	{
	   return optionsFxSlider;
	}

	public Image GetOptionsFxSliderFw()
	{
	   return optionsFxSliderFw;
	}

	/// <summary>
	/// KMPH and MPH come from the same toggle group in the layout; this class sets neither.
	/// </summary>
	public Toggle GetOptionsSpeedKMPH()
	{
	   return optionsSpeedKMPH;
	}

	public Toggle GetOptionsSpeedMPH()
	{
	   return optionsSpeedMPH;
	}

	public Toggle GetOptionsBackMode()
	{
	   return optionsBackMode;
	}

	public Toggle GetOptionsAsphaltMode()
	{
	   return optionsAsphaltMode;
	}

	/// <summary>
	/// One getter per language toggle, each a direct field read with no lookup by name at call
	/// time.
	/// </summary>
	public Toggle GetOptionsLanguageSpanish()
	{
	   return optionsLanguageSpanish;
	}

	public Toggle GetOptionsLanguagePortuguese()
	{
	   return optionsLanguagePortuguese;
	}

	public Toggle GetOptionsLanguageItalian()
	{
	   return optionsLanguageItalian;
	}

	public Toggle GetOptionsLanguageGerman()
	{
	   return optionsLanguageGerman;
	}

	public Toggle GetOptionsLanguageKorean()
	{
	   return optionsLanguageKorean;
	}

	public Toggle GetOptionsLanguageJapanese()
	{
	   return optionsLanguageJapanese;
	}

	public Toggle GetOptionsLanguageFrench()
	{
	   return optionsLanguageFrench;
	}

	public Toggle GetOptionsLanguageChinese()
	{
	   return optionsLanguageChinese;
	}

	public Toggle GetOptionsLanguageEnglish()
	{
	   return optionsLanguageEnglish;
	}

	public Toggle GetOptionsLanguageVietnamese()
	{
	   return optionsLanguageVietnamese;
	}

	/// <summary>
	/// A Button placed directly under ControlsPanels, beside the four scheme panels.
	/// </summary>
	public Button GetOptionsControlsPanelsFilter()
	{
	   return optionsControlsPanelsFilter;
	}

	/// <summary>
	/// Each control-scheme toggle comes from its own panel; no cross-toggle state is kept in this
	/// class.
	/// </summary>
	public Toggle GetOptionsTiltToSteerMode()
	{
	   return optionsTiltToSteerMode;
	}

	public Toggle GetOptionsTiltAndIconsMode()
	{
	   return optionsTiltAndIconsMode;
	}

	public Toggle GetOptionsOnScreenControlsMode()
	{
	   return optionsOnScreenControlsMode;
	}

	public Toggle GetOptionsTapToSteerMode()
	{
	   return optionsTapToSteerMode;
	}

	//RushContents
	public Group GetRushContents()
	{
		return rushContents;
	}

    /// <summary>
    /// Rush getters mirror the store ones: title, race container and page indicator.
    /// </summary>
    public Label GetRushTitle()
	{
	   return rushTitle;
	}

    public Group GetRushRaces() 
	{
		return rushRaces;
	}

    public PageIndicator GetRushPageIndicator()
	{
	   return rushPageIndicator;
	}

	//FreeRoamingContents
	public Group GetFreeRoamingContents()
	{
		return freeRoamingContents;
	}

    /// <summary>
    /// The container of the town entries under freeRoamingContents.
    /// </summary>
    public Group GetFreeRoamingTowns() 
	{
		return freeRoamingTowns;
	}

    /// <summary>
    /// The last cached reference; free roaming exposes no title getter because none is looked up.
    /// </summary>
    public PageIndicator GetFreeRoamingPageIndicator()
	{
	   return freeRoamingPageIndicator;
	}
}
