using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sorts each team's pieces into offensive units, defensive units and blocks, and decides tie, win,
/// loss or next wave as they die.
/// </summary>
public class GameTracker : MonoBehaviour
{
	private Boolean redOffense = false;
	private Boolean redDefense = false;
	private Boolean blueOffense = false;
	private Boolean blueDefense = false;
	private Boolean clearingBlocks = false;  //So remove unit does not try to remove block that is being remove all blocks

	private List<GameObject> redTeamUnitsAliveOffensive = new List<GameObject>();  //Units on the red team that are on the offensive
	private List<GameObject> redTeamUnitsAliveDeffensive = new List<GameObject>();//Units on the red team that are on the Deffensive
	private List<GameObject> redTeamBlocksAlive = new List<GameObject>();  //Blocks on the red team that are alive
	private List<GameObject> blueTeamUnitsAliveOffensive = new List<GameObject>();  //Units on the blue team that are on the offensive
	private List<GameObject> blueTeamUnitsAliveDeffensive = new List<GameObject>();  //Units on the blue team that are on the Deffensive
	private List<GameObject> blueTeamBlocksAlive = new List<GameObject>();  //Blocks on the blue team that are alive

	public GameObject missionLoseBox; //This box is displayed when the game is lost
	public GameObject wavesLoseBox; //This box is displayed when the game is lost
	public GameObject winBox;	//This box is displayed when the game is won
	public GameObject missionsFinishedBox; //Displayed when all missions are finsihed
	public GameObject rifleChallengesFinishedBox; //Displayed when all rifleman challenge are won
	public GameObject musketoonChallengesFinishedBox; //Displayed when all musketon challenges are won
	public GameObject sniperChallengesFinishedBox; //Displayed when all sniper challenges are won
	public GameObject redWins; //Displayed on endless mode when red team wins
	public GameObject blueWins; //Displayed on endless mode when blue team wins

	private WaveSurvivalManager waveScript;

	// Use this for initialization
	void Start ()
	{
		waveScript = gameObject.GetComponent<WaveSurvivalManager>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Invoked by name from elsewhere; the lists must be filled before any unitDied call or every
	/// count reads zero.
	/// </summary>
	private void startGame() //All start game jobs should go in here if need be
	{
		setUnits();	
	}

	/// <summary>
	/// Pieces are told apart only by their instantiated prefab name, so renaming a prefab silently
	/// stops it being tracked.
	/// </summary>
	private void unitDied(GameObject gO)  //Called when a unit or block dies
	{	
		// While tieBreaker kills blocks it is iterating the block lists; skipping here avoids
		// modifying a list mid-foreach.
		if (clearingBlocks == false)
		{
			/***Decides which list to remove the unit from****/
			if (gO.name == "HalfBlockRed(Clone)" || gO.name == "LongBlockRed(Clone)" || gO.name == "QuarterBlockRed(Clone)")
			{
				redTeamBlocksAlive.Remove(gO);
			} 	
			else if (gO.name == "HalfBlockBlue(Clone)" || gO.name == "LongBlockBlue(Clone)" || gO.name == "QuarterBlockBlue(Clone)")
			{
				blueTeamBlocksAlive.Remove(gO);
			}	
			else 
			{		  					
				// The stance read now must match the one used when the unit was listed, otherwise
				// Remove finds nothing and the count never reaches zero.
				if (gO.name == "RifleManRed(Clone)")
				{			
					if (gO.GetComponent<Rifleman>().defenceStance)
					{
						redTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						redTeamUnitsAliveOffensive.Remove(gO);	
					}	
				} 
				else if (gO.name == "RifleManBlue(Clone)")
				{		
					if (gO.GetComponent<Rifleman>().defenceStance)
					{
						blueTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						blueTeamUnitsAliveOffensive.Remove(gO);	
					}	
				}
				else if (gO.name == "CannonRed(Clone)")
				{	
					if (gO.GetComponent<Cannon>().defenceStance)
					{
						redTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						redTeamUnitsAliveOffensive.Remove(gO);	
					}	
				} 
				else if (gO.name == "CannonBlue(Clone)")
				{
					if (gO.GetComponent<Cannon>().defenceStance)
					{
						blueTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						blueTeamUnitsAliveOffensive.Remove(gO);	
					}	
				} 
				else if (gO.name == "SniperRed(Clone)")
				{			
					if (gO.GetComponent<Sniper>().defenceStance)
					{
						redTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						redTeamUnitsAliveOffensive.Remove(gO);	
					}	
				} 
				else if (gO.name == "SniperBlue(Clone)")
				{
					if (gO.GetComponent<Sniper>().defenceStance)
					{
						blueTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						blueTeamUnitsAliveOffensive.Remove(gO);	
					}	
				} 
				else if (gO.name == "MusketoonRed(Clone)")
				{
					if (gO.GetComponent<Musketoon>().defenceStance)
					{
						redTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						redTeamUnitsAliveOffensive.Remove(gO);	
					}	
				} 
				else if (gO.name == "MusketoonBlue(Clone)")
				{
					if (gO.GetComponent<Musketoon>().defenceStance)
					{
						blueTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						blueTeamUnitsAliveOffensive.Remove(gO);	
					}	
				}
				else if (gO.name == "MedicRed(Clone)")
				{
					if (gO.GetComponent<Medic>().defenceStance)
					{
						redTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						redTeamUnitsAliveOffensive.Remove(gO);	
					}	
				} 
				else if (gO.name == "MedicBlue(Clone)")
				{
					if (gO.GetComponent<Medic>().defenceStance)
					{
						blueTeamUnitsAliveDeffensive.Remove(gO);
					}
					else
					{
						blueTeamUnitsAliveOffensive.Remove(gO);	
					}	
				}
			}
			
			/***Start checking for end/tie game conditions****/
			if (redTeamUnitsAliveOffensive.Count == 0) 
			{
				redOffense = false;	
			}
				
			if (redTeamUnitsAliveDeffensive.Count == 0)
			{
				redDefense = false;	
			}
			
			if (blueTeamUnitsAliveOffensive.Count == 0)
			{
				blueOffense = false;	
			}
				
			if (blueTeamUnitsAliveDeffensive.Count == 0)
			{
				blueDefense = false;	
			}
			
			// Mission 99 is survival, which never uses the tie break. After a tie break both flags
			// are true again, so the end checks below only fire if a side has no units at all.
			if ((redOffense == false) && (blueOffense == false) && GameModeLoader.mission != 99)  //Means both teams are on defense, end the tie game
			{
				tieBreaker();
			}
			
			
			/***Check for end game conditions****/
			if (redOffense == false && redDefense == false)
			{
				endGame("BlueTeam");
			}
			
			if (blueOffense == false && blueDefense == false)
			{
				endGame("RedTeam");
			}
		}
	}
	
	/// <summary>
	/// Only objects tagged RedTeam or BlueTeam with a known prefab name are listed; anything else
	/// is ignored.
	/// </summary>
	private void setUnits()
	{
		GameObject[] redTeamObjects = GameObject.FindGameObjectsWithTag("RedTeam");  //Finds all units of the specified tag
		GameObject[] blueTeamObjects = GameObject.FindGameObjectsWithTag("BlueTeam");  //Finds all units of the specified tag
		
		/***Separates red team units into the correct list based on the unit himsef and his stance****/
		foreach (GameObject unit in redTeamObjects)
		{			
			if (unit.name == "HalfBlockRed(Clone)" || unit.name == "LongBlockRed(Clone)" || unit.name == "QuarterBlockRed(Clone)")
			{
				redTeamBlocksAlive.Add(unit);
			} 
			else if (unit.name == "RifleManRed(Clone)")
			{		
				if (unit.GetComponent<Rifleman>().defenceStance)
				{
					redTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					redTeamUnitsAliveOffensive.Add(unit);
				}	
			} 
			else if (unit.name == "CannonRed(Clone)")
			{	
				if (unit.GetComponent<Cannon>().defenceStance)
				{
					redTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					redTeamUnitsAliveOffensive.Add(unit);
				}	
			} 
			else if (unit.name == "SniperRed(Clone)")
			{			
				if (unit.GetComponent<Sniper>().defenceStance)
				{
					redTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					redTeamUnitsAliveOffensive.Add(unit);
				}	
			} 
			else if (unit.name == "MusketoonRed(Clone)")
			{
				if (unit.GetComponent<Musketoon>().defenceStance)
				{
					redTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					redTeamUnitsAliveOffensive.Add(unit);
				}	
			} 
			else if (unit.name == "MedicRed(Clone)")
			{
				if (unit.GetComponent<Medic>().defenceStance)
				{
					redTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					redTeamUnitsAliveOffensive.Add(unit);
				}	
			}	
		}
		
		/***Separates blue team units into the correct list based on the unit himsef and his stance****/
		foreach (GameObject unit in blueTeamObjects)
		{	
			if (unit.name == "HalfBlockBlue(Clone)" || unit.name == "LongBlockBlue(Clone)" || unit.name == "QuarterBlockBlue(Clone)")
			{
				blueTeamBlocksAlive.Add(unit);
			} 
			else if (unit.name == "RifleManBlue(Clone)")
			{		
				if (unit.GetComponent<Rifleman>().defenceStance)
				{
					blueTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					blueTeamUnitsAliveOffensive.Add(unit);
				}	
			} 
			else if (unit.name == "CannonBlue(Clone)")
			{
				if (unit.GetComponent<Cannon>().defenceStance)
				{
					blueTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					blueTeamUnitsAliveOffensive.Add(unit);
				}	
			} 
			else if (unit.name == "SniperBlue(Clone)")
			{
				if (unit.GetComponent<Sniper>().defenceStance)
				{
					blueTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					blueTeamUnitsAliveOffensive.Add(unit);
				}	
			} 
			else if (unit.name == "MusketoonBlue(Clone)")
			{
				if (unit.GetComponent<Musketoon>().defenceStance)
				{
					blueTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					blueTeamUnitsAliveOffensive.Add(unit);
				}	
			}
			else if (unit.name == "MedicBlue(Clone)")
			{
				if (unit.GetComponent<Medic>().defenceStance)
				{
					blueTeamUnitsAliveDeffensive.Add(unit);
				}
				else
				{
					blueTeamUnitsAliveOffensive.Add(unit);
				}	
			}	
		}
		    	   
		/***Start checking for end/tie game conditions****/
		if (redTeamUnitsAliveOffensive.Count > 0) 
		{
			redOffense = true;	
		}
		else 
		{
			redOffense = false;	
		}
				
		if (redTeamUnitsAliveDeffensive.Count > 0)
		{
			redDefense = true;	
		}
		else 
		{
			redDefense = false;	
		}
			
		if (blueTeamUnitsAliveOffensive.Count > 0)
		{
			blueOffense = true;	
		}
		else 
		{
			blueOffense = false;	
		}
				
		if (blueTeamUnitsAliveDeffensive.Count > 0)
		{
			blueDefense = true;	
		}
		else 
		{
			blueDefense = false;	
		}	
	}
	
	private void endGame(string team)  //If end game condition is met switch to game over scene
	{
		// In survival a red loss advances the wave instead of ending; a blue loss falls through to
		// the normal end below. Negative mission numbers are the tutorial.
		if (GameModeLoader.mission == 99 && team != "BlueTeam")  //It is sruvival mode 
		{
			waveScript.NextWave();
		}
		else if(GameModeLoader.mission < 0)
		{
			GameModeLoader.loadTemp = false;
			StartCoroutine(EndTutorial (0.500f));
		}
		else //Normal end game
		{
			// Everyone goes defensive so fighting stops while the end box waits to appear.
			foreach (GameObject unit in redTeamUnitsAliveOffensive)  //Puts team aliveOffensive onto defence stance
			{
				unit.SendMessage("setStance", true, SendMessageOptions.DontRequireReceiver);	
			}
			foreach (GameObject unit in redTeamUnitsAliveDeffensive)  //Puts team aliveDeffensive onto defence stance
			{
				unit.SendMessage("setStance", true, SendMessageOptions.DontRequireReceiver);	
			}
			foreach (GameObject unit in blueTeamUnitsAliveOffensive)  //Puts team aliveOffensive onto defence stance
			{
				unit.SendMessage("setStance", true, SendMessageOptions.DontRequireReceiver);	
			}
			foreach (GameObject unit in blueTeamUnitsAliveDeffensive)  //Puts team aliveDeffensive onto defence stance
			{
				unit.SendMessage("setStance", true, SendMessageOptions.DontRequireReceiver);	
			}
			
			StartCoroutine(DisplayBoxTimer (0.500f, team));
		}
			
	}

	/// <summary>
	/// Always reports "RedTeam", which DisplayBox treats as the player's win outside endless mode.
	/// </summary>
	public void waveEnded()  //Ends wave sruvival mode wave after red unit dies.
	{
		foreach (GameObject unit in redTeamUnitsAliveOffensive)  
		{
			unit.SendMessage("setStance", true, SendMessageOptions.DontRequireReceiver);	
		}
		foreach (GameObject unit in redTeamUnitsAliveDeffensive)  
		{
			unit.SendMessage("setStance", true, SendMessageOptions.DontRequireReceiver);	
		}
		foreach (GameObject unit in blueTeamUnitsAliveOffensive)  
		{
			unit.SendMessage("setStance", true, SendMessageOptions.DontRequireReceiver);	
		}
		foreach (GameObject unit in blueTeamUnitsAliveDeffensive)  
		{
			unit.SendMessage("setStance", true, SendMessageOptions.DontRequireReceiver);	
		}//Puts all remaining units onto defence stance
		
		StartCoroutine(DisplayBoxTimer (0.500f, "RedTeam"));
	}
	
	/// <summary>
	/// Defensive units are moved into the offensive lists before the defensive ones are cleared, so
	/// no unit is lost from tracking.
	/// </summary>
	private void tieBreaker()  //None of the players have any offensive units left, all the defensive units switch to offense and all block sof both teams are deleted
	{	
		foreach (GameObject unit in redTeamUnitsAliveDeffensive) //Switches red team units to offense units
		{
			unit.SendMessage("setStance", false, SendMessageOptions.DontRequireReceiver); // Changes the stance to offense of the remaining redTeamAlive units
			redTeamUnitsAliveOffensive.Add(unit);	//Add deffensive unit to the offensive list
		}
		foreach (GameObject unit in blueTeamUnitsAliveDeffensive) //Switches blue team units to offense units
		{
			unit.SendMessage("setStance", false, SendMessageOptions.DontRequireReceiver); // Changes the stance to offense of the remaining blueTeamAlive units		
			blueTeamUnitsAliveOffensive.Add(unit);	//Add deffensive unit to the offensive list
		}
		if (redTeamUnitsAliveOffensive.Count > 0)
		{
			redOffense = true;
		}
		if (blueTeamUnitsAliveOffensive.Count > 0)
		{
			blueOffense = true;	
		}
			
		redTeamUnitsAliveDeffensive.Clear();
		blueTeamUnitsAliveDeffensive.Clear();
		
		// Guard stays set only while the kill messages are sent; if kill destroys the block later,
		// unitDied then finds it already cleared from the lists.
		clearingBlocks = true;	 //So remove unit does not try to remove block that is being remove dhere
		foreach (GameObject block in redTeamBlocksAlive) //Removes all red team blocks
		{
			block.SendMessage("kill", SendMessageOptions.DontRequireReceiver); // Kills all blocks passed in	
		}
		foreach (GameObject block in blueTeamBlocksAlive) //Removes all blue team blocks
		{
			block.SendMessage("kill", SendMessageOptions.DontRequireReceiver); // Kills all blocks passed in	
		}	
		clearingBlocks = false;
		
		redTeamBlocksAlive.Clear();
		blueTeamBlocksAlive.Clear();
	}

	public void DisplayBox(string team)  //Displays a win or lose box based on what team won
	{
		// Mission 0 is endless mode, where either colour winning just shows that colour's banner.
		if (GameModeLoader.mission == 0)  //It is endles mode 
		{
			if (team == "BlueTeam")
			{
				blueWins.SetActive(true);
			}
			else 
			{
				redWins.SetActive(true);
			}
		} 
		else
		{
			// Red is the player's side: a blue result means the player lost, anything else is a
			// win.
			bool playerWon = true;
			if(team == "BlueTeam")
			{
				playerWon = false;
			}
			
			if (playerWon == true)  
			{
				int missionNumber = GameModeLoader.mission;
				int prefs;
				
				/*** Track what the user completes so when the go to the Play select menu they have access to the steps they have already done ***/
				//For the first 9 missions 
				if ((missionNumber >= 1)&& (missionNumber <= 9))  
				{
					prefs = PlayerPrefs.GetInt("MissionComplete");
						
					// Progress only rises; replaying an earlier mission never lowers the saved
					// value.
					if (prefs < missionNumber)
					{
						PlayerPrefs.SetInt("MissionComplete", missionNumber);	
					}
					
					if (missionNumber == 9)
					{
						missionsFinishedBox.SetActive(true);
					}
					else
					{
						winBox.SetActive(true);
					}
				} 
				//For the rifleman challenges
				else if(missionNumber == 100)
				{
					// Each challenge group stores its highest cleared step, 1 to 3, for mission
					// numbers x00 to x02.
					prefs = PlayerPrefs.GetInt("RifleManChallenge");
						
					if (prefs < 1)
					{
						PlayerPrefs.SetInt("RifleManChallenge", 1);	
					}
					winBox.SetActive(true);
				} 
				else if(missionNumber == 101)
				{
					prefs = PlayerPrefs.GetInt("RifleManChallenge");
						
					if (prefs < 2)
					{
						PlayerPrefs.SetInt("RifleManChallenge", 2);	
					}
					winBox.SetActive(true);
				} 
				else if(missionNumber == 102)
				{
					prefs = PlayerPrefs.GetInt("RifleManChallenge");
						
					if (prefs < 3)
					{
						PlayerPrefs.SetInt("RifleManChallenge", 3);	
					}
					rifleChallengesFinishedBox.SetActive(true);
				} 
				//For the Musketoon Challenges
				else if(missionNumber == 200)
				{
					prefs = PlayerPrefs.GetInt("MusketoonChallenge");
						
					if (prefs < 1)
					{
						PlayerPrefs.SetInt("MusketoonChallenge", 1);	
					}
					winBox.SetActive(true);
				} 
				else if(missionNumber == 201)
				{
					prefs = PlayerPrefs.GetInt("MusketoonChallenge");
						
					if (prefs < 2)
					{
						PlayerPrefs.SetInt("MusketoonChallenge", 2);	
					}
					winBox.SetActive(true);
				} 
				else if(missionNumber == 202)
				{
					prefs = PlayerPrefs.GetInt("MusketoonChallenge");
						
					if (prefs < 3)
					{
						PlayerPrefs.SetInt("MusketoonChallenge", 3);	
					}
					musketoonChallengesFinishedBox.SetActive(true);
				}
				//For the Sniper Challenges
				else if(missionNumber == 300)
				{
					prefs = PlayerPrefs.GetInt("SniperChallenge");
						
					if (prefs < 1)
					{
						PlayerPrefs.SetInt("SniperChallenge", 1);	
					}
					winBox.SetActive(true);
				} 
				else if(missionNumber == 301)
				{
					prefs = PlayerPrefs.GetInt("SniperChallenge");
						
					if (prefs < 2)
					{
						PlayerPrefs.SetInt("SniperChallenge", 2);	
					}
					winBox.SetActive(true);
				} 
				else if(missionNumber == 302)
				{
					prefs = PlayerPrefs.GetInt("SniperChallenge");
						
					if (prefs < 3)
					{
						PlayerPrefs.SetInt("SniperChallenge", 3);	
					}
					sniperChallengesFinishedBox.SetActive(true);
				} 
				else
				{
					winBox.SetActive(true);
				}
			}
			
			else
			{	
				if(GameModeLoader.mission == 99) //Wave survival mode
				{
					wavesLoseBox.SetActive(true);
				}
				else
				{
					missionLoseBox.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Half a second lets end-game sounds play before the box covers the screen.
	/// </summary>
	private IEnumerator DisplayBoxTimer(float reloadTime, String team)  //This IEnumerator is used to wait while the game plays end game sounds, then displays the win box
	{
		yield return new WaitForSeconds(reloadTime);
		DisplayBox(team);	
	}
	
	/// <summary>
	/// Only blue riflemen are added, all as offensive; other blue pieces stay untracked.
	/// </summary>
	public void setBlueUnits()
	{
		GameObject[] blueTeamObjects = GameObject.FindGameObjectsWithTag("BlueTeam");  //Finds all units of the specified tag
		
		foreach (GameObject unit in blueTeamObjects)
		{			
			if (unit.name == "RifleManBlue(Clone)")
			{		
				blueTeamUnitsAliveOffensive.Add(unit);
			}	
		}
		if (blueTeamUnitsAliveOffensive.Count > 0)
		{
			blueOffense = true;	
		}
	}

	private IEnumerator EndTutorial(float reloadTime)   //This IEnumerator is used to wait a moment, then steps the tutorial back and reloads the mission scene
	{	
		yield return new WaitForSeconds(reloadTime);
		// Steps the tutorial mission number back by one before reloading scene 1.
		GameModeLoader.mission--;
		Application.LoadLevel(1);	
	}
}
