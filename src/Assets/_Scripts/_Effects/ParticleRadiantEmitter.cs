/*
 * Emits particles from the centre on random XY directions and places each one at its age times its
 * velocity times a radius. The radius eases between hideRadius and showRadius as Show or Hide
 * moves a 0..1 value. Update also runs in edit mode. Every frame it emits enough particles to
 * match the emission rate and rebuilds every live particle's position from scratch.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
[ExecuteInEditMode]
public class ParticleRadiantEmitter : MonoBehaviour
{
    [SerializeField]
    private float hideRadius;

    [Header("Duration")]
    [SerializeField]
    private float duration = 1.0f;
    
    [Header("Emission")]
    [SerializeField]
    private int emission = 10;
    
    [Header("Size")]
    [SerializeField]
    private float minSize = 1.0f;
    [SerializeField]
    private float maxSize = 1.0f;
    
    [Header("Radii")]
    [SerializeField]
    private float showRadius = 5.0f;
    
    [SerializeField]
    [Header("Velocity")]
    private float minVelocity = 1.0f;
    
    [SerializeField]
    private float maxVelocity = 2.0f;

    private ParticleSystem ps;
    
    private bool show;
    
    private float normalizedTime;
    
    private float lastSpawnTime;


    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        //Move normalized time towards shown or hidden
        if (show)
        {
            // The 0..1 value takes duration seconds to go from end to end and is clamped so it
            // stays in range.
            normalizedTime = Mathf.Clamp01(normalizedTime + Time.deltaTime * (1.0f/duration));
        }
        else
        {
            normalizedTime = Mathf.Clamp01(normalizedTime - Time.deltaTime * (1.0f/duration));
        }

        //Create new particles
        var toSpawn = Mathf.FloorToInt((Time.time - lastSpawnTime) * emission);

        if (toSpawn != 0)
        {
            for (int i = 0; i < toSpawn; i++)
            {
                var velocity = Random.insideUnitCircle.normalized * Random.Range(minVelocity, maxVelocity);

                var size = Random.Range(minSize, maxSize);

                ps.Emit(Vector3.zero, velocity, size, ps.startLifetime, ps.startColor);
            }

            // The reset happens only after a spawn, so short frames add up until a whole particle
            // is due. Any leftover fraction is then dropped.
            lastSpawnTime = Time.time;
        }

        //Get all active particles
        var liveParticles = new ParticleSystem.Particle[ps.particleCount];

        var liveAmount = ps.GetParticles(liveParticles);

        var radius = Mathf.Lerp(hideRadius, showRadius, normalizedTime);

        //Reposition all particles when radius changes
        for (int i = 0; i < liveAmount; i++)
        {
            var particle = liveParticles[i];
            // Here the particle's age (startLifetime - lifetime) times velocity times radius gives
            // a distance from the centre. Because it is recomputed each frame, a change of radius
            // moves every particle at once.
            particle.position = particle.velocity * (particle.startLifetime - particle.lifetime) * radius;
            liveParticles[i] = particle;
        }

        //Reapply particles
        ps.SetParticles(liveParticles, liveAmount);
    }

    public void Show()
    {
        // Resetting the spawn clock stops the first frame after Show from emitting a burst for all
        // the time since the last spawn.
        lastSpawnTime = Time.time;

        normalizedTime = 0.0f;

        show = true;
    }

    public void Hide()
    {
        // Hide starts fully shown and shrinks toward hideRadius over duration.
        normalizedTime = 1f;

        show = false;
    }
}
