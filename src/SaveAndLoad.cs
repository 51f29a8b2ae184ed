/*
 * Writes the tagged units and blocks of both teams, along with each team's unit and block money,
 * to a text file under Application.dataPath/Missions, and reads such files back to spawn the same
 * objects. Start takes prefab references from the Buttons component on the same object, then loads
 * a file chosen by GameModeLoader's loadTemp flag and mission number. P saves and L loads a file
 * named test. SaveTemp writes temp and sets loadTemp so that the next Start reloads it. The format
 * is line-based: team headers, money sections, and one #-separated line per object.
 */
using UnityEngine;

public class SaveAndLoad : MonoBehaviour {

	/// <summary>
	/// Unit prefabs are copied from Buttons in Start, and LoadLevel picks the Red or Blue variant
	/// by the team header it last read.
	/// </summary>
	private GameObject riflemanRed;
	private GameObject riflemanBlue;
	private GameObject sniperRed;
    private GameObject sniperBlue;
    private GameObject musketoonRed;
    private GameObject musketoonBlue;
	private GameObject medicRed;
	private GameObject medicBlue;
	private GameObject cannonRed;
    private GameObject cannonBlue;

    /// <summary>
    /// Block prefabs, also taken from Buttons. Only these three sizes are recognised by SaveLevel
    /// and LoadLevel.
    /// </summary>
    private GameObject longBlockRed;
    private GameObject halfBlockRed;
    private GameObject quarterBlockRed;
    private GameObject longBlockBlue;
    private GameObject halfBlockBlue;
    private GameObject quarterBlockBlue;

    /// <summary>
    /// Source of the prefabs and of the money arrays, in which index 0 belongs to Red and index 1
    /// to Blue, as both SaveLevel and LoadLevel use them.
    /// </summary>
    private Buttons buttonScript;

    private int counter;


	// Use this for initialization
	void Start () {

		// Buttons must sit on the same GameObject. Without it, buttonScript is null and the copies
		// below throw.
		buttonScript = GetComponent ("Buttons") as Buttons;

        // These are references to the same prefab objects. If Buttons reassigns its fields after
        // this Start, the change is not seen here.
        riflemanRed = buttonScript.riflemanRed;
        riflemanBlue = buttonScript.riflemanBlue;
        sniperRed = buttonScript.sniperRed;
        sniperBlue = buttonScript.sniperBlue;
        musketoonRed = buttonScript.musketoonRed;
        musketoonBlue = buttonScript.musketoonBlue;
        medicRed = buttonScript.medicRed;
        medicBlue = buttonScript.medicBlue;
        cannonRed = buttonScript.cannonRed;
        cannonBlue = buttonScript.cannonBlue;

        longBlockRed = buttonScript.longBlockRed;
        halfBlockRed = buttonScript.halfBlockRed;
        quarterBlockRed = buttonScript.quarterBlockRed;
        longBlockBlue = buttonScript.longBlockBlue;
        halfBlockBlue = buttonScript.halfBlockBlue;
        quarterBlockBlue = buttonScript.quarterBlockBlue;


        // The checks run in order, so a pending temp save wins over the mission number. For
        // example, loadTemp true with mission 3 loads temp.txt, not Mission3.txt. The flag is
        // cleared before loading so that a later Start does not reload temp again.
        if(GameModeLoader.loadTemp)
        {
            GameModeLoader.loadTemp = false;
            LoadLevel("temp");
        }
        else
            if (GameModeLoader.mission > 0 && GameModeLoader.mission != 99)
            {
                // A positive mission other than 99 maps to a file by its number, so mission 2
                // reads Mission2.txt. Mission 99 without loadTemp, zero, and negatives other than
                // -1 and -2 load nothing here.
                LoadLevel("Mission" + GameModeLoader.mission);
            }
        else
            if(GameModeLoader.mission == -1 || GameModeLoader.mission == -2)
            {
                // Missions -1 and -2 both start from the same Tutorial1 layout.
                LoadLevel("Tutorial1");
            }

	}
	
	// Update is called once per frame
	void Update () {

		// P and L both use test.txt, so L replays whatever P last wrote.
		if (Input.GetKeyDown(KeyCode.P))
		{
			SaveLevel("test");
		}

		if (Input.GetKeyDown(KeyCode.L))
		{
			LoadLevel("test");
		}
	}

	/// <summary>
	/// Writes the current layout to temp.txt and sets loadTemp, so the next Start of this script
	/// loads temp instead of a mission file.
	/// </summary>
	public void SaveTemp()
	{
		SaveLevel("temp");
        GameModeLoader.loadTemp = true;
	}

	/// <summary>
	/// Output layout: a "Red Team" header, then "Unit Money" and "Block Money", each followed by a
	/// value line, then one line per object of the form tag#x#y#z#qx#qy#qz#qw#stance#weapon. The
	/// Blue section follows in the same form. StreamWriter replaces any existing file of that name
	/// and throws if the Missions folder does not exist.
	/// </summary>
	private void SaveLevel(string name){
		// Objects are gathered by tag and then identified by exact clone name below. Anything else
		// carrying the team tag is written with tag 0, which LoadLevel skips.
		GameObject[] redTeam = GameObject.FindGameObjectsWithTag("RedTeam");
		GameObject[] blueTeam = GameObject.FindGameObjectsWithTag("BlueTeam");
		
		var sr = new System.IO.StreamWriter(Application.dataPath + "/Missions/" +  name + ".txt");

        // defence and weaponIndex are declared once outside the loops and never reset, so a block
        // or a unit type without a weapon writes whatever the previous object left, and the first
        // object written uses true and 0.
        bool defence = true;
        int weaponIndex = 0;

        // Red's money comes from index 0. Blue's values are read only when a Blue section is
        // written.
        int unitMoney = buttonScript.unitMoney[0];
        int blockMoney = buttonScript.blockMoney[0];

        // A team with no tagged objects gets no header and no money lines, so a later load leaves
        // that team's money as it was.
        if (redTeam.Length != 0)
        {
            sr.WriteLine("Red Team");
            sr.WriteLine("Unit Money");
            sr.WriteLine(unitMoney);
            sr.WriteLine("Block Money");
            sr.WriteLine(blockMoney);


            foreach (GameObject u in redTeam)
            {
                string tag = "0";
                // Names are compared including the "(Clone)" suffix that Unity gives to
                // Instantiate copies. An object placed directly in the scene or renamed does not
                // match and is written as tag 0.
                if (u.transform.name == "RifleManRed(Clone)")
                {
                    tag = "Rifleman";
                    // The Rifleman component supplies both the stance and the weapon index. A
                    // missing component makes the as-cast null, and reading defenceStance would
                    // throw.
                    var rifleman = u.GetComponent("Rifleman") as Rifleman;

                    // The team is not stored here; it comes from which header the line sits under.
                    if (rifleman.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }


                    weaponIndex = rifleman.weaponIndex;


                }
                else if (u.transform.name == "CannonRed(Clone)")
                {
                    tag = "Cannon";
                    var cannon = u.GetComponent("Cannon") as Cannon;
                    if (cannon.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }
                }
                else if (u.transform.name == "SniperRed(Clone)")
                {
                    tag = "Sniper";
                    var sniper = u.GetComponent("Sniper") as Sniper;

                    if (sniper.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }

                    weaponIndex = sniper.weaponIndex;
                }
                else if (u.transform.name == "MusketoonRed(Clone)")
                {
                    tag = "Musketoon";
                    var musketoon = u.GetComponent("Musketoon") as Musketoon;
                    if (musketoon.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }

                    weaponIndex = musketoon.weaponIndex;
                }
                else if (u.transform.name == "MedicRed(Clone)")
                {
                    tag = "Medic";
                    var medic = u.GetComponent("Medic") as Medic;
                    if (medic.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }
                }
                else if (u.transform.name == "HalfBlockRed(Clone)")
                {
                    tag = "HalfBlock";
                }
                else if (u.transform.name == "LongBlockRed(Clone)")
                {
                    tag = "LongBlock";
                }
                else if (u.transform.name == "QuarterBlockRed(Clone)")
                {
                    tag = "QuarterBlock";
                }

                // The rotation is saved as raw quaternion components so that LoadLevel can rebuild
                // it with new Quaternion(x, y, z, w).
                Vector3 pos = u.transform.position;
                Quaternion rotation = u.transform.rotation;
                // Floats and the bool are turned into text with the current culture, and LoadLevel
                // parses with the same culture. For example, a defending Rifleman at (1.5, 0, -3)
                // with identity rotation and weapon 1 writes Rifleman#1.5#0#-3#0#0#0#1#True#1.
                sr.WriteLine(tag + "#" + pos.x  + "#" + pos.y + "#" + pos.z + "#" + rotation.x + "#" + rotation.y + "#" + rotation.z + "#" + rotation.w + "#" + defence + "#" + weaponIndex);
            }
        }

        if(blueTeam.Length != 0)
        {
            // Blue's money comes from index 1 and reuses the variables Red used.
            unitMoney = buttonScript.unitMoney[1];
            blockMoney = buttonScript.blockMoney[1];

            sr.WriteLine("Blue Team");
            sr.WriteLine("Unit Money");
            sr.WriteLine(unitMoney);
            sr.WriteLine("Block Money");
            sr.WriteLine(blockMoney);

            foreach (GameObject u in blueTeam)
            {
                string tag = "0";
                // Blue clone names end in Blue, but the written tag matches Red's. Only the
                // section header tells the loader which prefab to use.
                if (u.transform.name == "RifleManBlue(Clone)")
                {
                    tag = "Rifleman";
                    var rifleman = u.GetComponent("Rifleman") as Rifleman;

                    if (rifleman.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }


                    weaponIndex = rifleman.weaponIndex;


                }
                else if (u.transform.name == "CannonBlue(Clone)")
                {
                    tag = "Cannon";
                    var cannon = u.GetComponent("Cannon") as Cannon;
                    if (cannon.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }
                }
                else if (u.transform.name == "SniperBlue(Clone)")
                {
                    tag = "Sniper";
                    var sniper = u.GetComponent("Sniper") as Sniper;

                    if (sniper.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }

                    weaponIndex = sniper.weaponIndex;
                }
                else if (u.transform.name == "MusketoonBlue(Clone)")
                {
                    tag = "Musketoon";
                    var musketoon = u.GetComponent("Musketoon") as Musketoon;
                    if (musketoon.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }

                    weaponIndex = musketoon.weaponIndex;
                }
                else if (u.transform.name == "MedicBlue(Clone)")
                {
                    tag = "Medic";
                    var medic = u.GetComponent("Medic") as Medic;
                    if (medic.defenceStance)
                    {
                        defence = true;
                    }
                    else
                    {
                        defence = false;
                    }
                }
                else if (u.transform.name == "HalfBlockBlue(Clone)")
                {
                    tag = "HalfBlock";
                }
                else if (u.transform.name == "LongBlockBlue(Clone)")
                {
                    tag = "LongBlock";
                }
                else if (u.transform.name == "QuarterBlockBlue(Clone)")
                {
                    tag = "QuarterBlock";
                }

                Vector3 pos = u.transform.position;
                Quaternion rotation = u.transform.rotation;
                sr.WriteLine(tag + "#" + pos.x + "#" + pos.y + "#" + pos.z + "#" + rotation.x + "#" + rotation.y + "#" + rotation.z + "#" + rotation.w + "#" + defence + "#" + weaponIndex);
            }
        }
		
        
		
		// Close flushes the buffered lines, so until it runs the file may be empty or partial.
		sr.Close();
	}

	/// <summary>
	/// Adds objects on top of what is already in the scene; it does not remove existing units. A
	/// missing file or a malformed line throws; the reader is closed all the same.
	/// </summary>
	private void LoadLevel(string name){

        
		// The path is built the same way as in SaveLevel, so any name SaveLevel writes can be
		// loaded here.
		using var sr = new System.IO.StreamReader(Application.dataPath + "/Missions/" + name + ".txt");
		string readLine;
        // Starts as Red, so object lines that appear before any team header spawn Red prefabs.
        bool red = true;

		

		// Each line is matched by exact text. The four section markers are checked first, and
		// every other line is parsed as an object line.
		while(!sr.EndOfStream)
		{
			readLine = sr.ReadLine();

            if (readLine == "Red Team")
            {
                red = true;
            }
            else if (readLine == "Blue Team")
            {
                red = false;
            }
            else if (readLine == "Unit Money")
            {
                // The value sits on the line after the marker. Reading it here consumes that line,
                // so the loop does not treat it as an object line.
                readLine = sr.ReadLine();
                int money = int.Parse(readLine);
                // Only when mission is 99 does each loaded money value get 400 added, so a saved
                // 250 becomes 650. The same applies to block money below.
                if (GameModeLoader.mission == 99)
                    money += 400;

                // The team header read most recently chooses the money slot: 0 for Red, 1 for
                // Blue.
                if (red)
                    buttonScript.setUnitMoney(0, money);
                else
                    buttonScript.setUnitMoney(1, money);
            }
            else if (readLine == "Block Money")
            {
                readLine = sr.ReadLine();
                int money = int.Parse(readLine);

                if (GameModeLoader.mission == 99)
                    money += 400;

                if (red)
                    buttonScript.setBlockMoney(0, money);
                else
                    buttonScript.setBlockMoney(1, money);
            }
            else
            {
                // StringSplitOptions.None keeps empty fields, so indexes 0 to 9 line up with
                // SaveLevel's order. A line with fewer than ten fields, including a blank line,
                // throws an IndexOutOfRangeException.
                string[] list = readLine.Split(new string[] { "#" }, System.StringSplitOptions.None);
                Vector3 pos = new Vector3(float.Parse(list[1]), float.Parse(list[2]), float.Parse(list[3]));
                Quaternion rotation = new Quaternion(float.Parse(list[4]), float.Parse(list[5]), float.Parse(list[6]), float.Parse(list[7]));
                bool stance = bool.Parse(list[8]);
                // The weapon field is parsed for every object line, including blocks and cannons,
                // which never use it.
                int index = int.Parse(list[9]);
                GameObject unit = null;

                // An unrecognised tag such as "0" leaves unit null, and that line is skipped.
                if (list[0] == "Rifleman")
                {
                    if (red)
                        unit = Instantiate(riflemanRed, pos, rotation);
                    else
                        unit = Instantiate(riflemanBlue, pos, rotation);
                    // Stance and weapon are applied by message. A prefab with no receiver for
                    // setStance or SetWeapon keeps its defaults, and no error is raised.
                    unit.SendMessage("setStance", stance, SendMessageOptions.DontRequireReceiver);
                    unit.SendMessage("SetWeapon", index, SendMessageOptions.DontRequireReceiver);
                }
                else if (list[0] == "Cannon")
                {
                    if (red)
                        unit = Instantiate(cannonRed, pos, rotation);
                    else
                        unit = Instantiate(cannonBlue, pos, rotation);
                    // Cannons get no SetWeapon message, so their saved weapon field has no effect.
                    unit.SendMessage("setStance", stance, SendMessageOptions.DontRequireReceiver);
                }
                else if (list[0] == "Sniper")
                {
                    if (red)
                        unit = Instantiate(sniperRed, pos, rotation);
                    else
                        unit = Instantiate(sniperBlue, pos, rotation);
                    unit.SendMessage("setStance", stance, SendMessageOptions.DontRequireReceiver);
                    unit.SendMessage("SetWeapon", index, SendMessageOptions.DontRequireReceiver);
                }
                else if (list[0] == "Musketoon")
                {
                    if (red)
                        unit = Instantiate(musketoonRed, pos, rotation);
                    else
                        unit = Instantiate(musketoonBlue, pos, rotation);
                    unit.SendMessage("setStance", stance, SendMessageOptions.DontRequireReceiver);
                    unit.SendMessage("SetWeapon", index, SendMessageOptions.DontRequireReceiver);
                }
                else if (list[0] == "Medic")
                {
                    if (red)
                        unit = Instantiate(medicRed, pos, rotation);
                    else
                        unit = Instantiate(medicBlue, pos, rotation);
                    unit.SendMessage("setStance", stance, SendMessageOptions.DontRequireReceiver);
                    unit.SendMessage("SetWeapon", index, SendMessageOptions.DontRequireReceiver);
                }
                else if (list[0] == "HalfBlock")
                {
                    // Blocks receive no messages. Only position, rotation and team are restored
                    // for them.
                    if (red)
                        unit = Instantiate(halfBlockRed, pos, rotation);
                    else
                        unit = Instantiate(halfBlockBlue, pos, rotation);
                }
                else if (list[0] == "LongBlock")
                {
                    if (red)
                        unit = Instantiate(longBlockRed, pos, rotation);
                    else
                        unit = Instantiate(longBlockBlue, pos, rotation);
                }
                else if (list[0] == "QuarterBlock")
                {
                    if (red)
                        unit = Instantiate(quarterBlockRed, pos, rotation);
                    else
                        unit = Instantiate(quarterBlockBlue, pos, rotation);
                }
                if (unit == null)
                    continue;

                // Every spawned object gets gravity and enabled colliders. The prefab must carry a
                // Rigidbody here, or GetComponent returns null and this line throws.
                unit.GetComponent<Rigidbody>().useGravity = true;

                // A cannon has all colliders on its root enabled. It also needs children named
                // LCol and RCol, whose first collider and rigidbody are switched on. Find returns
                // null for a missing child, and .gameObject would then throw.
                if (list[0] == "Cannon")
                {
                    foreach (Collider col in unit.GetComponents<Collider>())
                    {
                        col.enabled = true;
                    }

                    GameObject left = unit.transform.Find("LCol").gameObject;
                    GameObject right = unit.transform.Find("RCol").gameObject;
                    left.GetComponentInChildren<Collider>().enabled = true;
                    right.GetComponentInChildren<Collider>().enabled = true;
                    left.GetComponentInChildren<Rigidbody>().useGravity = true;
                    right.GetComponentInChildren<Rigidbody>().useGravity = true;

                }
                else
                {
                    // Other prefabs have only the first Collider that GetComponent returns
                    // enabled.
                    unit.GetComponent<Collider>().enabled = true;
                }
            }
		}

		
		sr.Close();
	}
}
