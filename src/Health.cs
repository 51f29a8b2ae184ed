/*
 * Tracks hit points starting at maxHealth, with dealDamage and heal arriving as messages. The
 * first drop to zero retags the object as dead and sends kill once.
 */
using UnityEngine;

public class Health : MonoBehaviour {

    public float health;
    public float maxHealth = 100;
    public bool alive = true;
    public bool block;
    public ParticleSystem healEffect;

	// Use this for initialization
	void Start () {
        health = maxHealth;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    void dealDamage(float damage)
    {
        health -= damage;
        if (health <= 0 && alive)
        {
            alive = false;
            if (this.tag == "RedTeam")
            {
                this.tag = "RedTeamDead";
            }
            else
            {
                this.tag = "BlueTeamDead";
            }
            SendMessage("kill", SendMessageOptions.DontRequireReceiver);
        }
        // A block at or below 100 health sends enable on every hit.
        if (block && health <= 100)
        {
            SendMessage("enable", SendMessageOptions.DontRequireReceiver);
        }
    }

    void heal(float healthRestore)
    {
        if (health < maxHealth)
        {
            health += healthRestore;
            healEffect.Play();
        }
        // Example: with max 100, health 90 healed by 25 gives 115, clamped to 100.
        if(health > maxHealth)
        {
            health = maxHealth;
        }
    }
}
