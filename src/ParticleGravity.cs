using UnityEngine;

public class ParticleGravity : MonoBehaviour
{
    //This is the mass of the particles.
    public float mass;

    public float terrainLimit = float.PositiveInfinity;

    public void Update()
    {
        //This puts all the particle systems connected to the object it is on into an array
        ParticleSystem[] ourSystems = GetComponents<ParticleSystem>();

        foreach (ParticleSystem Shuriken in ourSystems)
        {
            //Putting the particles in a new array
            var Psys2 = new ParticleSystem.Particle[Shuriken.particleCount];
            //These are the actual particles, not the emitter
            Shuriken.GetParticles(Psys2);

            //Cycles through this array
            for (int i = 0; i < Psys2.Length; i++)
            {
                //Sets the velocity
                var velocity = Psys2[i].velocity;
                velocity += Time.deltaTime * GravityPoint.get3DForceFromAll(Psys2[i].position, mass, terrainLimit);

                //Puts the velocity back into the Particle system
                Psys2[i].velocity = velocity;
            }

            //Sets the particles with the velocity previously calculated back into the particle system
            Shuriken.SetParticles(Psys2, Psys2.Length);
        }
    }
}
