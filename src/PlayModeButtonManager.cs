using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayModeButtonManager : MonoBehaviour {

	//Public UI objects
	public Button rifleManButton;
	public Button cannonButton;
	public Button sniperButton;
	public Button musketoonButton;
	public Button medicButton;
	public Button musicToggle;
	public Button tooltipsToggle;
	public Sprite onButton;
	public Sprite offButton;
	public Buttons buttonScript;
	public GameObject optionsMenu;
	public Slider musicVolume;
	public Slider effectsVolume;
	public Dropdown resolution;
	
	//Private Variables
	private AudioSource aSource;
	private bool fullScreen = true;
	
	//Music to be played
	public AudioClip[] songs = new AudioClip[1];
	
	// Use this for initialization
	void Start ()
	{
		buttonScript = gameObject.GetComponent<Buttons>();
		aSource = gameObject.GetComponent<AudioSource>();
		aSource.ignoreListenerVolume = true;


		// PlayMusic 0 means on; an unset key also reads 0, so music plays by default.
		int music = PlayerPrefs.GetInt("PlayMusic"); 
		if (music == 0)   //True not negitive  
		{
			PickSong();
		}
		
		//Activates the challenge buttons if needed
		int mission = GameModeLoader.mission;
		// Mission numbers 100 and above are challenges: every unit button is locked, then only the
		// one matching the challenge range is reopened.
		if (mission >= 100) //Challenges Active
		{
			rifleManButton.image.raycastTarget = false;
			rifleManButton.interactable = false;
			cannonButton.image.raycastTarget = false;
			cannonButton.interactable = false;
			sniperButton.image.raycastTarget = false;
			sniperButton.interactable = false;
			musketoonButton.image.raycastTarget = false;
			musketoonButton.interactable = false;
			medicButton.image.raycastTarget = false;
			medicButton.interactable = false;
			// 100 to 102 rifleman, up to 202 musketoon, up to 302 sniper; higher numbers leave all
			// buttons locked.
			if (mission <= 102)
			{
				rifleManButton.image.raycastTarget = true;
				rifleManButton.interactable = true;
			}
			else if (mission <= 202)
			{
				musketoonButton.image.raycastTarget = true;
				musketoonButton.interactable = true;
			}
			else if (mission <= 302)
			{
				sniperButton.image.raycastTarget = true;
				sniperButton.interactable = true;
			}
		}
	}

	//Fucntion that quits the game
	public void Quit()  
	{
		Application.LoadLevel(0);
	}
	
	//Fucntion that moves to the next mission
	public void Next()  
	{
		// Survival keeps its mission number; the next load continues the waves.
		if (GameModeLoader.mission != 99)
		{
			GameModeLoader.mission++;
			GameModeLoader.loadTemp = false;
		}
		Application.LoadLevel(1);
	}

	//Fucntion that restarts the current mission
	public void Retry()  
	{
		Application.LoadLevel(1);		
	}

	
	//Fucntion that rfeloads the current mission in case you need to turn off temporary devices
	public void Reload()  
	{
		// Resets survival to wave 1 as well as clearing the temporary load flag.
		GameModeLoader.loadTemp = false;	
		GameModeLoader.wave = 1;
		Application.LoadLevel(1);	
	}
	
	//Fucntion that turns the tooltips on or off
	public void ToggleTooltips()  
	{
		int tips = PlayerPrefs.GetInt("DisplayTips"); 
		// DisplayTips follows the same rule as PlayMusic: 0 on, 1 off.
		if (tips == 0)
		{
			PlayerPrefs.SetInt("DisplayTips", 1);
			tooltipsToggle.image.sprite = offButton;
			buttonScript.DisableToolTips(false);
		}
		else if (tips == 1)  //False
		{
			PlayerPrefs.SetInt("DisplayTips", 0);
			tooltipsToggle.image.sprite = onButton;
			buttonScript.DisableToolTips(true);
		}	
	}

	//Fucntion that turns the music back to on or off 
	public void ToggleMusic()  
	{
		int music = PlayerPrefs.GetInt("PlayMusic"); 
		if (music == 0)
		{
			PlayerPrefs.SetInt("PlayMusic", 1);
			musicToggle.image.sprite = offButton;
			aSource.Stop();
		}
		else if (music == 1)  //False
		{
			PlayerPrefs.SetInt("PlayMusic", 0);
			musicToggle.image.sprite = onButton;
			PickSong();
		}	
	}

	public void ActivateMenu()   
	{
		// The toggles show the saved choices, read as ToggleMusic and ToggleTooltips write them.
		int music = PlayerPrefs.GetInt("PlayMusic"); 
		if (music == 0)
		{
			musicToggle.image.sprite = onButton;
		}
		else if (music == 1)  //False
		{
			musicToggle.image.sprite = offButton;
		}

		int tips = PlayerPrefs.GetInt("DisplayTips"); 
		if (tips == 0)
		{
			tooltipsToggle.image.sprite = onButton;
		}
		else if (tips == 1)  //False
		{
			tooltipsToggle.image.sprite = offButton;
		}
	}

	
	//Picks a random song to play from the ones in the songs[] array and starts to play it
	private void PickSong()   
	{
		// Upper bound is exclusive, picking 0, 1 or 2, so songs needs at least three clips.
		int song = UnityEngine.Random.Range(0,3);
		
		aSource.clip = songs[song];
		aSource.Play();
	}
	
	//Displays or hides the options menu
	public void DisplayOptions(bool display)
	{
		if (display)
		{
			optionsMenu.SetActive(true);
		} 
		else
		{
			optionsMenu.SetActive(false);
		}
	}
	
	public void SetMusicVolume()
	{
		float newMusicVolume = musicVolume.value;
		// Slider maps to 0..0.75 for playback; the saved value is shifted down by 0.25, e.g.
		// slider 1 plays 0.75 and stores 0.5.
		newMusicVolume = newMusicVolume * 0.75F;
		aSource.volume = newMusicVolume;
		newMusicVolume = newMusicVolume - 0.25F;
		PlayerPrefs.SetFloat("MusicVolume", newMusicVolume);
	}
	public void SetEffectsVolume()
	{
		float newEffectsVolume = effectsVolume.value;
		// Listener volume scales everything except this music, which ignores it as set in Start.
		// Saved value is the slider minus 0.5.
		AudioListener.volume = effectsVolume.value;
		newEffectsVolume = newEffectsVolume - 0.5F;
		PlayerPrefs.SetFloat("EffectsVolume", newEffectsVolume);
	}
	public void SetResolution()
	{
		// Dropdown index order must match these branches; an index above 5 changes nothing.
		int res = resolution.value;
		if (res == 0)
		{
			Screen.SetResolution(1024, 576, fullScreen);   //Set to 1024, 576
		}
		else if (res == 1)
		{
			Screen.SetResolution(1280, 720, fullScreen);	//Set to 1280, 720
		}
		else if (res == 2)
		{
			Screen.SetResolution(1600, 900, fullScreen);	//Set to 1600, 900
		}
		else if (res == 3) 
		{
			Screen.SetResolution(1920, 1080, fullScreen);	//Set to 1920, 1080
		}
		else if (res == 4) 
		{
			Screen.SetResolution(1280, 800, fullScreen);	//Set to 1280, 800
		}
		else if (res == 5) 
		{
			Screen.SetResolution(1440, 900, fullScreen);	//Set to 1440, 900
		}
	}
	
	public void ToggleFullScreen()
	{
		// Switches between full screen and windowed, at 960x540 since res is fixed at 3.
		fullScreen = !fullScreen;
		int res = 3;
		if (res == 0)
		{
			Screen.SetResolution(1024, 576, fullScreen);   //Set to 1024, 576
		}
		else if (res == 1)
		{
			Screen.SetResolution(1280, 720, fullScreen);	//Set to 1280, 720
		}
		else if (res == 2)
		{
			Screen.SetResolution(1600, 900, fullScreen);	//Set to 1600, 900
		}
		else if (res == 3) 
		{
			Screen.SetResolution(960, 540, fullScreen);	//Set to 960, 540
		}
		else if (res == 4) 
		{
			Screen.SetResolution(1280, 800, fullScreen);	//Set to 1280, 800
		}
		else if (res == 5) 
		{
			Screen.SetResolution(1440, 900, fullScreen);	//Set to 1440, 900
		}
	}
}
