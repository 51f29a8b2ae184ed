/*
 * Static fields that menu scripts set before loading a scene; static values persist across scene
 * loads.
 */
using UnityEngine;

public class GameModeLoader {

    public static int mission = 0;
    public static int wave;
    public static bool loadTemp;
    public static int rifleManWeapon;
    public static int sniperWeapon;
    public static int musketoonWeapon;
}
