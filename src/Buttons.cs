using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Buttons : MonoBehaviour
{

    public GameObject riflemanRed;
	public GameObject riflemanBlue;
    public GameObject sniperRed;
	public GameObject sniperBlue;
    public GameObject musketoonRed;
	public GameObject musketoonBlue;
    public GameObject medicRed;
	public GameObject medicBlue;
	public GameObject cannonRed;
	public GameObject cannonBlue;
	public GameObject longBlockRed;
	public GameObject halfBlockRed;
	public GameObject quarterBlockRed;
	public GameObject longBlockBlue;
	public GameObject halfBlockBlue;
	public GameObject quarterBlockBlue;
	public Text unitMoneyText;
	public Text blockMoneyText;
	public GameObject longRuler;
	public GameObject halfRuler;
	public GameObject quarterRuler;
	private GameObject ruler;
	public Button sideSwitch;
	public Sprite redSideSwitchButton;
	public Sprite blueSideSwitchButton;
	public Button defenseToggle;
    public Sprite defenseOn;
    public Sprite defenseOff;
	public AudioClip unitPlaced;
	public AudioClip unitRotated;
    public AudioClip unitSold;
	public GameObject switchButton;
    public AudioSource aSource;
	/// <summary>
	/// 0 is red and 1 is blue. It indexes every two-slot prefab and money array below, so only 0
	/// and 1 are valid.
	/// </summary>
	private int sideSelected = 0;
	private GameObject unitClone;
    private bool unitBeingPlaced = false;
    private bool buttonToggled = false;
    /// <summary>
    /// 0 to 4 are soldiers and the cannon, 100 to 102 are blocks. Many checks rely on "&gt;= 100"
    /// meaning a block, so new soldier indices must stay below 100.
    /// </summary>
    private int unitIndex;
    private bool defensiveStance;
    /// <summary>
    /// Holds one of "up", "side" or "flat". Any other value is handled like "flat" when the height
    /// offset is chosen, and turns into "up" on the next Z press.
    /// </summary>
    private string blockOrientation;
    /// <summary>
    /// True only while an already placed piece is carried. Placing it then costs nothing, because
    /// its price sits in refundMoney instead.
    /// </summary>
    private bool movingUnit = false;
    private int layers;
    private bool rulerActive = true;
    /// <summary>
    /// Set on the frame a placed piece is grabbed, so that the same click is not also read as the
    /// click that puts it down.
    /// </summary>
    private bool mouseClicked = false;
    private int longBlockCost = 100;
    private int halfBlockCost = 50;
    private int quarterBlockCost = 25;
    private int refundMoney = 0;
    /// <summary>
    /// Side-default rotation for red. An all-zero quaternion is not the identity; initBlock and
    /// initUnit compare against it to detect "no remembered rotation", so it must stay exactly this
    /// value.
    /// </summary>
    private Quaternion lastBlockRot = new Quaternion(0, 0, 0, 0);
    private bool battlePlaying = false;
    /// <summary>
    /// Extra height for blocks, kept between 0 and 5 while placing and reset to 0 whenever a new
    /// piece is picked or grabbed.
    /// </summary>
    private float verticalOffset = 0;
    private int musketoonWeapon = 1;
    private int rifleManWeapon;
    private int sniperWeapon;
    private int medicBag;
    private Block blockScript;
    private bool buttonHover;
    public GameObject unitsToolTip;
    public GameObject blocksToolTip;
    public GameObject tooltipButton;
    private bool displayTips = true;
    private SaveAndLoad saveScript;
    private WaveSurvivalManager waveScript;
    private GameObject[] rifleman = new GameObject[2];
    private GameObject[] sniper = new GameObject[2];
    private GameObject[] musketoon = new GameObject[2];
    private GameObject[] medic = new GameObject[2];
    private GameObject[] cannon = new GameObject[2];
    private GameObject[] longBlock = new GameObject[2];
    private GameObject[] halfBlock = new GameObject[2];
    private GameObject[] quarterBlock = new GameObject[2];
    public GameObject gameMenu;
    private bool menuOn;
    private PlayModeButtonManager playModeButtons;

    public int unitMoneyStart = 1000;
    public int blockMoneyStart = 1000;
    /// <summary>
    /// Both arrays are indexed by sideSelected, with 0 for red and 1 for blue, and are filled from
    /// the start values in Start.
    /// </summary>
    public int[] blockMoney = new int[2];
    public int[] unitMoney = new int[2];

    // Use this for initialization
    public void Start()
    {
        // These components must sit on the same GameObject, or the survival, save and menu calls
        // later on will fail.
        playModeButtons = gameObject.GetComponent<PlayModeButtonManager>();
        saveScript = gameObject.GetComponent<SaveAndLoad>();
        waveScript = gameObject.GetComponent<WaveSurvivalManager>();

        // Slot 0 holds the red prefab and slot 1 the blue one, so every spawn can simply index by
        // sideSelected.
        rifleman[0] = riflemanRed;
        rifleman[1] = riflemanBlue;
        sniper[0] = sniperRed;
        sniper[1] = sniperBlue;
        musketoon[0] = musketoonRed;
        musketoon[1] = musketoonBlue;
        medic[0] = medicRed;
        medic[1] = medicBlue;
        cannon[0] = cannonRed;
        cannon[1] = cannonBlue;
        longBlock[0] = longBlockRed;
        longBlock[1] = longBlockBlue;
        halfBlock[0] = halfBlockRed;
        halfBlock[1] = halfBlockBlue;
        quarterBlock[0] = quarterBlockRed;
        quarterBlock[1] = quarterBlockBlue;

        // Both sides start with the same budgets. This must run before the survival override
        // below, which then replaces the red values.
        blockMoney[0] = blockMoneyStart;
        blockMoney[1] = blockMoneyStart;
        unitMoney[0] = unitMoneyStart;
        unitMoney[1] = unitMoneyStart;

        displayUnitMoney();
        displayBlockMoney();
        setLayers();

        rifleManWeapon = GameModeLoader.rifleManWeapon;
        sniperWeapon = GameModeLoader.sniperWeapon;
        musketoonWeapon = GameModeLoader.musketoonWeapon;

        // Any mission other than 0 hides the side switch, so the player stays on red.
        if (GameModeLoader.mission != 0)
        {
            switchButton.SetActive(false);
        }

        // Survival wave 1 gives red a fixed budget of 600 for blocks and 4500 for units, replacing
        // the start values. Blue keeps its start values.
        if (GameModeLoader.mission == 99 && GameModeLoader.wave == 1)
        {
            switchButton.SetActive(false);
            blockMoney[0] = 600;
            unitMoney[0] = 4500;
            displayUnitMoney();
            displayBlockMoney();
        }

        // PlayerPrefs.GetInt returns 0 when the key was never saved, so tips show by default. Only
        // a stored 1 turns them off.
        int DisplayTips = PlayerPrefs.GetInt("DisplayTips");
        if (DisplayTips == 0)
        {
            displayTips = true;
        }
        else if (DisplayTips == 1)
        {
            displayTips = false;
        }
    }

    //Toggles the stance of units between defensive and aggressive
    public void stanceToggle()
    {
        if (defensiveStance)
        {
            defensiveStance = false;
            defenseToggle.image.sprite = defenseOff;
        }
        else
        {
            defensiveStance = true;
            defenseToggle.image.sprite = defenseOn;
        }
        //Clears the currently selected model from the unit cloner which is used to display the selected model, when placed
        refundMovingUnit();
        Destroy(unitClone);
        unitClone = null;
        unitBeingPlaced = false;
        buttonToggled = false;
    }

    //Sets the stance to be defensive initially, if the correct parameter is passed in from the save script.
    public void setStance(bool defStance)
    {
        if (defStance)
        {
            defensiveStance = true;
            defenseToggle.image.sprite = defenseOn;
        }
        else
        {
            defensiveStance = false;
            defenseToggle.image.sprite = defenseOff;
        }
    }

    //A carried piece that the delete key or a button removes is refunded
    private void refundMovingUnit()
    {
        if (movingUnit)
        {
            unitMoney[sideSelected] += unitIndex < 100 ? refundMoney : 0;
            blockMoney[sideSelected] += unitIndex < 100 ? 0 : refundMoney;
            refundMoney = 0;
            movingUnit = false;
            displayUnitMoney();
            displayBlockMoney();
        }
    }

    //Called when the play battle button is clicked
    public void PlayBattle()
    {
        //Removes any rulers present
        Destroy(longRuler);
        Destroy(quarterRuler);
        Destroy(halfRuler);
        //Sets the unit clone to the 'notplaced' tag, this updates the money script when underlying objects are impacted and have lost their parent.
        if (unitClone != null)
        {
            unitClone.tag = "NotPlaced";
        }
        //Destorys the current unit clone, and sets unit being placed to false
        Destroy(unitClone);
        unitBeingPlaced = false;
        //Saves in the temp save folder, which functions as a revert button when pressed.
        saveScript.SaveTemp();
        //The battle is now playing, so all tooltips are closed as they will be irrelevant.
        battlePlaying = true;
        unitsToolTip.SetActive(false);
        blocksToolTip.SetActive(false);
        tooltipButton.SetActive(false);
        // Mission 99 is the survival mode. Its first wave is spawned here, before the units are
        // activated.
        if (GameModeLoader.mission == 99)
        {
            //If in the survival mode, the first wave of enemies is spawned
            waveScript.TimeAndSpawnWave(true);
        }
        //An array of players red and blue are found
        GameObject[] redList = GameObject.FindGameObjectsWithTag("RedTeam");
        GameObject[] blueList = GameObject.FindGameObjectsWithTag("BlueTeam");
        //Red list units are sent an activate method, to enable scripts which allow the attack process to occur
        foreach (GameObject red in redList)
        {
            // DontRequireReceiver lets tagged objects that have no activate method, such as
            // blocks, pass silently.
            red.SendMessage("activate", SendMessageOptions.DontRequireReceiver);
        }
		//Blue list units are sent an activate method, to enable scripts which allow the attack process to occur
        foreach (GameObject blue in blueList)
        {
            blue.SendMessage("activate", SendMessageOptions.DontRequireReceiver);
        }
        //All buttons are removed, apart from the revert button
        gameObject.SendMessage("setUnits", SendMessageOptions.DontRequireReceiver);
        gameObject.SendMessage("MoveButtons", SendMessageOptions.DontRequireReceiver);
        // Saving and loading are switched off once the battle runs, so the setup cannot be changed
        // mid-battle.
        GetComponent<SaveAndLoad>().enabled = false;
    }

    //Called when a unit button is pressed. Sets the unitindex to the correct unit.
    public void placeUnitButton(int unitIndex)
    {
        //If the button has been toggled on already
        if (buttonToggled)
        {
            //Then clicking the button again will simply turn it off
            buttonToggled = false;
            //Deletes the current unit clone
            if (unitClone != null)
            {
                Destroy(unitClone);
                unitClone = null;
                unitBeingPlaced = false;
            }
        }
        else 
        {
            //Otherwise, the button's specific unit gets set for placement
            buttonToggled = true;
        }
		//Sets the unit index to the appropriate number to be used by other methods when swapping units
        this.unitIndex = unitIndex;
        // A newly picked piece always starts on the ground.
        verticalOffset = 0f;
		//Sets the rotation depending on the side - this is the rotation differential required to simply rotate units, as the rotations are too complicated on the z axis to do properly directly
		if (sideSelected == 0)
		{
			// Resets the remembered rotation to the side default, so a new block starts flat in
			// initBlock and does not reuse a previous turn.
			lastBlockRot= new Quaternion(0, 0, 0, 0);
		}
		else
		{
			lastBlockRot = Quaternion.Euler(0, 180, 0); 
		}
    }

    //Called when the side toggle button is clicked
	public void changeSide()
	{
		//Removes the unit being placed
		refundMovingUnit();
		Destroy(unitClone);
		unitClone = null;
		unitBeingPlaced = false;
		buttonToggled = false;
		//If currently red
		if (sideSelected == 0)
		{
			//Switches to blue - sets the appropriate sprite and rotation differential to 180 degrees (playing on the other side requires different placement + rotations)
			sideSelected = 1;
			lastBlockRot = Quaternion.Euler(0, 180, 0);
			sideSwitch.image.sprite = blueSideSwitchButton;
		}
		else
		{
			//Switches back to red, same as with the previous if but returns back any fields changed
			sideSelected = 0;
			lastBlockRot = new Quaternion(0, 0, 0, 0);
			sideSwitch.image.sprite = redSideSwitchButton;
		}
		//All 3 rulers are set to active so that they can all correctly rotate to their new side at the same time
		longRuler.SetActive(true);
        halfRuler.SetActive(true);
        quarterRuler.SetActive(true);
        longRuler.SendMessage("ChangeSides",SendMessageOptions.DontRequireReceiver);
        quarterRuler.SendMessage("ChangeSides", SendMessageOptions.DontRequireReceiver);
        halfRuler.SendMessage("ChangeSides", SendMessageOptions.DontRequireReceiver);
		//Rulers are then set back inactive, by default they are invisible and only appear when blocks are toggled on
        longRuler.SetActive(false);
        halfRuler.SetActive(false);
        quarterRuler.SetActive(false);
		//Displays the correct money depending on what side you're on
        displayUnitMoney();
        displayBlockMoney();
		//Resets the layers
        setLayers();
	}

    //Updates every frame. Anything related to user controls is placed within this method.
    void Update()
    {
        // Escape only opens or closes the menu when nothing is being held. While a piece is held,
        // the Escape block further down cancels placement instead.
        if (Input.GetKeyDown(KeyCode.Escape) && !unitBeingPlaced)
        {
            if (menuOn)
            {
                gameMenu.SetActive(false);
                menuOn = false;
            }
            else 
            {
                playModeButtons.ActivateMenu();
                gameMenu.SetActive(true);
                menuOn = true;
            }
        }

        //If the battle isn't playing
        if (!battlePlaying)
        {
            //If a unit is toggled, and the clone is not present
            if (buttonToggled && unitClone == null)
            {
                //Finds the mouse position
                Vector3 mousePos = Input.mousePosition;
                // 10 is the distance in front of the camera for ScreenToWorldPoint. The placement
                // raycast below moves the clone onto the ground right away.
                mousePos.z = 10;
                //Converts it to the game world co-ords
                Vector3 targetPos = Camera.main.ScreenToWorldPoint(mousePos);
                //Depending on the unit selected, the unit clone is instantiated
                if (unitIndex == 0)
                {
                    //Instantiated in place of the mouse, and the correct rotation is applied
					unitClone = Instantiate(rifleman[sideSelected], targetPos, Quaternion.identity);
					unitClone.transform.rotation = lastBlockRot;
                    verticalOffset = 0;
                    
                    //Rifleman has its weapon set from the Gamemode loader unit statistics
                    unitClone.SendMessage("SetWeapon", rifleManWeapon, SendMessageOptions.DontRequireReceiver);
                }
                else if (unitIndex == 1)
                {
					unitClone = Instantiate(cannon[sideSelected], targetPos, Quaternion.identity);
					unitClone.transform.rotation = lastBlockRot;
                    verticalOffset = 0;
                }
                else if (unitIndex == 2)
                {
					unitClone = Instantiate(sniper[sideSelected], targetPos, Quaternion.identity);
					unitClone.transform.rotation = lastBlockRot;
                    verticalOffset = 0;
                    
                    //As with rifleman, sniper has its weapon set from the Gamemode loader unit statistics
                    unitClone.SendMessage("SetWeapon", sniperWeapon, SendMessageOptions.DontRequireReceiver);
                }
                else if (unitIndex == 3)
                {
					unitClone = Instantiate(musketoon[sideSelected], targetPos, Quaternion.identity);
					unitClone.transform.rotation = lastBlockRot;
                    verticalOffset = 0f;
                    unitClone.SendMessage("SetWeapon", musketoonWeapon, SendMessageOptions.DontRequireReceiver);
                }
                else if (unitIndex == 4)
                {
					unitClone = Instantiate(medic[sideSelected], targetPos, Quaternion.identity);
					unitClone.transform.rotation = lastBlockRot;
                    verticalOffset = 0f;
                    // medicBag is never assigned here, so the medic always receives the int
                    // default of 0.
                    unitClone.SendMessage("SetWeapon", medicBag, SendMessageOptions.DontRequireReceiver);
                }
                else if (unitIndex == 100)
                {
                    unitClone = Instantiate(longBlock[sideSelected], targetPos, Quaternion.identity);
                    initBlock();
                }
                else if (unitIndex == 101)
                {
                    unitClone = Instantiate(halfBlock[sideSelected], targetPos, Quaternion.identity);
                    initBlock();
                }
                else if (unitIndex == 102)
                {
                    unitClone = Instantiate(quarterBlock[sideSelected], targetPos, Quaternion.identity);
                    initBlock();
                }
				//Setting the unit being placed as true now ties the movement to the mouse
				unitBeingPlaced = true;
            }
            
            //Checks for mouse input to place a unit, ensuring a unit is not already being placed AND that you are not over any button
            if (!unitBeingPlaced && Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                //Uses a raycast to select units, as the units now have no parents
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // The side's layer mask limits grabs to that side's pieces, so only your own
                // pieces can be moved.
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, layers))
                {
                    //If a unit has been selected, the unit is tied to the mouse again
                    //The variable movingUnit = true, indicating that on the next mouse click, the new duplicate unit will not be deducted
                    //and instead the existing unit will be placed. This helps ensure the placement is handled separately to the mouse clicks that grab the existing unit.
                    movingUnit = true;
                    unitBeingPlaced = true;
                    //The unit clone is set to the clicked on GameObject
                    unitClone = hit.transform.gameObject;
                    //Mouse clicked is true until the end of this update so that the click is not propagated when placing the same unit
                    mouseClicked = true;
                    //The vertical offset is set to 0 again
                    verticalOffset = 0;
                    //Depending on the unit, the unitindex is set to the correct unit, and the cost is placed into refund money
                    //This is because when the user is grabbing an existing unit to move it, the money is refunded at the same time. It may be placed back down again in the exact same spot,
                    //and if not it will not have been able to be placed elsewhere without the refund occurring.
                    if (unitClone.name == "RifleManRed(Clone)" || unitClone.name == "RifleManBlue(Clone)")
                    {
                        unitIndex = 0;
                        // The refund uses the current side's prefab cost, which fits because the
                        // layer mask only lets that side's pieces be grabbed.
                        refundMoney = rifleman[sideSelected].GetComponent<Rifleman>().cost;
                        DisplayUnitTips();
                    }
                    else if (unitClone.name == "CannonRed(Clone)" || unitClone.name == "CannonBlue(Clone)")
                    {
                        unitIndex = 1;
                        refundMoney = cannon[sideSelected].GetComponent<Cannon>().cost;
                        DisplayUnitTips();
                    }
                    else if (unitClone.name == "SniperRed(Clone)" || unitClone.name == "SniperBlue(Clone)")
                    {
                        unitIndex = 2;
                        refundMoney = sniper[sideSelected].GetComponent<Sniper>().cost;
                        DisplayUnitTips();
                    }
                    else if (unitClone.name == "MusketoonRed(Clone)" || unitClone.name == "MusketoonBlue(Clone)")
                    {
                        unitIndex = 3;
                        refundMoney = musketoon[sideSelected].GetComponent<Musketoon>().cost;
                        DisplayUnitTips();
                    }
                    else if (unitClone.name == "MedicRed(Clone)" || unitClone.name == "MedicBlue(Clone)")
                    {
                        unitIndex = 4;
                        refundMoney = medic[sideSelected].GetComponent<Medic>().cost;
                        DisplayUnitTips();
                    }
                    else if (unitClone.name == "LongBlockRed(Clone)" || unitClone.name == "LongBlockBlue(Clone)")
                    {
                        unitIndex = 100;
                        refundMoney = longBlockCost;
                        getBlockRot();
                        DisplayBlockTips();
                    }
                    else if (unitClone.name == "HalfBlockRed(Clone)" || unitClone.name == "HalfBlockBlue(Clone)")
                    {
                        unitIndex = 101;
                        refundMoney = halfBlockCost;
                        getBlockRot();
                        DisplayBlockTips();
                    }
                    else if (unitClone.name == "QuarterBlockRed(Clone)" || unitClone.name == "QuarterBlockBlue(Clone)")
                    {
                        unitIndex = 102;
                        refundMoney = quarterBlockCost;
                        getBlockRot();
                        DisplayBlockTips();
                    }
                    //The unit is unaffected by gravity while being moved.
                    unitClone.GetComponent<Rigidbody>().useGravity = false;
                    //Cannon requires a special collider check due to there being seperate parent controllers for both the wheels and cannon models that have separate colliders, and colliding includes the ground by default.
					if (unitIndex == 1)
					{
						foreach (Collider col in unitClone.GetComponents<Collider>())
						{
							col.enabled = false;
						}
						GameObject left = unitClone.transform.Find("LCol").gameObject;
						GameObject right = unitClone.transform.Find("RCol").gameObject;
						left.GetComponentInChildren<Collider>().enabled = false;
						right.GetComponentInChildren<Collider>().enabled = false;
						left.GetComponentInChildren<Rigidbody>().useGravity = false;
						right.GetComponentInChildren<Rigidbody>().useGravity = false;
					}
					else
					{
						unitClone.GetComponent<Collider>().enabled = false;
					}
                }
            }

            //If the unit is currently tied to the mouse and isn't null
            if (unitBeingPlaced && unitClone != null)
            {
                //Then once again, using raycast we can check the position of the ground in conjunction with clicking on the mouse
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // There is no layer mask here, so any surface can be hit, including the other
                // side's pieces.
                if (Physics.Raycast(ray, out hit, Mathf.Infinity))
                {
                    //First check - that the object we are touching is not the unit, and if it is not we can work out where to place it
                    if (hit.transform.gameObject != unitClone)
                    {
                        //Hit is simply the point we are hitting, and we need to offset it because the unit will go to the middle of the mouse click by default
                        //Therefore, the y position is offset based on the height of the model so that it always sits perfectly on the terrain
                        Vector3 hitPosition = hit.point;
                        // These heights lift the piece's centre so its base rests on the hit
                        // point. A standing block needs half its length: long 3.2, half 1.6,
                        // quarter 0.8.
                        if (unitIndex == 0 || unitIndex == 2 || unitIndex == 3 || unitIndex == 4)
                        {
                            hitPosition.y += 1.2f;
                        }
                        else if (unitIndex == 1)
                        {
                            hitPosition.y += 0.925f;
                        }
                        else if (unitIndex >= 100)
                        {
                            //For blocks, their y position changes due to difference rotations, which becomes important when the player increases the vertical height of a block
                            if (blockOrientation == "side")
                            {
                                hitPosition.y += 0.8f;
                            }
                            else if (blockOrientation == "up")
                            {
                                if (unitIndex == 100)
                                {
                                    hitPosition.y += 3.2f;
                                }
                                else if (unitIndex == 101)
                                {
                                    hitPosition.y += 1.6f;
                                }
                                else if (unitIndex == 102)
                                {
                                    hitPosition.y += 0.8f;
                                }
                            }
                            else
                            {
                                hitPosition.y += 0.8f;
                            }
                        }
                        //The player can increase vertical height on block pieces with left shift (up) and left control (down)
                        if (Input.GetKeyDown(KeyCode.LeftShift) && unitIndex >= 100)
                        {
                            verticalOffset += 0.2f;
                            if (verticalOffset > 5)
                            {
                                verticalOffset = 5;
                            }
                        }
                        if (Input.GetKeyDown(KeyCode.LeftControl) && unitIndex >= 100)
                        {
                            verticalOffset -= 0.2f;
                            if (verticalOffset < 0)
                            {
                                verticalOffset = 0;
                            } 
                        }
                        hitPosition.y += verticalOffset;
                        //A rounding feature is included to make the placement more uniform as we are creating a strategy type game
                        //Hit position is then finalised
                        hitPosition.x = Mathf.Round(hitPosition.x * 5.0f) / 5.0f;
                        hitPosition.z = Mathf.Round(hitPosition.z * 5.0f) / 5.0f;
                        unitClone.transform.position = hitPosition;
                        //If the unit is a block and the player presses the key for rulers (G), the ruler is toggled on or off
                        if (unitIndex >= 100)
                        {
                            // G only toggles the ruler while a block is held, and the setting
                            // carries over to later blocks.
                            if (Input.GetKeyDown(KeyCode.G))
                            {
                                if (rulerActive)
                                {
                                    ruler.SetActive(false);
                                    rulerActive = false;
                                }
                                else
                                {
                                    ruler.SetActive(true);
                                    rulerActive = true;
                                }
                            }
                            //If the ruler is switched on, the ruler is placed alongside the position of the block clone.
                            if (rulerActive)
                            {
                                ruler.transform.position = hitPosition;
                            }

                        }
                    }
                }
                //Rotation can be called with the Q, E and Z keys regardless of the conditions above
                rotate();
                //Checks if the left mouse was clicked on
                if (Input.GetMouseButtonDown(0) && !mouseClicked)
                {
					//Checks the unit is not over 10 vertically
					if (unitClone.transform.position.y < 10)
                    {
						//Checks the unit is on the player's own side of the middle line
                        if (sideSelected == 0 && unitClone.transform.position.z < 0 ||sideSelected == 1 && unitClone.transform.position.z > 0)
                        {
                            //Checks finally that the mouse isn't still hovering over an existing button
                            if (!buttonHover)
                            {
                                //Depending on the unit type selected, the correct money is checked to see if the player can then afford the purchase
                                if (unitIndex == 0)
                                {
                                    // A moved piece passes the money check even with an empty
                                    // budget, because its cost was already counted when it was
                                    // grabbed.
                                    if (unitMoney[sideSelected] >= rifleman[sideSelected].GetComponent<Rifleman>().cost || movingUnit)
                                    {
                                        //If the player is not moving a pre-existing unit, the money is instead deducted explictly
                                        if (!movingUnit)
                                        {
                                            unitMoney[sideSelected] -= rifleman[sideSelected].GetComponent<Rifleman>().cost;
                                        }
                                        //We display new money then place the unit
                                        //This process is repeated for all unit types
                                        displayUnitMoney();
                                        placeUnit();
                                    }
                                }
                                else if (unitIndex == 1)
                                {
                                    if (unitMoney[sideSelected] >= cannon[sideSelected].GetComponent<Cannon>().cost || movingUnit)
                                    {
                                        if (!movingUnit)
                                        {
                                            unitMoney[sideSelected] -= cannon[sideSelected].GetComponent<Cannon>().cost;
                                        }
                                        displayUnitMoney();
                                        placeUnit();
                                    }
                                }
                                else if (unitIndex == 2)
                                {
                                    if (unitMoney[sideSelected] >= sniper[sideSelected].GetComponent<Sniper>().cost || movingUnit)
                                    {
                                        if (!movingUnit)
                                        {
                                            unitMoney[sideSelected] -= sniper[sideSelected].GetComponent<Sniper>().cost;
                                        }
                                        displayUnitMoney();
                                        placeUnit();
                                    }
                                }
                                else if (unitIndex == 3)
                                {
                                    if (unitMoney[sideSelected] >= musketoon[sideSelected].GetComponent<Musketoon>().cost || movingUnit)
                                    {
                                        if (!movingUnit)
                                        {
                                            unitMoney[sideSelected] -= musketoon[sideSelected].GetComponent<Musketoon>().cost;
                                        }
                                        displayUnitMoney();
                                        placeUnit();
                                    }
                                }
                                else if (unitIndex == 4)
                                {
                                    if (unitMoney[sideSelected] >= medic[sideSelected].GetComponent<Medic>().cost || movingUnit)
                                    {
                                        if (!movingUnit)
                                        {
                                            unitMoney[sideSelected] -= medic[sideSelected].GetComponent<Medic>().cost;
                                        }
                                        displayUnitMoney();
                                        placeUnit();
                                    }
                                }
                                else if (unitIndex == 100)
                                {
                                    //Blocks can only be placed if they are not touching another block
                                    if (!blockScript.blockTouching)
                                    {
                                        if (blockMoney[sideSelected] >= longBlockCost || movingUnit)
                                        {
                                            if (!movingUnit)
                                            {
                                                blockMoney[sideSelected] -= longBlockCost;
                                            }
                                            displayBlockMoney();
                                            placeUnit();
                                            //Toggles the block's trigger back once placed
                                            blockScript.ToggleTrigger(false);
                                        }
                                    }
                                }
                                else if (unitIndex == 101)
                                {
                                    if (!blockScript.blockTouching)
                                    {
                                        if (blockMoney[sideSelected] >= halfBlockCost || movingUnit)
                                        {
                                            if (!movingUnit)
                                            {
                                                blockMoney[sideSelected] -= halfBlockCost;
                                            }
                                            displayBlockMoney();
                                            placeUnit();
                                            blockScript.ToggleTrigger(false);
                                        }
                                    }
                                }
                                else if (unitIndex == 102)
                                {
                                        if (!blockScript.blockTouching)
                                        {
                                        if (blockMoney[sideSelected] >= quarterBlockCost || movingUnit)
                                        {
                                            if (!movingUnit)
                                            {
                                                blockMoney[sideSelected] -= quarterBlockCost;
                                            }
                                            displayBlockMoney();
                                            placeUnit();
                                            blockScript.ToggleTrigger(false);
                                        }

                                    }
                                }
                            }
                            else
                            {
                                //If there is a button hover and you aren't moving a unit, exit the unit clone. However, if a unit is being moved and you mouse over a button, nothing happens.
                                if (!movingUnit)
                                {
                                    Destroy(unitClone);
                                    unitClone = null;
                                    if (ruler != null)
                                    {
                                        ruler.SetActive(false);
                                    }
                                }
                            }
                        }
                    }
                }
                //If the mouse button is clicked, the mouse click object is disabled again as we are not withhin it on the same frame
                if (mouseClicked)
                {
                    mouseClicked = false;
                }
            }

            //If the player presses escape and isn't moving a unit, it exits the unit placement build mode and the ruler is hidden if required
            if (Input.GetKeyDown(KeyCode.Escape) && !movingUnit)
            {
                unitBeingPlaced = false;
                buttonToggled = false;
                if (unitClone != null)
                {
                    Destroy(unitClone);
                    // If the ruler was never set, this line fails for a block, so it relies on
                    // initBlock or getBlockRot having run first.
                    if (unitIndex >= 100)
                    {
                        ruler.SetActive(false);
                    }
                }
                //The rotations are set back to the original rotations so that cycling through placed units, and swapping sides functions correctly
                if (sideSelected == 0)
                {
                    lastBlockRot = new Quaternion(0, 0, 0, 0);
                }
                else
                {
                    lastBlockRot = Quaternion.Euler(0, 180, 0);
                }
                CloseAllTips();
            }
            //If the player presses delete whilst moving an existing unit, it is deleted and refunded
            if (Input.GetKeyDown(KeyCode.Delete) && movingUnit)
            {
                unitBeingPlaced = false;
                buttonToggled = false;
                if (unitClone != null)
                {
                    Destroy(unitClone);
                    if (ruler != null)
                    {
                        ruler.SetActive(false);
                    }
                    aSource.PlayOneShot(unitSold);
                }
                //It then refunds the money from the unit itself variable, sets the refund to 0 and ends the move
                refundMovingUnit();
                //The rotations are reset to original rotations as with escape
                if (sideSelected == 0)
                {
                    lastBlockRot = new Quaternion(0, 0, 0, 0);
                }
                else
                {
                    lastBlockRot = Quaternion.Euler(0, 180, 0);
                }

                CloseAllTips();
            }
        }
        //If there is no unit being placed and ruler is not empty, the ruler is always set to not active
        if (!unitBeingPlaced && ruler != null)
        {
            ruler.SetActive(false);
        }
        
    }

    //Handles the rotation of units and blocks in any mode
    private void rotate()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            //Rotates by a small 15 degrees if the q key is pressed
            unitClone.transform.Rotate(0, 15f, 0);
            //An audio event also occurs
            aSource.PlayOneShot(unitRotated);
            //If the unit is a block, the ruler also needs to match the rotation
            if (unitIndex >= 100)
            {
                // The ruler copies the block's full rotation, so it lines up with tipped blocks as
                // well.
                ruler.transform.rotation = unitClone.transform.rotation;
            }

        }

        //Rotates by 15 degrees the other way if the e key is pressed, and the same for the ruler if the unit is a block
        if (Input.GetKeyDown(KeyCode.E))
        {
            unitClone.transform.Rotate(0, -15f, 0);
            aSource.PlayOneShot(unitRotated);
            if (unitIndex >= 100)
            {
                ruler.transform.rotation = unitClone.transform.rotation;
            }

        }

		//If the unit is a block, the Z key will rotate it in all 3 different orientations in different ways
        if (unitIndex >= 100)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                aSource.PlayOneShot(unitRotated);
                // Z cycles up → side → flat → up, each step a 90° turn around a different local
                // axis. blockOrientation must stay in step with the mesh, because the height
                // offsets depend on it.
                if (blockOrientation == "up")
                {
                    unitClone.transform.Rotate(0, 0, 90);
                    blockOrientation = "side";
                }
                else if (blockOrientation == "side")
                {
                    unitClone.transform.Rotate(90, 0, 0);
                    blockOrientation = "flat";
                }
                else
                {
                    unitClone.transform.Rotate(0, 90, 0);
                    blockOrientation = "up";
                }
				//The ruler is always rotated at the same time
                ruler.transform.rotation = unitClone.transform.rotation;
            }
        }
    }

    //Called when a unit clone is placed
    private void placeUnit()
    {
		//An audio event occurs, played at a raised volume
        aSource.PlayOneShot(unitPlaced, 3f);

		//The last block rot field is set to the unit clone rotation so the next unit of the same type keeps it
        lastBlockRot = unitClone.transform.rotation;
        refundMoney = 0;
        //If an existing unit was moved, the rotation differential is reset to the side's default
        if (movingUnit)
        {
			if (sideSelected == 0)
			{
				lastBlockRot= new Quaternion(0, 0, 0, 0);
			}
			else
			{
                lastBlockRot = Quaternion.Euler(0, 180, 0);
			}
        }
        if (unitIndex == 100 || unitIndex == 101 || unitIndex == 102)
        {
            //If the unit is a block, its rotation is set and the ruler is hidden.
            unitClone.SendMessage("setBlockRotation", blockOrientation, SendMessageOptions.DontRequireReceiver);
            ruler.SetActive(false);
        }

        if (movingUnit)
        {
            CloseAllTips();
        }
        //The movingunit and unitBeingPlaced fields are both set to false to indicate that another unit should now not be able to be placed.
        movingUnit = false;
        unitBeingPlaced = false;
		//The stance is also set
        unitClone.SendMessage("setStance", defensiveStance, SendMessageOptions.DontRequireReceiver);
		//Gravity is restored to normal - colliders are also set normal in the cannon case
		unitClone.GetComponent<Rigidbody>().useGravity = true;
        // isKinematic is also cleared, so the placed piece is fully run by physics from now on.
        unitClone.GetComponent<Rigidbody>().isKinematic = false;
        if (unitIndex == 1)
        {
			foreach (Collider col in unitClone.GetComponents<Collider>())
			{
				col.enabled = true;
			}
            GameObject left = unitClone.transform.Find("LCol").gameObject;
            GameObject right = unitClone.transform.Find("RCol").gameObject;
            left.GetComponentInChildren<Collider>().enabled = true;
            right.GetComponentInChildren<Collider>().enabled = true;
            left.GetComponentInChildren<Rigidbody>().useGravity = true;
            right.GetComponentInChildren<Rigidbody>().useGravity = true;
        }
        else
        {
			unitClone.GetComponent<Collider>().enabled = true;
        }
        //The unit clone is set to null once placed as an extra failsafe
        unitClone = null;
    }

    //This method handles the initialisation of a block piece
    private void initBlock()
    {
        //If the rotation is one of the side defaults, the block is initiated flat
        if (lastBlockRot.Equals(new Quaternion(0, 0, 0, 0)) || lastBlockRot.Equals(Quaternion.Euler(0, 180, 0)))
        {
            unitClone.transform.Rotate(new Vector3(-90, 0, 0));
            blockOrientation = "flat";
        }
        else
        {
            //Otherwise, we need to set the rotation to the rotation differential to ensure the block is facing the correct way
            unitClone.transform.rotation = lastBlockRot;
        }
        //The block also needs the correct ruler depending on the size of the piece
        if (unitIndex == 100)
        {
            ruler = longRuler;
        }
        else if (unitIndex == 101)
        {
            ruler = halfRuler;
        }
        else if (unitIndex == 102)
        {
            ruler = quarterRuler;
        }
        //If the user wants the ruler on, the ruler is also set to active
        if (rulerActive)
        {
            ruler.SetActive(true);
        }
        ruler.transform.rotation = unitClone.transform.rotation;
        //ref is created to the block script
        blockScript = unitClone.GetComponent<Block>();
        
    }

    //This method handles the initialisation of a unit
    private void initUnit()
    {
        //Very similar to above, this method uses a rotation initialiser
        if (lastBlockRot.Equals(new Quaternion(0, 0, 0, 0)))
        {
            unitClone.transform.Rotate(new Vector3(-90, 0, 0));
        }
        else
        {
            unitClone.transform.rotation = lastBlockRot;
        }
    }

    //Sets the unit money on the ui to be the correct value, by simply appending to a empty string
    private void displayUnitMoney()
    {
        // Adding the int to an empty string converts the number to text. With a budget of 4500 it
        // shows as "4500".
        unitMoneyText.text = string.Empty + unitMoney[sideSelected];
    }

    //Sets the block money on the ui... much the same as for unit money
	private void displayBlockMoney()
	{
		blockMoneyText.text = string.Empty + blockMoney[sideSelected];
	}

    //Sets unit money for a specific side and updates the ui
    public void setUnitMoney(int side, int money)
    {
        unitMoney[side] = money;
        displayUnitMoney();
    }

    //As above, but for block money
    public void setBlockMoney(int side, int money)
    {
        blockMoney[side] = money;
        displayBlockMoney();
    }

    //This method handles the setting of layers. These need to be constated to the sides to ensure that the placement doesn't conflict when a red unit is layered ontop of a blue unit
	private void setLayers()
	{
		//Red layer number:
		if (sideSelected == 0)
		{
			layers = 1312;
		}
        //Blue layer number
		else
		{
			layers = 2592;
		}
	}

    //This method handles the retrieval of blockrotation from an existing block
    private void getBlockRot()
    {
        //Gets the unit clone's blockscript
        blockScript = unitClone.GetComponent<Block>();
        //Blockorientation matches this rotation
        blockOrientation = blockScript.blockRotation;
        //Depending on the type of block, the matching ruler is selected
        if (unitIndex == 100)
        {
            ruler = longRuler;
        }
        else if (unitIndex == 101)
        {
            ruler = halfRuler;
        }
        else if (unitIndex == 102)
        {
            ruler = quarterRuler;
        }
        //And again if the ruler is currently toggled on, the ruler is also set active
        if (rulerActive)
        {
            ruler.SetActive(true);
        }
        //The rulers rotation is set to the units
        ruler.transform.rotation = unitClone.transform.rotation;
        //The block's trigger is toggled while it is being moved
        blockScript.ToggleTrigger(true);
    }

    //Called when the pointer enters a button
    public void PointerEntered()
    {
        // This flag is set from UI events. A placement click is only accepted while it is false.
        buttonHover = true;
    }
    //As above for when the pointer leaves a button
    public void PointerLeft()
    {
        buttonHover = false;
    }

    //Handles tool tip panel displaying for unit pieces
    public void DisplayUnitTips()
    {
        if (displayTips)
        {
            unitsToolTip.SetActive(true);
            blocksToolTip.SetActive(false);
            tooltipButton.SetActive(true);
        }
    }

    //Handles tool tip panel displaying for block pieces
    public void DisplayBlockTips()
    {
        if (displayTips)
        { 
            unitsToolTip.SetActive(false);
            blocksToolTip.SetActive(true);
            tooltipButton.SetActive(true);
        }
    }
    
    //Method to close all panels at once
    private void CloseAllTips()
    {
        unitsToolTip.SetActive(false);
        blocksToolTip.SetActive(false);
        tooltipButton.SetActive(false);
    }

    //Used when the player has disabled tooltip images
    public void DisableToolTips(bool toolTipsOn)
    {
        // Only turning tips off is saved. Turning them back on changes this session only, and the
        // stored 1 still hides them on the next start.
        displayTips = toolTipsOn;
        //If the player unticks the toggle box, the setting is saved in the playerprefs
        if (!toolTipsOn)
        {
            PlayerPrefs.SetInt("DisplayTips", 1);
        }
        //buttonHover is set to false
        buttonHover = false;
        //The tooltips all set to inactive
        CloseAllTips();
    }
}
