/*
 * Holds the player's settings: sound and music volume, intro skipping, language, measure units,
 * camera view, controls mode and the Facebook user. They come either from defaults or from a
 * DBSystemInfo row. Neither constructor fills Player, and the setters store values without checks.
 */
using UnityEngine;

/// <summary>
/// The game's settings (not UnityEngine.SystemInfo, which callers name in full).
/// </summary>
public class SystemInfo {

    /// <summary>
    /// Metric comes first, so it is the enum's zero value and the constructor default.
    /// </summary>
    public enum MeasureUnits {
        Metric,
        Imperial
    }

    public enum CameraViews {
        Car,
        Asphalt
    }

    public enum ControlsModes {
        TiltToSteerMode,
        TiltAndIconsMode,
        OnScreenControlsMode,
        TapToSteerMode
    }

    #region attributes

    /// <summary>
    /// Null after either constructor; the owner sets it through Player.
    /// </summary>
    private Player player;
    private float soundVolume;
    private float musicVolume;
    private bool skipIntro;
    private SystemLanguage language;
    private MeasureUnits measureUnit;
    private CameraViews cameraView;
    private ControlsModes controlsMode;
    private string facebookUser;

    #endregion

    #region constructors

    public SystemInfo() {
        player = null;
        // Both volumes start at 0.5. The setters do not clamp, so any float is stored.
        soundVolume = 0.5f;
        musicVolume = 0.5f;
        skipIntro = false;
        // The default language is the device language reported by Application.systemLanguage.
        language = Application.systemLanguage;
        measureUnit = MeasureUnits.Metric;
        cameraView = CameraViews.Car;
        controlsMode = ControlsModes.TiltToSteerMode;
        // Defaults to an empty string, not null.
        facebookUser = string.Empty;
    }

    public SystemInfo(DBSystemInfo dbSystemInfo) {
        this.player = null;
        // The row fields already have the enum and SystemLanguage types, so they are copied
        // without conversion.
        this.soundVolume = dbSystemInfo.SoundVolume;
        this.musicVolume = dbSystemInfo.MusicVolume;
        this.skipIntro = dbSystemInfo.SkipIntro;
        this.language = dbSystemInfo.Language;
        this.measureUnit = dbSystemInfo.MeasureUnit;
        this.cameraView = dbSystemInfo.CameraView;
        this.controlsMode = dbSystemInfo.ControlsMode;
        this.facebookUser = dbSystemInfo.FacebookUser;
    }

    #endregion

    #region mutators

    public Player Player {
        get { return this.player; }
        set { this.player = value; }
    }

    public float SoundVolume {
        get { return this.soundVolume; }
        set { this.soundVolume = value; }
    }

    public float MusicVolume {
        get { return this.musicVolume; }
        set { this.musicVolume = value; }
    }

    public bool SkipIntro {
        get { return this.skipIntro; }
        set { this.skipIntro = value; }
    }

    public SystemLanguage Language {
        get { return this.language; }
        set { this.language = value; }
    }

    public MeasureUnits MeasureUnit {
        get { return this.measureUnit; }
        set { this.measureUnit = value; }
    }

    public CameraViews CameraView {
        get { return this.cameraView; }
        set { this.cameraView = value; }
    }

    public ControlsModes ControlsMode {
        get { return this.controlsMode; }
        set { this.controlsMode = value; }
    }

    public string FacebookUser {
        get { return this.facebookUser; }
        set { this.facebookUser = value; }
    }

    #endregion
}
