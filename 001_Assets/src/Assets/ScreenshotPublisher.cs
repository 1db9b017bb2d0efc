/*
 * Captures a branded screenshot and posts it to a social platform. Publish puts the player's name
 * and vehicle icon in the scene. It saves each GUI root's visibility into the root's data and then
 * hides it. It switches from the main camera to the screenshot camera, fades out a white flash and
 * arms the capture flag after a timer. The next OnPostRender reads the screen into a texture and
 * posts it. It then schedules another timer that restores every saved visibility and the main
 * camera.
 */
using UnityEngine;
using RenreTo.GUI;
using RenreTo.Concurrency;
using Fusion.Social;

public class ScreenshotPublisher : MonoBehaviour {
	
	public static ScreenshotPublisher Instance { get; set; }
	
	public Camera mainCamera;
	public Camera screenshotCamera;
	public AudioClip sound;
	public TextMesh text;
	public Renderer logo;
	
	private ISocialPlatform socialPlatform;
	
	private Image flash = null;
	/// <summary>
	/// Set by the timer in Publish and cleared after a capture. OnPostRender does nothing while it
	/// is false.
	/// </summary>
	private bool takeScreenshot;

	private string message;
	
	private void Awake() {
		Instance = this;
		flash = new Image("Flash", "GuiFinal/Shared/white");
		flash.SetScaleMode(ScaleMode.StretchToFill);
		flash.SetAllAnchors();
		flash.SetVisibility(Visibility.Hidden);
		takeScreenshot = false;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	private void OnDestroy() {
		flash.Detach();
		flash = null;
	}
	
	private void OnPostRender() {
		if(!takeScreenshot) {
			return;	
		}
		
		if(screenshotCamera != null) {
        	// Runs after this camera has rendered, so ReadPixels copies the finished full-screen
        	// frame into an RGB24 texture without mipmaps.
        	Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
   			texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0,false);
			texture.Apply();
			socialPlatform.Post(message, texture, null);
		}
		
		new Timer((t) => {
			GUIManager.SharedInstance.Roots.ForEach(w => {
				w.SetVisibility((Visibility) w.GetData());
			});
			screenshotCamera.enabled = false;
			mainCamera.enabled = true;
		}, 1f).Schedule();
		
		takeScreenshot = false;
	}
	
	public void Publish(string message, ISocialPlatform socialPlatform) {
		this.message = message;
		this.socialPlatform = socialPlatform;
		
		Player player = new SystemInfoDAO().GetPlayer();
		text.text = player.Name;
		logo.sharedMaterial.mainTexture = Resources.Load(player.Vehicle.Icon, typeof(Texture2D)) as Texture2D;
		
		GUIManager.SharedInstance.Roots.ForEach(w => {
			w.SetData(w.GetVisibility());
			w.SetVisibility(Visibility.Hidden);
		});
		
		mainCamera.enabled = false;
		screenshotCamera.enabled = true;
		flash.SetVisibility(Visibility.Visible);
		GUIManager.SharedInstance.BringToFront(flash);
		flash.SetWidgetAnimation(new FadeOutAnimation(0.25f));
		
		new Timer(t => {
			takeScreenshot = true;
		}, 2).Schedule();
		
		if(sound != null) {
			AudioFXs.Instance.PlayOneShot(sound);
		}
	}
}
