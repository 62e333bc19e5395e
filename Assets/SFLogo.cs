/*
 * Drives the splash logo: animation events start the logo sound and, once, begin loading the
 * "test" level asynchronously through SFLevelLoader. The loader's completion callback records that
 * loading finished and resets the loader when the animation has already ended. The flags
 * _animationFinished and _sceneLoaded keep each step from running more than once, however often
 * the events fire. Every frame the screen orientation follows the device between the two landscape
 * orientations. In the web player, Start also injects a stylesheet, a page background, a header
 * link and social links into the hosting HTML page, and sets the Facebook canvas size.
 */
using System;
using Assets.Common.Source;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;

public class SFLogo : MonoBehaviour {

	[SerializeField]
	public AudioMixer audioMixer;

	// members

	private Action _onLoadLevelActiondHandler;

	/// <summary>
	/// Set once the loader's completion callback has run; later callbacks return early.
	/// </summary>
	private bool _sceneLoaded;
	/// <summary>
	/// Set once OnAnimationFinished has started the load; it blocks a second load and keeps the
	/// logo sound from restarting if the start event fires again.
	/// </summary>
	private bool _animationFinished;


	void Start()
	{
		_onLoadLevelActiondHandler = OnLoadLevelActiondHandler;

		// The page steps use Application.ExternalEval, which runs script in the hosting page, so
		// they are done only in the web player.
		if (Application.isWebPlayer)
		{
			SetupCanvas();
		}
	}
	
	//follow the device's landscape orientation
	void Update()
	{
		// Only the two landscape readings are followed; portrait or flat readings leave the
		// orientation unchanged, and the inequality check avoids reassigning it every frame.
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
	}
	#region Event Handlers

	//event that starts the logo music
	[UsedImplicitly]
	public void OnAnimationStarted()
	{
		if (_animationFinished)
		{	

			return;
		}

		// Uses the AudioSource on this same object; without one, GetComponent returns null and
		// Play throws.
		AudioSource audioSource = GetComponent<AudioSource>();
		audioSource.Play();
	}

	//event that loads the next level after a timeout (splashscreen)
	[UsedImplicitly]
	public void OnAnimationFinished()
	{
		if (_animationFinished)
		{
			return;
		}

		// Starts the asynchronous load of the "test" level; the loader later calls
		// OnLoadLevelActiondHandler through the cached delegate.
		StartCoroutine(SFLevelLoader.Instance.LoadLevelAsync("test", false, _onLoadLevelActiondHandler));

		// StartCoroutine runs the coroutine up to its first yield before returning, so a callback
		// made in that first step still sees this flag false and skips ResetState.
		_animationFinished = true;
	}

	#endregion

	#region Private Methods

	private void OnLoadLevelActiondHandler()
	{
		if (_sceneLoaded)
		{
			return;
		}
		SFDebug.Log("OnLoadLevelActiondHandler() Loading complete! Time : " + DateTime.Now);
		_sceneLoaded = true;

		// ResetState runs only when both the animation and the load have finished.
		if (_animationFinished)
		{
			SFLevelLoader.Instance.ResetState();
		}
	}

	private void SetupCanvas()
	{
		// Extra CSS
		embededCSS();
		
		SetFacebookCanvasSize();
		
		// Body background for default_style.css
		changeCanvasBackground();
		
		CreateDownloadButtons();
		CreateSocialButtons();
	}
	
	private void embededCSS()
	{
		// Creates a stylesheet link element and appends it to the page head.
		string script = "var fileref=document.createElement('link');fileref.setAttribute('rel', 'stylesheet');fileref.setAttribute('type', 'text/css');fileref.setAttribute('href', 'https://www.bait-games.example/games/bait/css/default_style.css');document.getElementsByTagName('head')[0].appendChild(fileref);";
		Application.ExternalEval(script);		
	}
	
	private void SetFacebookCanvasSize()
	{
		// Fixed 960 by 600 size, not full screen, centered horizontally and placed at the top with
		// zero offset.
		FB.Canvas.SetResolution(960, 600, false, 0, FBScreen.CenterHorizontal(), FBScreen.Top(0f));
	}
	
	private void changeCanvasBackground()
	{
		// Sets the page body's background image through its inline style.
		string script = "document.getElementsByTagName('body')[0].style.backgroundImage=\"url('https://www.bait-games.example/games/bait/images/back.jpg')\";";	
		Application.ExternalEval(script);
	}
	
	private void CreateDownloadButtons()
	{
		// Builds a header div holding one linked badge image that opens in a new tab, and inserts
		// it as the first child of the element with id unityPlayerEmbed; if that element is absent
		// the script fails in the page.
		string script = "" +
			"var iDiv = document.createElement('div');" +
			"iDiv.className = 'header';" +
			"iDiv.style.backgroundImage = \"url('https://www.bait-games.example/games/bait/images/top_back.jpg')\";" +
		"var aRef = document.createElement('a');aRef.setAttribute('href', 'https://play.google.com/store/apps/details?id=com.example.bait');aRef.setAttribute('target', '_blank');" +
			"var img = document.createElement('img');img.setAttribute('class' , 'headerButton');img.setAttribute('src' , 'https://www.bait-games.example/games/bait/images/googleplay.png');aRef.appendChild(img);" +
				"" +
					"iDiv.appendChild(aRef);" +
				"" +
			"var unityContainer = document.getElementById('unityPlayerEmbed');" +
			"unityContainer.insertBefore(iDiv, unityContainer.firstChild);" +
			"";
		
		Application.ExternalEval(script);
	}
	
	private void CreateSocialButtons()
	{
		// Builds a div with three spans, each holding a linked image that opens in a new tab, and
		// appends it to the end of the page body.
		string script = "" +
			"var socialDiv = document.createElement('div');" +
			"socialDiv.className = 'social';" +
				"" +
					"var socialFacebookSpan = document.createElement('span');" +
					"" +
						"var socialFacebookRef = document.createElement('a');" +
						"socialFacebookRef.setAttribute('href', 'https://www.facebook.com/example.studio');" +
						"socialFacebookRef.setAttribute('target', '_blank');" +
						"" +
							"var socialFacebookImg = document.createElement('img');" +
							"socialFacebookImg.setAttribute('class' , 'socialButton');" +
							"socialFacebookImg.setAttribute('src' , 'https://www.bait-games.example/games/bait/images/facebook.png');" +
							"socialFacebookRef.appendChild(socialFacebookImg);" +
							"" +
							
						"socialFacebookSpan.appendChild(socialFacebookRef);" +
						"" +
					
					"socialDiv.appendChild(socialFacebookSpan);" +
				"" +
				"var socialYoutubeSpan = document.createElement('span');" +
					"" +
						"var socialYoutubeRef = document.createElement('a');" +
						"socialYoutubeRef.setAttribute('href', 'https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/videos');" +
						"socialYoutubeRef.setAttribute('target', '_blank');" +
						"" +
							"var socialYoutubeImg = document.createElement('img');" +
							"socialYoutubeImg.setAttribute('class' , 'socialButton');" +
							"socialYoutubeImg.setAttribute('src' , 'https://www.bait-games.example/games/bait/images/youtube.png');" +
							"" +
							"socialYoutubeRef.appendChild(socialYoutubeImg);" +
							"" +
						"socialYoutubeSpan.appendChild(socialYoutubeRef);" +
						"" +
					"socialDiv.appendChild(socialYoutubeSpan);" +
					"" +
				"var socialTweeterSpan = document.createElement('span');" +
					"" +
						"var socialTweeterRef = document.createElement('a');" +
						"socialTweeterRef.setAttribute('href', 'https://twitter.com/ExampleStudio');" +
						"socialTweeterRef.setAttribute('target', '_blank');" +
						"" +
							"var socialTweeterImg = document.createElement('img');" +
							"socialTweeterImg.setAttribute('class' , 'socialButton');" +
							"socialTweeterImg.setAttribute('src' , 'https://www.bait-games.example/games/bait/images/twitter.png');" +
							"socialTweeterRef.appendChild(socialTweeterImg);" +
							"" +
						"socialTweeterSpan.appendChild(socialTweeterRef);" +
						"" +
					"socialDiv.appendChild(socialTweeterSpan);" +
			
				"document.getElementsByTagName('body')[0].appendChild(socialDiv);" +
			"";
		
		Application.ExternalEval(script);
	}

	#endregion Private Methods
}
