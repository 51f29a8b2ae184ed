/*
 * Holds per-weapon prefabs and stats for three unit types. Each is a public array of two entries
 * by default, and the same index selects a gun along with its damage, spread and reload values.
 */
using UnityEngine;

public class WeaponManager : MonoBehaviour {

    public GameObject[] rifleManRifle = new GameObject[2];
    public GameObject[] sniperRifle = new GameObject[2];
    public GameObject[] musketoonGun = new GameObject[2];

    public int[] rifleManDamage = new int[2];
    public float[] rifleManSpread = new float[2];
    public float[] rifleManReload = new float[2];

    public int[] sniperDamage = new int[2];
    public float[] sniperSpread = new float[2];
    public float[] sniperReload = new float[2];

    public int[] musketoonDamage = new int[2];
    public float[] musketoonSpread = new float[2];
    public float[] musketoonReload = new float[2];

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
