/*
 * Shows a loading screen that persists across scene loads and is reached through a lazily found or
 * created singleton. Awake binds the UI from a JSON layout and builds a looping fade for the
 * cursor. OnEnable picks what to display from the session: race rewards when a race is set without
 * challenge data, otherwise the town name, otherwise generic scene and tip text. While the main
 * group is visible, Update animates the cursor alpha and OnGUI draws the group; OnDisable hides
 * it.
 */
using UnityEngine;
using RenreTo.GUI;
using RenreTo;

public class Loading : MonoBehaviour {
	private static Loading instance;
	private Group mainGroup;
	private Image background;
	private Label townName;
	private Label trackName;
	private Label modeName;
	private Group place1;
	private Label place1Label;
	private Label place1Reward;
	private Group place2;
	private Label place2Label;
	private Label place2Reward;
	private Group place3;
	private Label place3Label;
	private Label place3Reward;
	private Group last;
	private Label cursor;
	private Label cursorText;
	private Interpolator cursorAnimation;
	private Label progress;
	private string[] modes;
	/// <summary>
	/// Reuses the first Loading found in the scene, or creates a new "_Loading" object, so later
	/// calls return the same instance.
	/// </summary>
	public static Loading Instance {
		get {
			if (instance == null) {
				Loading[] list = FindObjectsOfType(typeof(Loading)) as Loading[];
				if (list.Length > 0) {
					instance = list[0];
				}
				else {
					instance = new GameObject("_Loading").AddComponent<Loading>();
				}
			}
			return instance;
		}
	}
	private void Awake() {
		DontDestroyOnLoad(this);

		// Fills this component's fields from the layout; they are read later in OnEnable and the
		// Show methods.
		Container container = GUIBinder.BindUi(this, "GUI/Json/Interface/Loading");
		container.Detach();

		// Ramps 0 to 1, holds at 1, ramps back to 0, holds at 0, and repeats for as long as the
		// screen is shown.
		SequenceInterpolator int1 = new SequenceInterpolator();
		int1.Add(new LinearInterpolator(0.0f, 1.0f, 0.5f));
		int1.Add(new ConstantInterpolator(1.0f, 0.2f));
		int1.Add(new LinearInterpolator(1.0f, 0.0f, 0.5f));
		int1.Add(new ConstantInterpolator(0.0f, 0.2f));
		int1.Loop = true;
		cursorAnimation = int1;
	}
	private void OnEnable() {
		place1Label.Invalidate();
		place2Label.Invalidate();
		place3Label.Invalidate();
		// Index order must match the numeric values of Race.RaceType, because ShowRaceData indexes
		// this array with (int) race.Type; slot 0 is the literal "Intro".
		modes = new string[] { "Intro", Localize.Instance.LocalizeKey("@{RacePanel.RaceType.SingleRace}"), Localize.Instance.LocalizeKey("@{RacePanel.RaceType.Elimination}"),Localize.Instance.LocalizeKey("@{RacePanel.RaceType.TimeTrial}"),Localize.Instance.LocalizeKey("@{RacePanel.RaceType.Challenge}")};

		Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
		AsyncChallenge asyncChallenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		// Challenge data takes precedence: with a challenge present, a race alone is not enough to
		// show race rewards.
		if(race != null && asyncChallenge == null) {
			ShowRaceData(race);
		} else {
			Town town = SessionManager.Instance.Get<Town>(Constants.TOWN);
			if(town != null) {
				ShowTownData(town);
			} else {
				ShowGenericData();
			}
		}

		// Random.Range with integers excludes the upper bound, so the offset is 0, -256, -512 or
		// -768, picking one of four 256-pixel bands of the background.
		background.SetTopOffset(-UnityEngine.Random.Range(0, 4) * 256);
		mainGroup.SetVisibility(Visibility.VISIBLE);
	}
	private void OnDisable() {
		if(mainGroup != null) {
			mainGroup.SetVisibility(Visibility.GONE);
		}
	}
	private void Update() {
		if(mainGroup != null && mainGroup.GetVisibility() == Visibility.VISIBLE) {
			float a = cursorAnimation.Interpolate();
			cursor.SetAlpha(a);
		}
	}
	private void OnGUI() {
		if(mainGroup != null && mainGroup.GetVisibility() == Visibility.VISIBLE) {
			mainGroup.Draw();
		}
	}
	public void SetCursorText(string text) {
		cursorText.SetText(text);
	}
	/// <summary>
	/// Scales the bar to a fraction of the screen width, e.g. p = 0.5 on a 1920-pixel screen gives
	/// width 960.
	/// </summary>
	public void SetProgress(float p) {
		if(progress != null) {
			progress.SetWidth(Screen.width * p);
		}
	}
	private void ShowGenericData() {
		townName.SetText("@{Strings.Loading}");
		trackName.SetText("@{Scenes." + SessionManager.Instance.Get<string>(Constants.SCENE_NAME) + "}");
		// Random.Range(1,6) yields 1 to 5, giving keys Tip.01 through Tip.05.
		modeName.SetText("@{Tip.0" + Random.Range(1,6) + "}");
		place1.SetVisibility(Visibility.GONE);
		place2.SetVisibility(Visibility.GONE);
		place3.SetVisibility(Visibility.GONE);
		last.SetVisibility(Visibility.VISIBLE);
	}
	private void ShowTownData(Town town) {
		townName.SetText(Localize.Instance.LocalizeKey("@{Strings.Loading}"));
		trackName.SetText(town.Name);
		modeName.SetText(Localize.Instance.LocalizeKey("@{Tip.0" + Random.Range(1,6) + "}"));
		place1.SetVisibility(Visibility.GONE);
		place2.SetVisibility(Visibility.GONE);
		place3.SetVisibility(Visibility.GONE);
		last.SetVisibility(Visibility.VISIBLE);
	}
	private void ShowRaceData(Race race) {
		townName.SetText(race.Place.Town.Name.ToUpper());
		trackName.SetText(race.Name);
		modeName.SetText(modes[(int) race.Type].ToUpper());

		// Example: gold store state and a time trial in state 2 give 2 * 0.5 = 1, so a 100 reward
		// shows as 100.
		float m = new StoreDAO().IsGold() ? 2 : 1;
		if((race.TimeTrialModeState == 2 && race.Type == Race.RaceType.TimeTrial) || (race.ChallengeModeState == 2 && race.Type == Race.RaceType.Challenge)) {
			m *= 0.5f;
		}

		place1Reward.SetText("# " + race.HistoryReward * m);
		place2Reward.SetText("# " + race.HistoryReward2ND * m);
		place3Reward.SetText("# " + race.HistoryReward3RD * m);

		place1.SetVisibility(Visibility.VISIBLE);
		// Only Simple races show second and third place rewards; every other type shows the first
		// place row alone.
		if(race.Type != Race.RaceType.Simple) {
			place2.SetVisibility(Visibility.GONE);
			place3.SetVisibility(Visibility.GONE);
		} else {
			place2.SetVisibility(Visibility.VISIBLE);
			place3.SetVisibility(Visibility.VISIBLE);
		}
		last.SetVisibility(Visibility.GONE);
	}
}
