/*
 * Runs wave play when GameModeLoader.mission is 99. Each subwave spawns 22 riflemen in two rows of
 * 11, sends activate to every BlueTeam object, and asks GameTracker to refresh its blue units.
 * GameModeLoader.wave sets how many subwaves a level has. After the last one, NextWave raises the
 * stored wave, sets loadTemp, and tells GameTracker the wave ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WaveSurvivalManager : MonoBehaviour {

	public GameObject rifleMan;
	/// <summary>
	/// Starts at 1 and is compared with wave, so a level plays wave subwaves.
	/// </summary>
	int subwave = 1;
    private int wave;
    public GameObject wavesBox;
    public Text levelText;
    public Text waveText;

    /// <summary>
    /// Assigned only in Start when mission is 99. NextWave and WaveDelay need it, so they only work
    /// in that mode.
    /// </summary>
    GameTracker gameT;

    // Use this for initialization
    void Start () {
        if (GameModeLoader.mission == 99)
        {
            gameT = GetComponent<GameTracker>();
            wave = GameModeLoader.wave;
            wavesBox.SetActive(true);
            levelText.text = "Level: " + wave;
            waveText.text = "Wave: " + subwave;
        }
    }

    public void TimeAndSpawnWave(bool firstWave)
    {
        if(firstWave)
        {
            SpawnWave();
        }
        else
        {
            // Every subwave after the first waits half a second before spawning.
            StartCoroutine(WaveDelay(0.5f));
        }
    }

    private void SpawnWave()
    {
        GameObject node = null;
        // Rows start at x = -6.25 and step by 1.25, so 11 units span -6.25 to 6.25. z is raised
        // before each row, giving rows at 21 and 22.
        Vector3 spawn = new Vector3(-6.25f, 1.25f, 20);
        // The quaternion (0, 1, 0, 0) is a half turn about the y axis.
        Quaternion faceing = new Quaternion(0, 1, 0, 0);

        for (int i = 0; i < 2; i++)
        {
            spawn.z++;
            spawn.x = -6.25f;
            for (int j = 0; j < 11; j++)
            {
                node = Instantiate(rifleMan, spawn, faceing);
                node.SendMessage("setStance", false, SendMessageOptions.DontRequireReceiver);
                node.SendMessage("SetWeapon", 0, SendMessageOptions.DontRequireReceiver);
                node.GetComponent<Rigidbody>().useGravity = true;
                node.GetComponent<Collider>().enabled = true;

                spawn.x += 1.25f;
            }
        }
    }

    public void NextWave()
    {
        subwave++;

        // For example, with wave 3, the next calls bring subwave to 2 and then 3, each spawning a
        // row pair; the call after that reaches 4 and ends the level.
        if (subwave <= wave)
        {
            waveText.text = "Wave: " + subwave;
            TimeAndSpawnWave(false);
            // Units already on the field are activated now. WaveDelay activates BlueTeam again
            // after the new rows spawn.
            GameObject[] blueUnits = GameObject.FindGameObjectsWithTag("BlueTeam");

            foreach (GameObject u in blueUnits)
            {
                u.SendMessage("activate", SendMessageOptions.DontRequireReceiver);
            }

            gameT.setBlueUnits();

        }
        else
        {
            GameModeLoader.loadTemp = true;
            GameModeLoader.wave++;
            gameT.waveEnded();
        }
    }

    IEnumerator WaveDelay(float time)
    {

        yield return new WaitForSeconds(time);

        SpawnWave();

        GameObject[] blueUnits = GameObject.FindGameObjectsWithTag("BlueTeam");

        foreach (GameObject u in blueUnits)
        {
            u.SendMessage("activate", SendMessageOptions.DontRequireReceiver);
        }

        gameT.setBlueUnits();

    }
}
