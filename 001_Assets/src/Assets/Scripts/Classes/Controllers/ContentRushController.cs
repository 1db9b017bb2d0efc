/*
 * Drives a horizontally paged list of race panels, three per page and one page per town, plus the
 * sharing flow reached from it. Bind builds the panels once into the context's race group, scrolls
 * to the page of the first race whose state is not 2, and hooks touch and event-bus handlers that
 * Unbind later removes. OnTouchBegan records where a drag starts, OnDrag moves the group within
 * clamped limits, and OnTouchEnded snaps it to a whole page and loads that page's previews. Clip
 * runs after every move so that only panels overlapping the screen stay visible.
 */
using System;
using System.Collections.Generic;
using Fusion.Social;
using RenreTo.GUI;
using RenreTo.Gestures;
using UnityEngine;

public class ContentRushController : IStateController
{
    /// <summary>
    /// Multiplies screen-pixel values into the GUI's relative width units before they are passed to
    /// SetLeftOffset or SetWidth.
    /// </summary>
    private float  REVERSE_SCALE_FACTOR = (float)GUIManager.RelativeWidth / (float)GUIManager.GetScreenWidth();
    protected ContentContext  cContext;
    protected List<Race>      races = new List<Race> (); 
    private OrbitalCamera     cameraController;
    private IRacePanel        currentPanel;
    /// <summary>
    /// Absolute scroll offset captured at touch start, so OnTouchEnded can tell whether the drag
    /// went forward or back.
    /// </summary>
    private float             startOffset;
    /// <summary>
    /// Scrollable width in pixels, fixed at eight page widths and used as the drag limit.
    /// </summary>
    private float             totalWidth;
    /// <summary>
    /// Pixel gap between panels, computed once from the first panel as a quarter of the space left
    /// after three panel widths.
    /// </summary>
    private float             offset;
    
    public void Bind ( StateContext context )
    {
        cContext = context as ContentContext;
        if ( cContext == null )
      	    return;
        
        VehicleInfo.Reset();
       
        cContext.GetRushRaces ().OnDrag         += OnDrag;
        cContext.GetRushRaces ().OnTouchEnded   += OnTouchEnded;
        cContext.GetRushRaces ().OnTouchBegan   += OnTouchBegan;
            
        EventBus.Instance.Subscribe <ShareEvent>        ( this );
        EventBus.Instance.Subscribe <RaceBuyedEvent>    ( this );
        EventBus.Instance.Subscribe <RaceSelectedEvent> ( this );
        
        // Panels are only created when the group is empty; on a later Bind the existing children
        // are reused.
        Group raceListGroup = cContext.GetRushRaces ();
        races = Race.All;
        
        
        ISocialPlatform[] challengePlatforms = Fusion.Social.SocialManager.Instance.GetPlatforms (SocialFeatures.Challenges, true);
    	// The player's races flag is pushed to every platform that supports challenges, as the
    	// unlocked-tracks metadata.
    	string metadata = new PlayerDAO ().GetRacesFlag (new SystemInfoDAO ().GetPlayer ()).ToString ();
    	
    	foreach (ISocialPlatform platform in challengePlatforms)
    		platform.SetPlayerMetadata (Constants.ASYNC_CHALLENGE_UNLOCKED_TRACKS, metadata, null);
    	    	
        if ( raceListGroup.GetChildCount () == 0 )
        {
            int i = 1;
            totalWidth = 0f;
            foreach ( Race raceMode in races )
            {
                IRacePanel racePanel = null;
                if(MobileUtils.IsTablet()) {
                    RacePanel panel = new RacePanel(raceMode);
                    if(offset == 0) offset = (GUIManager.GetScreenWidth() - panel.GetWidthInPixels()*3) * 0.25f;
                    // Panel i (1-based) sits at offset*i + width*(i-1); with a 1024 px screen and
                    // 300 px panels the gap is 31, so panels land at 31, 362, 693, then 1024,
                    // which is 31 px into the second page of width 1024-31 = 993.
                    panel.SetLeftOffset((offset * i + panel.GetWidthInPixels()*(i-1)) * REVERSE_SCALE_FACTOR);
                    raceListGroup.Add(panel);
                    racePanel = panel;
                    
                } else { 
                    PhoneRacePanel panel = new PhoneRacePanel(raceMode);
                    if(offset == 0) offset = (GUIManager.GetScreenWidth() - panel.GetWidthInPixels()*3) * 0.25f;
                    panel.SetLeftOffset((offset * i + panel.GetWidthInPixels()*(i-1)) * REVERSE_SCALE_FACTOR);
                    raceListGroup.Add(panel);
                    racePanel = panel;
                }
                
                // Only the first page's three previews are loaded up front; others load when their
                // page is reached.
                if ( i <= 3 )
                    racePanel.LoadPreview ();
                
                i++;
                // A page spans three panels and three gaps, which equals the screen width minus
                // one gap.
                totalWidth = (GUIManager.GetScreenWidth() - offset)*8;
            }
            raceListGroup.SetWidth ( totalWidth * REVERSE_SCALE_FACTOR );
            Clip ( raceListGroup );
            
            int index = 0;
            // Counts the leading races whose state is 2 and stops at the first other one.
            foreach ( Race raceMode in races )
            {
                if ( raceMode.SimpleRaceModeState != 2 )
                    break;
                
                index++;
            }
            // Dividing that count by three gives the page to start on; for example 4 such races
            // give floor(1.33) = 1, so the group starts one page width (993 px in the example
            // above) to the left.
            float offsetY = - Mathf.FloorToInt ( index * 0.3334f ) * (GUIManager.GetScreenWidth() - offset) * REVERSE_SCALE_FACTOR;
            raceListGroup.SetLeftOffset ( offsetY );
            Clip ( raceListGroup );
        }
        else if ( raceListGroup.GetChildCount () != 0 )
        {       
            cContext.GetRushRaces ().SetVisibility ( Visibility.VISIBLE );
            // On a repeat Bind, offset and totalWidth are recomputed from the first existing panel
            // so drag and snap math match the built layout.
            Widget packWidget = (new List<Widget>(raceListGroup.GetChildren()))[0];
            offset = (GUIManager.GetScreenWidth() - packWidget.GetWidthInPixels()*3) * 0.25f;
            totalWidth = (GUIManager.GetScreenWidth() - offset)*8;
        }
        
        // The title shows the town of the first race, which is on the first page.
        cContext.GetRushTitle ().SetText ( races[0].Place.Town.Name.ToUpper () );
        
        cameraController = (OrbitalCamera) GameObject.FindObjectOfType(typeof(OrbitalCamera));
        // The orbital camera stays locked while this state is bound and is unlocked in Unbind.
        cameraController.Lock = true;
        var storyDAO = new StoryDAO ();    
        // Story 7 is shown only while it has not been persisted; it is saved when the dialog
        // reports a negative page index.
        if ( storyDAO.GetStory(7) == null ) {   
            NewStoryDialog.Show (7, 0.5f, delegate(int pageindex) {
                if ( pageindex < 0 )
                {
                    Story story = new Story ( 7 );                  
                    storyDAO.Persist ( story );
                }
            });    
        } 
        
        if ( ! MobileUtils.IsTablet () ) {
            cContext.GetRushPageIndicator ().SetBottomOffset ( 104 );
        } else {
            cContext.GetRushPageIndicator ().SetBottomOffset ( 75 );
        }
    }
    
    /// <summary>
    /// Undoes Bind: detaches the touch and bus handlers, hides the list, drops the social panel
    /// handler and unlocks the camera.
    /// </summary>
    public void Unbind ( StateContext context )
    {
        cContext.GetRushRaces ().OnDrag         -= OnDrag;
        cContext.GetRushRaces ().OnTouchEnded   -= OnTouchEnded;
        cContext.GetRushRaces ().OnTouchBegan   -= OnTouchBegan;
        cContext.GetRushRaces ().SetVisibility ( Visibility.GONE );
        
        EventBus.Instance.Unsubscribe <ShareEvent>        ( this );
        EventBus.Instance.Unsubscribe <RaceBuyedEvent>    ( this );
        EventBus.Instance.Unsubscribe <RaceSelectedEvent> ( this );     
        
        cContext.GetSocialPanel ().OnPlatformSelected -= HandleSocialPanelOnClick;
        
        cameraController.Lock = false;
    }

    public void OnChangeStateCancelled ()
    {
    }

    public bool CanChangeToState ()
    {
        return true;
    }
    
    /// <summary>
    /// Shows a child only if its left or right edge, shifted by the group's offset, falls in [0,
    /// screen width); everything else is set to GONE.
    /// </summary>
    private void Clip ( Group racesGroup )
    {
        float pixelOffset = racesGroup.GetLeftOffset ();
        foreach ( Widget child in racesGroup.GetChildren () )
        {
            float from  = child.GetLeftOffset () + pixelOffset;
            float to    = from + child.GetWidthInPixels ();
            
            bool show = ( from >= 0 && from < GUIManager.GetScreenWidth () ) || ( to >= 0 && to < GUIManager.GetScreenWidth () );
            child.SetVisibility ( show ? Visibility.VISIBLE : Visibility.GONE );
        }
    }
    
    private void OnRaceSelectedEvent ( object source, RaceSelectedEvent e )
    {   
        // A repeat selection of the same panel is ignored; otherwise the previous panel is cleared
        // before the new source becomes current.
        if ( currentPanel != null && currentPanel.Equals ( source ) )
            return;
        
        if ( currentPanel != null )
            currentPanel.Clear ();
 
        currentPanel =  source as IRacePanel;
    }
    
    private void OnRaceBuyedEvent ( object source, RaceBuyedEvent e )
    {
        Race race = e.Race;
        if ( race != null )
        {
            // A bought race gets state 1, is saved, and is handed to the currently selected panel
            // so it can refresh.
            race.SimpleRaceModeState = 1;
            new RaceDAO().Persist ( race );
            currentPanel.SetRace ( race );
        }
    }
    
    private void OnDrag ( DragEvent e )
    {
        Group racesGroup = cContext.GetRushRaces ();
        // Clearing the animation stops any running snap so the finger takes over at once.
        racesGroup.SetWidgetAnimation ( null, null );
        
        // Scales the finger movement by this frame's time over the touch's time; a zero touch time
        // is treated as 1 to avoid dividing by zero.
        float modifier = Time.deltaTime / ( e.Touch.DeltaTime == 0f ? 1f : e.Touch.DeltaTime );
        // Clamps the new offset between 50 px past the first page and 100 px beyond the last point
        // of totalWidth.
        float offset = Mathf.Max (Mathf.Min(racesGroup.GetLeftOffset() + e.Touch.DeltaPosition.x * modifier, 50),  -totalWidth + GUIManager.GetScreenWidth() - 100);
        racesGroup.SetLeftOffset (offset * REVERSE_SCALE_FACTOR);
        Clip ( racesGroup );
    }
    
    private void OnTouchBegan ( TouchBeganEvent e )
    {
        Group racesGroup = cContext.GetRushRaces ();
        startOffset = Mathf.Abs ( racesGroup.GetLeftOffset () );
    }
    
    private void OnTouchEnded ( TouchEndedEvent e )
    {
        AudioManager.Instance.PlayTracksSroll ();
        Group racesGroup    = cContext.GetRushRaces ();
        float offset        = GUIManager.GetScreenWidth() - this.offset;
        float seg           = offset*0.333f;
        
        // Adds a third of a page when moving back and two thirds when moving forward, then floors
        // by page width; with a 993 px page, a forward drag from 0 to 400 gives (400+662)/993 = 1,
        // so a drag beyond a third of a page turns it either way.
        int townIndex       = Mathf.FloorToInt ( ( Mathf.Abs( racesGroup.GetLeftOffset() ) + ( startOffset > Mathf.Abs(racesGroup.GetLeftOffset ()) ? seg : 2*seg) )/ offset );
        float offsetX       = townIndex * offset;
        
        // Each page holds three races, so its first race's town becomes the title.
        cContext.GetRushTitle ().SetText ( races[townIndex*3].Place.Town.Name.ToUpper () );
        
        // Animate tracks
        Widget.Offsets from = racesGroup.GetOffsets ();
        Widget.Offsets to   = new Widget.Offsets ( from );                      
                                                
        to.Left             = new Widget.Measure( - offsetX * REVERSE_SCALE_FACTOR, Widget.MeasureUnit.PIXEL );
        // Both callbacks re-clip; the second also unloads previews of panels outside the three
        // belonging to the new page, counting every child by position.
        racesGroup.SetWidgetAnimation ( new OffsetsAnimation ( from, to, 0.35f, delegate(){     
            // Clip tracks
            Clip ( racesGroup );
        }, delegate () {    
            Clip ( racesGroup );
            int index = 0;
            foreach ( Widget widget in racesGroup.GetChildren () )
            {
                IRacePanel panel = widget as IRacePanel;
                if ( panel != null )
                {
                    if ( index < 3*townIndex || index >= 3*(townIndex+1) )
                        panel.UnloadPreview ();
                }
                index ++;
            }
        }), null );    
        
        // Animate page indicator
        cContext.GetRushPageIndicator ().SetCurrentPage ( townIndex );
        
        // Animate race panels
        int idx = 0;
        foreach ( Widget widget in racesGroup.GetChildren () )
        {
            IRacePanel panel = widget as IRacePanel;
            // Loads previews only for the three children on the snapped page.
            if ( panel != null && idx >= 3*townIndex && idx < 3*(townIndex+1) )
                panel.LoadPreview ();
            
            idx ++;
        }
    }
    
    private void OnShareEvent ( object source, ShareEvent e )
    {
        // Places the social panel by device type before filling it with the platforms the manager
        // returns.
        if ( ! MobileUtils.IsTablet () ) {
            cContext.GetSocialPanel ().SetTopOffset ( 88 );
            cContext.GetSocialPanel ().SetRightOffset ( 191 );
        } else {
            cContext.GetSocialPanel ().SetRightOffset ( 111 );
        }
        
        cContext.GetSocialPanel ().ClearPlatforms ();
        cContext.GetSocialPanel ().SetBackgroundVisible ( true );
        cContext.GetSocialPanel ().SetShankVisible ( true );
        
        ISocialPlatform[] platforms = Fusion.Social.SocialManager.Instance.GetPlatforms ( false );
       
        foreach ( ISocialPlatform platform in platforms ) {
            cContext.GetSocialPanel ().AddPlatform ( platform );
        }
        
        // With several platforms the panel toggles: if hidden it fades in, replacing the player
        // panel, and listens for a choice; if shown it fades out and stops listening.
        if ( platforms.Length > 1 ) {
            if ( cContext.GetSocialPanel ().GetVisibility ().Equals ( Visibility.GONE ) ) {
                cContext.GetPlayerPanel ().SetWidgetAnimation ( new FadeOutAnimation ( 0f ), null );
                cContext.GetSocialPanel ().SetWidgetAnimation ( new FadeInAnimation ( 0.5f ), null );
                
                cContext.GetSocialPanel ().OnPlatformSelected += HandleSocialPanelOnClick;
            }
            else {
                cContext.GetPlayerPanel ().SetWidgetAnimation ( new FadeInAnimation ( 0.5f ), null );
                cContext.GetSocialPanel ().SetWidgetAnimation ( new FadeOutAnimation ( 0f ), null );
                
                cContext.GetSocialPanel ().OnPlatformSelected -= HandleSocialPanelOnClick;
            }
        }
        else if ( platforms.Length == 1 ) {
            // A single platform skips the panel and goes straight to the share state; with none,
            // nothing further happens.
            cContext.SetState ( new ContentShareState ( platforms[0] ) );
        }
    }
    
    private void  HandleSocialPanelOnClick (Fusion.Social.ISocialPlatform socialPlatform)
    {
        // The first share completes the content-shared achievement and adds 3.45 to the
        // long-live-ivory one.
        if (!Singleton<AchievementManager>.Instance.IsAchieved(AchievementId.CONTENT_SHARED))
        {
            Singleton<AchievementManager>.Instance.SetProgress(AchievementId.CONTENT_SHARED, 100);
            Singleton<AchievementManager>.Instance.SetProgress(AchievementId.LONG_LIVE_IVORY, Singleton<AchievementManager>.Instance.GetProgress(AchievementId.LONG_LIVE_IVORY) + 3.45);
        }

        var achievedKillShare = Singleton<AchievementManager>.Instance.IsAchieved(AchievementId.KILL_AND_SHARE);

        // Check achievement Kill & share
        if (!achievedKillShare)
        {
            // Each share adds 6.7 to the kill-and-share progress until it is achieved; the share
            // that completes it adds another 3.45 to long-live-ivory.
            Singleton<AchievementManager>.Instance.SetProgress(AchievementId.KILL_AND_SHARE, Singleton<AchievementManager>.Instance.GetProgress(AchievementId.KILL_AND_SHARE)  + 6.7);

            if (!achievedKillShare && Singleton<AchievementManager>.Instance.IsAchieved(AchievementId.KILL_AND_SHARE))
            {
                Singleton<AchievementManager>.Instance.SetProgress(AchievementId.LONG_LIVE_IVORY, Singleton<AchievementManager>.Instance.GetProgress(AchievementId.LONG_LIVE_IVORY) + 3.45);
            }
        }

        // Whatever the achievement outcome, the chosen platform opens the share state.
        cContext.SetState (new ContentShareState (socialPlatform));
    }
}
