/*
 * Holds the settings row for one player, keyed by player id: sound and music volume, intro skip,
 * language, measure units, camera view, controls mode and an optional social account name. The
 * copy constructor copies each setting one to one, keeping only the player's id.
 */
using System;
using RenreTo.Persistence;

[DBTable()]
public class DBSystemInfo
{	
		[DBField(Primary = true)]
		private int playerId;
		[DBField]
		private float soundVolume;
		[DBField]
		private float musicVolume;
		[DBField(Nullable = false)]
		private bool skipIntro;
		/// <summary>
		/// Language uses the engine's UnityEngine.SystemLanguage enum. The next three enums are
		/// nested in the game's own SystemInfo class, because UnityEngine is not imported in this
		/// file.
		/// </summary>
		[DBField(Nullable = false)]
		private UnityEngine.SystemLanguage language;
		[DBField(Nullable = false)]
		private SystemInfo.MeasureUnits measureUnit;
		[DBField(Nullable = false)]
		private SystemInfo.CameraViews cameraView;
		[DBField(Nullable = false)]
		private SystemInfo.ControlsModes controlsMode;
		/// <summary>
		/// The only field explicitly marked Nullable = true, yet the default constructor still
		/// fills it with an empty string.
		/// </summary>
		[DBField(Nullable = true)]
		private string facebookUser;
		[DBField]
		[NonEncryptable]
		private string checksum;
	
		public DBSystemInfo ()
		{
				playerId = 0;
				// Fresh settings start both volumes at 0.5, with the intro not skipped, metric
				// units, the car camera and tilt steering.
				soundVolume = 0.5F;
				musicVolume = 0.5F;
				skipIntro = false;
				// The default language is read from the device when the object is built, so
				// defaults made on different devices can differ.
				language = UnityEngine.Application.systemLanguage;
				measureUnit = SystemInfo.MeasureUnits.Metric;
				cameraView = SystemInfo.CameraViews.Car;
				controlsMode = SystemInfo.ControlsModes.TiltToSteerMode;
				facebookUser = string.Empty;
		}
	
		public DBSystemInfo (SystemInfo systemInfo)
		{
				// systemInfo.Player must be set; only its id is kept.
				this.playerId = systemInfo.Player.Id;
				this.soundVolume = systemInfo.SoundVolume;
				this.musicVolume = systemInfo.MusicVolume;
				this.skipIntro = systemInfo.SkipIntro;
				this.language = systemInfo.Language;
				this.measureUnit = systemInfo.MeasureUnit;
				this.cameraView = systemInfo.CameraView;
				this.controlsMode = systemInfo.ControlsMode;
				this.facebookUser = systemInfo.FacebookUser;
		}

		public int PlayerId {
				get { return this.playerId; }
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

		public UnityEngine.SystemLanguage Language {
				get { return this.language; }
				set { this.language = value; }
		}

		public SystemInfo.MeasureUnits MeasureUnit {
				get { return this.measureUnit; }
				set { this.measureUnit = value; }
		}

		public SystemInfo.CameraViews CameraView {
				get { return this.cameraView; }
				set { this.cameraView = value; }
		}

		public SystemInfo.ControlsModes ControlsMode {
				get { return this.controlsMode; }
				set { this.controlsMode = value; }
		}

		public string FacebookUser {
				get { return this.facebookUser; }
				set { this.facebookUser = value; }
		}
}
