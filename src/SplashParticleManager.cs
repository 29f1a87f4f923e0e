/*
 * Reuses a fixed pool of splash particle systems in turn. Each one is moved to a point just behind
 * the hit object's Z position, parented to that object, tinted along with its first child, and
 * played. ResetSplashParticlesParentAsNull returns the whole pool to the parent captured from the
 * first system in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplashParticleManager : MonoBehaviour
{
    public List<ParticleSystem> splashParticles;

    private int splashParticleIndex = 0;

    public static SplashParticleManager instance;

    private Transform splashParticlesParentOnStart;

    void Start()
    {
        instance = this;
        splashParticlesParentOnStart = splashParticles[0].transform.parent;
    }

    public void PlaySplashParticle(Transform part, Color color)
    {
        // Round robin: with 3 systems, the fourth call reuses index 0.
        int particleIndex = splashParticleIndex %splashParticles.Count;
        
     
        // The world position is set before parenting; SetParent keeps it, and the splash then
        // moves with part.
        splashParticles[particleIndex].transform.position =
            new Vector3(0, 0.85f, part.position.z - 0.45f);
  
        splashParticles[particleIndex].transform.SetParent(part);


        ParticleSystem ps1 = splashParticles[particleIndex];
        ps1.startColor = color;
        
        ParticleSystem ps2 = splashParticles[particleIndex].transform.GetChild(0).GetComponent<ParticleSystem>();
        ps2.startColor = color;

        splashParticles[particleIndex].Play();


        splashParticleIndex++;
    }

    public void ResetSplashParticlesParentAsNull()
    {
        for (int i = 0; i < splashParticles.Count; i++)
        {
            splashParticles[i].transform.SetParent(splashParticlesParentOnStart);
        }
    }
}
