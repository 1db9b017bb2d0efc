/*
 * Plays looping background music for menu and race screens and shows a sliding panel with the
 * current artist and title. Start reads the JSON song list into two lists, each with a parallel
 * array of played flags, and sets up the audio source, which PlayNext then relies on. Setting Mode
 * to a new value calls PlayNext, which picks a random unplayed song for that mode. A song plays
 * from its cached asset bundle; if the bundle is not cached, it is downloaded and a built-in
 * resource plays meanwhile.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using JsonFx;
using JsonFx.Json;

using RenreTo.GUI;

using UnityEngine;

using Concurrency = RenreTo.Concurrency;

public class MusicManager : MonoBehaviour
{
  [ Serializable ]
  public class MusicList
  {
    public Song[] menu = new Song[0];
    public Song[] race = new Song[0];
  }

  public TextAsset       musicListFile;
  public MusicList       musicList;

  private Group          songPanel;
  private Image          songIcon;
  private Label          songArtistLabel,
                         songTitlelabel;

  private MusicManagerStyleMode?
                         musicManagerStyleMode    = null;

  private AudioSource    audioSource;
  private float          volume                   = 0.0f;
  private int            currentSongIndex         = 0;

  private List< Song >   menuSongsList            = new List< Song >();
  private List< Song >   raceSongsList            = new List< Song >();

  /// <summary>
  /// Same length and order as the matching song list; a true entry means that song has played since
  /// the last reset.
  /// </summary>
  private bool[]         menuSongsAlreadyPlayed   = null;
  private bool[]         raceSongsAlreadyPlayed   = null;

  private Concurrency.Timer timer                 = null;
  /// <summary>
  /// Allows one bundle download at a time; a request made while one is running starts nothing.
  /// </summary>
  private bool           downloading              = false;

  public enum MusicManagerStyleMode
  {
    Menu,
    Race,
  }

#region Singletonning

  private static MusicManager instance = null;

  /// <summary>
  /// Returns the MusicManager already in the scene or, if there is none, creates one on a new game
  /// object named _Music, and caches the result.
  /// </summary>
  public static MusicManager Instance
  {
    get
    {
      if (instance == null)
      {
        instance = ( MusicManager )FindObjectOfType(typeof( MusicManager ) );
        if (instance == null)
        {
          GameObject container = new GameObject( "_Music" );
          instance = container.AddComponent< MusicManager >();
        }
      }

      return instance;
    }
  }

  /// <summary>
  /// Setting does nothing until Start has created the audio source; values are clamped to 0..1, so
  /// 1.5 becomes 1.
  /// </summary>
  public float Volume
  {
    get { return volume; }
    set
    {
      if( audioSource != null )
      {
        volume = Mathf.Clamp01(value);
        audioSource.volume = volume;
      }
    }
  }

  public void SetSoundSpeed (float speed)
  {
      if (audioSource != null)
      {
          audioSource.pitch = speed;
      }
  }

  public void Stop()
  {
    if (audioSource != null)
    {
      audioSource.Stop();
    }
  }

#endregion

#region MonoBehaviour implementation

  private void Start()
  {
    DontDestroyOnLoad( this );
    ParseMusicListFile();

    // Get the audio service
    audioSource = this.GetComponent< AudioSource >();
    if( audioSource == null )
    {
      audioSource = this.gameObject.AddComponent< AudioSource >();
    }
    SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
    SystemInfo systemInfo = systemInfoDAO.GetSystemInfo();
    // This sets the source directly, so the volume field returned by the Volume getter is not
    // updated here.
    audioSource.volume = systemInfo.MusicVolume;
  }

  private void OnDestroy()
  {
    if( timer != null )
    {
      timer.Stop();
    }
  }

#endregion

  /// <summary>
  /// Writes the source without clamping or updating the volume field, and needs Start to have run.
  /// </summary>
  public void SetMusicVolume(float vol){
	  audioSource.volume = vol;
  }

  /// <summary>
  /// Replaces musicList with the deserialized asset and fills both song lists; any exception is
  /// logged, leaving the lists filled only as far as they got.
  /// </summary>
  private void ParseMusicListFile()
  {
    try
    {
      if(musicList == null)
      {
        return;
      }
      musicList = JsonReader.Deserialize<MusicList>( musicListFile.text );
      
      // Parse the list of menu songs
      ParseSongs( menuSongsList, musicList.menu, out menuSongsAlreadyPlayed );
      // Parse the list of race songs
      ParseSongs( raceSongsList, musicList.race, out raceSongsAlreadyPlayed );
    }
    catch( Exception ex )
    {
      Debug.LogError( "Error parsing dispatcher config file: " + ex.Message );
      Debug.LogError( ex.StackTrace );
    }
  }

  /// <summary>
  /// Appends the non-null songs and sizes the played flags to the list's final count, all set to
  /// false.
  /// </summary>
  private void ParseSongs( List< Song > songsList, Song[] songsPaths, out bool[] songsAlreadyPlayed )
  {
    // Get the list of songs in the configuration file
    foreach(Song s in songsPaths)
    {
      if(s != null)
      {
        songsList.Add(s);
      }
    }

    songsAlreadyPlayed = new bool[ songsList.Count ];
    for( int i = 0; i < songsList.Count; ++i )
    {
      songsAlreadyPlayed[ i ] = false;
    }
  }

  private void BuildUI()
  {
    // Panel
    songPanel = new Group("SongPanel");
    songPanel.SetAnchors(new Widget.Anchors(true, true, true, false));
    songPanel.SetTopOffset(33.0f);
    songPanel.SetHeight(100.0f);
    songPanel.SetStretchMode(Widget.StretchMode.SideOffsets);
    
    // Author label
    songArtistLabel = new Label("SongArtistLabel");
    songArtistLabel.SetText(GetSongArtist());
    songArtistLabel.SetAnchors(new Widget.Anchors(true, true, false, false));
    songArtistLabel.SetWrapContentWidth(true);
    songArtistLabel.SetHeight(50.0f);
    songArtistLabel.SetStretchMode(Widget.StretchMode.SideOffsets);
    songArtistLabel.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:PauseButtonTitlePress"));
    
    // Icon
    songIcon = new Image("SongIcon", "GuiFinal/Pause/MusicIcon");
    songIcon.SetTopOffset(-7.0f);
    songIcon.SetWidth(64.0f);
    songIcon.SetHeight(64.0f);
    songIcon.SetStretchMode(Widget.StretchMode.SideOffsets);
    
    // Title label
    songTitlelabel = new Label("SongTitlelabel");
    songTitlelabel.SetText(GetSongTitle());
    songTitlelabel.SetAnchors(new Widget.Anchors(false, true, true, false));
    songTitlelabel.SetWrapContentWidth(true);
    songTitlelabel.SetHeight(50.0f);
    songTitlelabel.SetStretchMode(Widget.StretchMode.SideOffsets);
    songTitlelabel.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:OptionsLabel"));
    
    // The labels are first sized to their content to measure them, and the wider width is kept:
    // artist 120 and title 180 give 180.
    float newWidth = (songArtistLabel.GetWidth().Value >= songTitlelabel.GetWidth().Value) ? songArtistLabel.GetWidth().Value : songTitlelabel.GetWidth().Value;
    
    // Final configuration
    songArtistLabel.SetWrapContentWidth(false);
    songTitlelabel.SetWrapContentWidth(false);
    songArtistLabel.SetWidth(newWidth + songIcon.GetWidth().Value);
    songTitlelabel.SetWidth(newWidth + songIcon.GetWidth().Value);
    songIcon.SetLeftOffset(newWidth);
    songPanel.SetWidth(newWidth + songIcon.GetWidth().Value);
    // With the 64-wide icon the panel is 244 wide, and a left offset of -244 places it just off
    // the left edge.
    songPanel.SetLeftOffset(-songPanel.GetWidth().Value);
      
    // Add the presented
    songPanel.Add(songArtistLabel);
    songPanel.Add(songTitlelabel);
    songPanel.Add(songIcon);
    // Hide
    songPanel.SetVisibility(Visibility.Hidden);
  }

  public void Show(float duration, float delay, float stayTime = 5)
  {
    BuildUI();
    songPanel.SetVisibility(Visibility.Visible);
    GUIManager.SharedInstance.BringToFront(songPanel);
    Widget.Offsets offsets = new Widget.Offsets(songPanel.GetOffsets());
    offsets.Left.Value = 30f;

    songPanel.SetWidgetAnimation(new OffsetsAnimation(songPanel.GetOffsets(), offsets, duration, delay));

    if(timer != null)
    {
      timer.Stop();
    }
    // Any earlier timer is stopped, so only the latest Show hides the panel; with delay 1 and
    // stayTime 5 the timer is given 6.
    timer = new Concurrency.Timer(OnInfoTimeout, delay + stayTime);
    timer.Schedule();
  }

  /// <summary>
  /// Slides the panel back off the left edge, then hides and detaches it; it needs a panel already
  /// built by Show.
  /// </summary>
  public void Hide(float duration)
  {
    Widget.Offsets offsets = new Widget.Offsets(songPanel.GetOffsets());
    offsets.Left.Value = - songPanel.GetWidth().Value;

    
    songPanel.SetWidgetAnimation(new OffsetsAnimation(songPanel.GetOffsets(), offsets, duration, delegate()
    {
      songPanel.SetVisibility(Visibility.Hidden);
      songPanel.Detach();
    }));
  }

  public MusicManagerStyleMode? Mode
  {
    get { return musicManagerStyleMode; }
    set
    { 
      // Only a change of mode, including to or from null, starts a new song; assigning the current
      // value does nothing.
      bool play = musicManagerStyleMode != value;
      musicManagerStyleMode = value;
      if(play)
      {
        PlayNext();
      }
    }
  }

  public void PlayNext()
  {
    if(musicManagerStyleMode == null)
    {
      return;
    }

    switch(Mode.Value)
    {
    case MusicManagerStyleMode.Menu:
      SelectSong(menuSongsList, menuSongsAlreadyPlayed, "C.R.Sister_Old_School_New_Cars");
      break;
    case MusicManagerStyleMode.Race:
      SelectSong(raceSongsList, raceSongsAlreadyPlayed, "Dominator");
      break;
    }
  }

  private void SelectSong( List< Song > songsList, bool[] songsAlreadyPlayed, string defaultSong )
  {
    if(songsAlreadyPlayed == null)
    {
      return;
    }

    if(songsAlreadyPlayed != null && songsAlreadyPlayed.Length == 0)
    {
      return;
    }

    int count = 0;
    // First one play random
    int index = UnityEngine.Random.Range(0, songsList.Count);
    while(songsAlreadyPlayed[index] && count < songsList.Count)
    {
      index = UnityEngine.Random.Range(0, songsList.Count);
      count++;
    }
    // After that many misses every flag is cleared and the first song is chosen: with 3 songs all
    // played, count reaches 3 and index becomes 0. Unlucky draws can also trigger this while some
    // songs are still unplayed.
    if(count >= songsList.Count)
    {
      for(int i = 0; i < songsList.Count; ++i)
      {
        songsAlreadyPlayed[i] = false;
      }
      index = 0;
    }

    if(audioSource.clip != null)
    {
      audioSource.clip = null;
    }

    currentSongIndex = index;
    songsAlreadyPlayed[currentSongIndex] = true;
    String file = songsList[currentSongIndex].file;

    AudioClip clip = null;

    // Fills Constants.BUNDLES_URL with the platform name, minus "Player" and in lower case
    // (WindowsPlayer gives windows), then appends the song file and .unity3d.
    string url = string.Format(Constants.BUNDLES_URL,
      Application.platform.ToString().Replace("Player", string.Empty).ToLower());

    string file_path = url + "/" + file + ".unity3d";

    // When version 1 is cached, the coroutine plays the song and clip stays null, so PlayClip
    // below does nothing. Otherwise the bundle is only downloaded, and the default resource plays
    // at once.
    if (Caching.IsVersionCached(file_path, 1))
    {
      // get music assetbundle
      StartCoroutine(LoadCachedSong(file_path, file));
    } else
    {
      // music assetbundle asynchronously
      StartCoroutine(DownloadSong(file_path));
      clip = Resources.Load("Music/" + defaultSong, typeof(AudioClip)) as AudioClip;
    }
    
    PlayClip(clip);
  }

  /// <summary>
  /// A null clip is ignored; otherwise the current clip is stopped and unloaded before the new one
  /// loops.
  /// </summary>
  private void PlayClip(AudioClip clip)
  {
    if( clip != null )
    {
      audioSource.Stop();
      if(audioSource.clip != null)
      {
        Resources.UnloadAsset(audioSource.clip);
      }
      audioSource.clip = clip;
      audioSource.loop = true;
      audioSource.Play();
    }
  }

  /// <summary>
  /// Reads the menu list in Menu mode and the race list in any other mode, including null, at the
  /// last selected index.
  /// </summary>
  public String GetSongArtist()
  {
    if(musicManagerStyleMode.Equals(MusicManagerStyleMode.Menu))
    {
      return menuSongsList[currentSongIndex].author;
    }
    else
    {
      return raceSongsList[currentSongIndex].author;
    }
  }

  public String GetSongTitle()
  {
    if(musicManagerStyleMode.Equals(MusicManagerStyleMode.Menu))
    {
      return menuSongsList[currentSongIndex].name;
    }
    else
    {
      return raceSongsList[currentSongIndex].name;
    }
  }

  private void OnInfoTimeout(Concurrency.Timer timer)
  {
    Hide(0.15f);
  }

  /// <summary>
  /// Downloads the bundle into the cache at low background loading priority without playing it, and
  /// clears the flag once the request ends.
  /// </summary>
  private IEnumerator DownloadSong(String songBundleURL)
  {
    if (!downloading)
    {
        downloading = true;
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        using (WWW www = WWW.LoadFromCacheOrDownload(songBundleURL, 1))
        {
            yield return www;
        }

        downloading = false;
    }
  }

  /// <summary>
  /// Loads the clip named after the song file, and Unload(false) frees the bundle while keeping the
  /// clip. A bundle that fails to load leaves the current music playing.
  /// </summary>
  private IEnumerator LoadCachedSong(string file_path, string file)
  {
    using (var www2 = WWW.LoadFromCacheOrDownload(file_path, 1))
    {
      yield return www2;
      AssetBundle bundle = www2.assetBundle;
      if (bundle == null)
      {
        yield break;
      }
      AudioClip clip = bundle.Load(file, typeof(AudioClip)) as AudioClip;
      bundle.Unload(false);
      PlayClip(clip);
    }
  }
}
