/*
 * Moves the one particle system kept for an effect to a position and plays it, through a singleton
 * set in Awake.
 */
using UnityEngine;

public class ParticleHandler : MonoBehaviour
{
    public static ParticleHandler Instance;

    // Indexed by PS.
    public ParticleSystem[] Particles;

    public enum PS
    {
        JumpAndLand,
        WaterSplash,
    }

    void Awake()
    {
        Instance = this;
    }

    public void SpawnParticles(PS Type, Vector3 Position)
    {
        Particles[(int)Type].transform.position = Position;
        Particles[(int)Type].Play();
    }
}
