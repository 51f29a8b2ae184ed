using UnityEngine;

/// <summary>Each test starts from an empty engine: no objects, input, preferences or time.</summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        Engine.Reset();
        GameModeLoader.mission = 0; GameModeLoader.wave = 0; GameModeLoader.loadTemp = false;
        GameModeLoader.rifleManWeapon = GameModeLoader.sniperWeapon = GameModeLoader.musketoonWeapon = 0;
        Random.InitState(7);
    }

    /// <summary>Runs frames of 1/60 s, as the host's wait command does.</summary>
    protected static void Run(float seconds)
    {
        for (int i = 0; i < (int)System.Math.Round(seconds * 60); i++) Engine.Step(1 / 60f);
    }
}
