/*
 * Chooses and applies the startup splash artwork and stores launch options in PlayerPrefs.
 * GetLaunchArtwork picks an artwork index once per launch from the saved Mode (random, sequential
 * or fixed) and caches it; ApplyTitle uses that index to swap the title logo for a loaded image
 * and shows or hides the title labels. Each option setter saves at once, and the screen-awake and
 * rotation setters also reapply their screen settings immediately.
 */
using UnityEngine;

using System;
using System.IO;

internal static class StartupPresentation
{
	/// <summary>
	/// Index 0 is random, 1 is sequential, and each later index is a fixed artwork at index minus
	/// 2, so the five fixed modes map to artworks 0 to 4.
	/// </summary>
	internal static readonly string[] ModeNames = new string[] {
		"Random",
		"Sequential",
		"Early logo",
		"Classic",
		"Clone Wars",
		"Rey & Kylo",
		"Solo"
	};

	const string KeepScreenAwakeKey = "Option.KeepScreenAwake";
	const string AutoRotateKey = "Option.LandscapeAutoRotate";
	const string LandscapeSideKey = "Option.LockedLandscapeSide";
	const string SkipKey = "Option.SkipFenretoLogo";
	const string HideTextKey = "Option.HideSplashText";
	const string ModeKey = "Option.SplashMode";
	const string NextKey = "Option.SplashNext";
	const int Sequential = 1;
	const int FirstFixedMode = 2;
	/// <summary>
	/// Minus one means no artwork has been chosen yet this launch.
	/// </summary>
	static int launchArtwork = -1;
	static Texture2D launchTexture;

	internal static void ApplyTitle( Title title )
	{
		var artwork = GetLaunchArtwork();
		// Only artworks 0 to 3 have a file name here; for index 4 the check below skips the swap
		// and the original logo stays.
		string[] files = { "early" , "classic" , "clone-wars" , "rey-kylo" };
		var logo = title.transform.Find( "Title (Sprite)" );
		if ( artwork < files.Length && null != logo )
		{
			if ( null == launchTexture )
			{
				// Resources is tried first; the streaming-assets PNG is the fallback and is read
				// only when larger than 1024 bytes.
				launchTexture = Resources.Load<Texture2D>( "StartupSplash/" + files[ artwork ] );
				if ( null == launchTexture )
				{
					var path = System.IO.Path.Combine( Application.streamingAssetsPath , "StartupSplash" , files[ artwork ] + ".png" );
					if ( System.IO.File.Exists( path ) && 1024 < new System.IO.FileInfo( path ).Length )
					{
						var bytes = System.IO.File.ReadAllBytes( path );
						// LoadImage replaces the 2x2 placeholder size with the image's own; on
						// failure the texture is destroyed and the logo stays unchanged.
						var texture = new Texture2D( 2 , 2 , TextureFormat.RGBA32 , false );
						if ( texture.LoadImage( bytes ) )
							launchTexture = texture;
						else
							UnityEngine.Object.Destroy( texture );
					}
				}
			}
			var original = logo.GetComponent<UISprite>();
			if ( null != launchTexture && null != original )
			{
			// A sibling UITexture copies the sprite's transform, size, depth, anchors and shader
			// so it takes the same place, then the sprite is disabled rather than removed.
			var host = new GameObject( "Startup artwork" ) { layer = logo.gameObject.layer };
			host.transform.SetParent( logo.parent , false );
			host.transform.localPosition = logo.localPosition;
			host.transform.localRotation = logo.localRotation;
			host.transform.localScale = logo.localScale;
			var sprite = host.AddComponent<UITexture>();
			sprite.pivot = original.pivot;
			sprite.width = original.width;
			sprite.height = original.height;
			sprite.depth = original.depth;
			sprite.leftAnchor.Set( original.leftAnchor.target , original.leftAnchor.relative , original.leftAnchor.absolute );
			sprite.rightAnchor.Set( original.rightAnchor.target , original.rightAnchor.relative , original.rightAnchor.absolute );
			sprite.topAnchor.Set( original.topAnchor.target , original.topAnchor.relative , original.topAnchor.absolute );
			sprite.bottomAnchor.Set( original.bottomAnchor.target , original.bottomAnchor.relative ,
				original.bottomAnchor.absolute );
			if ( null != original.material )
				sprite.shader = original.material.shader;
			sprite.mainTexture = launchTexture;
			sprite.color = Color.white;
			sprite.keepAspectRatio = original.keepAspectRatio;
			sprite.aspectRatio = original.aspectRatio;
			sprite.ignoreSafeArea = original.ignoreSafeArea;
			sprite.updateAnchors = original.updateAnchors;
			sprite.uvRect = new Rect( 0 , 0 , 1 , 1 );
			sprite.fixedAspect = false;
			sprite.drawRegion = new Vector4( 0 , 0 , 1 , 1 );
			sprite.UpdateAnchors();
			original.enabled = false;
			}
		}
		string[] texts = { "Monster_CI" , "Copyright" , "Info (Label)" , "Version" };
		for ( var index = 0 ; index < texts.Length ; ++index )
		{
			var label = title.transform.Find( texts[ index ] );
			if ( null != label )
				label.gameObject.SetActive( !HideSplashText );
		}
		var logotype = title.transform.Find( "Logo (Sprite)" );
		if ( null != logotype )
			logotype.gameObject.SetActive( !HideSplashText && ( 1 != artwork || null == launchTexture ) );
	}

	internal static bool KeepScreenAwake {
		// Defaults to true when never saved.
		get { return 1 == PlayerPrefs.GetInt( KeepScreenAwakeKey , 1 ); }
		set {
			PlayerPrefs.SetInt( KeepScreenAwakeKey , value ? 1 : 0 );
			PlayerPrefs.Save();
			ApplyMenuSleepTimeout();
		}
	}

	internal static bool LandscapeAutoRotate {
		get { return 1 == PlayerPrefs.GetInt( AutoRotateKey , 1 ); }
		set {
			if ( !value )
			{
				// Turning auto-rotate off records the current side: right when locked to
				// LandscapeRight or auto-rotating with the device in LandscapeRight, otherwise
				// left.
				var landscapeRight = Screen.orientation == ScreenOrientation.LandscapeRight ||
					Screen.orientation == ScreenOrientation.AutoRotation && Input.deviceOrientation == DeviceOrientation.LandscapeRight;
				PlayerPrefs.SetInt( LandscapeSideKey , landscapeRight ? 1 : 0 );
			}
			PlayerPrefs.SetInt( AutoRotateKey , value ? 1 : 0 );
			PlayerPrefs.Save();
			ApplyLandscapeRotation();
		}
	}

	internal static void ApplyMenuSleepTimeout()
	{
		Screen.sleepTimeout = KeepScreenAwake ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
	}

	internal static void ApplyLandscapeRotation()
	{
		// Only Android is affected; both landscape sides stay allowed, and a locked screen uses
		// the saved side, left when none was saved.
		if ( RuntimePlatform.Android != Application.platform ) return;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.orientation = LandscapeAutoRotate ? ScreenOrientation.AutoRotation :
			1 == PlayerPrefs.GetInt( LandscapeSideKey ) ? ScreenOrientation.LandscapeRight : ScreenOrientation.LandscapeLeft;
	}

	internal static bool SkipFenreto {
		get { return 1 == PlayerPrefs.GetInt( SkipKey ); }
		set {
			PlayerPrefs.SetInt( SkipKey , value ? 1 : 0 );
			PlayerPrefs.Save();
		}
	}

	internal static bool HideSplashText {
		get { return 1 == PlayerPrefs.GetInt( HideTextKey ); }
		set {
			PlayerPrefs.SetInt( HideTextKey , value ? 1 : 0 );
			PlayerPrefs.Save();
		}
	}

	internal static int Mode {
		get {
			var value = PlayerPrefs.GetInt( ModeKey );
			// Out-of-range saved values fall back to 0, random.
			return value < 0 || value >= ModeNames.Length ? 0 : value;
		}
		set {
			// Reassigning the current mode writes nothing, so it does not restart the sequence.
			if ( value == Mode ) return;
			PlayerPrefs.SetInt( ModeKey , value );
			// Switching to sequential restarts its cycle at artwork 0.
			if ( Sequential == value ) PlayerPrefs.SetInt( NextKey , 0 );
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Runs as the runtime starts, clearing the cached choice so each launch picks again.
	/// </summary>
	[RuntimeInitializeOnLoadMethod( RuntimeInitializeLoadType.SubsystemRegistration )]
	static void ResetLaunchArtwork()
	{
		launchArtwork = -1;
		launchTexture = null;
	}

	internal static int GetLaunchArtwork()
	{
		// Example for sequential with saved next 4: artwork 4 is chosen and 0 is stored, since (4
		// + 1) % 5 is 0; an out-of-range saved value starts at 0.
		if ( 0 <= launchArtwork ) return launchArtwork;
		var artworkCount = ModeNames.Length - 2;
		var mode = Mode;
		if ( Sequential == mode )
		{
			var next = PlayerPrefs.GetInt( NextKey );
			launchArtwork = 0 <= next && next < artworkCount ? next : 0;
			PlayerPrefs.SetInt( NextKey , ( launchArtwork + 1 ) % artworkCount );
			PlayerPrefs.Save();
		}
		else if ( FirstFixedMode <= mode )
			launchArtwork = mode - FirstFixedMode;
		else
			launchArtwork = new System.Random().Next( artworkCount );
		return launchArtwork;
	}
}
