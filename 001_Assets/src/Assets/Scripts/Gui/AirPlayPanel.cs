/*
 * Builds one shared in-race HUD panel from a JSON layout and pushes the player's name, position,
 * laps, time and speed into its bound labels. The Instance getter creates the panel on first use,
 * binding the widgets and reading the player name. Destroy tears the widget tree down and clears
 * the instance, so the next access rebuilds it. Activate shows only the logo group, Show swaps
 * that logo for the full container, and Hide removes the container. ChangeVisualization hides rows
 * and moves the rest up, and two private handlers turn pause and camera actions into EventBus
 * events.
 */
using RenreTo;   
using RenreTo.GUI;

using UnityEngine;

public class AirPlayPanel
{    
    /// <summary>
    /// No assignment to these widget fields appears in this class, so they rely on GUIBinder.BindUi
    /// in the constructor to be set.
    /// </summary>
    private RenreTo.GUI.Group airPlayPanelContainer;
    private RenreTo.GUI.Image playerPositionIcon;
    private RenreTo.GUI.Image playerTimeIcon;
    private RenreTo.GUI.Image playerSpeedIcon;
    private RenreTo.GUI.Label playerName;
    private RenreTo.GUI.Label playerPosition;
    private RenreTo.GUI.Label playerLaps;
    private RenreTo.GUI.Label playerTime;
    private RenreTo.GUI.Label playerSpeed;
    private RenreTo.GUI.Group cheetahLogoGroup;

    private AirPlayPanel ()
    {
        // Binding must come before the SetText call below, which reads the bound playerName field.
        GUIBinder.BindUi (this, "GUI/Json/Interface/AirPlayPanel");
       Player player = new SystemInfoDAO ().GetPlayer ();
       playerName.SetText (player.Name);
    }
    
    /// <summary>
    /// Ratio that turns pixel measurements back into layout units: RelativeHeight 768 on a
    /// 1536-pixel screen gives 0.5. As a static initializer it is computed once, when the type is
    /// first used, so later screen-size changes are not reflected.
    /// </summary>
    private static float REVERSE_SCALE_FACTOR_Y = (float) GUIManager.RelativeHeight / (float) GUIManager.GetScreenHeight ();
    
    private static AirPlayPanel instance = null;
    public static AirPlayPanel Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AirPlayPanel ();
            }
            
            return instance;
        }
    }

    
    /// <summary>
    /// Does nothing if the panel was never created; otherwise the next Instance access rebinds the
    /// layout and rereads the player name.
    /// </summary>
    public static void Destroy ()
    {
        if (instance != null)
        {
            instance.airPlayPanelContainer.Detach ();
            instance.airPlayPanelContainer.Destroy ();
            instance = null;
        }
    }
    
    /// <summary>
    /// Set only by Show and Hide; Activate leaves it unchanged.
    /// </summary>
    public bool IsVisible {
        get;
        set;
    }
    
    public void Activate ()
    {
        cheetahLogoGroup.SetVisibility (Visibility.VISIBLE);
    }
    
    /// <summary>
    /// Hides the logo group that Activate made visible before revealing the full container.
    /// </summary>
    public void Show ()
    {
        cheetahLogoGroup.SetVisibility (Visibility.GONE);
        airPlayPanelContainer.SetVisibility (Visibility.VISIBLE);
        IsVisible = true;
    }
    
    public void Hide ()
    {
        airPlayPanelContainer.SetVisibility (Visibility.GONE);
        IsVisible = false;
    }
    
    public void UpdatePosition (string playerPosition)
    {
        this.playerPosition.SetText (playerPosition);
        // Places the laps label 10 pixels past the end of the position label, measured after the
        // new text has set its width, then scales the result to layout units. Example: offset 100,
        // width 200 and factor 0.5 give (100+200+10)*0.5 = 155.
        playerLaps.SetLeftOffset ((this.playerPosition.GetLeftOffset () + this.playerPosition.GetWidthInPixels () + 10) * REVERSE_SCALE_FACTOR_Y);
    }

    public void UpdateLaps (string playerLaps)
    {
        this.playerLaps.SetText (playerLaps);
    }

    public void UpdateTime (string playerTime)
    {
        this.playerTime.SetText (playerTime);
    }

    public void UpdateSpeed (string playerSpeed)
    {
        this.playerSpeed.SetText (playerSpeed);
    }

    /// <summary>
    /// Each hidden row pulls the rows below it up by 90 units, and each label sits 9 units below
    /// its icon. Speed is at 416 in Full, at 326 without position, and at 236 without position and
    /// time. Speed is never hidden, and an unlisted value changes nothing.
    /// </summary>
    public void ChangeVisualization (VisualizationType visualizationType)
    {
        switch (visualizationType)
        {
        case VisualizationType.Full:
            playerPositionIcon.SetVisibility (Visibility.VISIBLE);
            playerPosition.SetVisibility (Visibility.VISIBLE);
            playerLaps.SetVisibility (Visibility.VISIBLE);
            playerTimeIcon.SetVisibility (Visibility.VISIBLE);
            playerTime.SetVisibility (Visibility.VISIBLE);
            playerTimeIcon.SetTopOffset (326);
            playerTime.SetTopOffset (335);
            playerSpeedIcon.SetTopOffset (416);
            playerSpeed.SetTopOffset (425);
            break;
        case VisualizationType.NoPosition:
            playerPositionIcon.SetVisibility (Visibility.GONE);
            playerPosition.SetVisibility (Visibility.GONE);
            playerLaps.SetVisibility (Visibility.GONE);
            playerTimeIcon.SetVisibility (Visibility.VISIBLE);
            playerTime.SetVisibility (Visibility.VISIBLE);
            playerTimeIcon.SetTopOffset (236);
            playerTime.SetTopOffset (245);
            playerSpeedIcon.SetTopOffset (326);
            playerSpeed.SetTopOffset (335);
            break;
        // The time offsets are left as they were because both time widgets are hidden.
        case VisualizationType.NoPositionAndTime:
            playerPositionIcon.SetVisibility (Visibility.GONE);
            playerPosition.SetVisibility (Visibility.GONE);
            playerLaps.SetVisibility (Visibility.GONE);
            playerTimeIcon.SetVisibility (Visibility.GONE);
            playerTime.SetVisibility (Visibility.GONE);
            playerSpeedIcon.SetTopOffset (236);
            playerSpeed.SetTopOffset (245);
            break;
        }
    }

    /// <summary>
    /// Raise the pause and camera events on the EventBus with this panel as the source; the pause
    /// event is built with true.
    /// </summary>
    private void OnPause (Widget source)
    {
        EventBus.Instance.Dispacth (this, new AirPlayPauseEvent (true));
    }
    
    private void OnCamera (Widget source)
    {
        EventBus.Instance.Dispacth (this, new AirPlayCameraEvent ());
    }
    
    public enum VisualizationType
    {
        Full = 0, NoPosition = 1, NoPositionAndTime = 2
    }
}
