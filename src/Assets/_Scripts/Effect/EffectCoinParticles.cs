/*
 * Steers already-playing coin particles toward a target Transform so they fly in, shrink and
 * vanish. Play starts the particle system and can start a coroutine that waits, then edits every
 * live particle each frame for a set duration. That coroutine reads the particles into a buffer,
 * changes their velocity and size, and writes them back.
 */
using System.Collections;
using UnityEngine;

public class EffectCoinParticles : MonoBehaviour
{
    [Header("Particle systems")]
    [SerializeField]
    private ParticleSystem _particleSystem;

    [SerializeField]
    [Header("Options")]
    private Transform target;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve curve;

    [SerializeField]
    private float toTargetDelay = 0.45f;

    [SerializeField]
    private float distanceToShrink = 5.0f;

    [SerializeField]
    private float rotationSpeed = 2.0f;

    [SerializeField]
    private float roughParticleStartSize = 1.0f;

    [SerializeField]
    private float curveMultiplier = 0.25f;

    [SerializeField]
    private float duration = 5.0f;

    private ParticleSystem.Particle[] particles;

    public ParticleSystem CoinParticleSystem
    {
        get { return _particleSystem; }
    }


    private void Start()
    {
        // The buffer is sized to the system's particle cap so GetParticles can return every live
        // particle.
        particles = new ParticleSystem.Particle[_particleSystem.maxParticles];
    }

    public void Play(bool useTarget = true)
    {
        // StartCoroutine needs an active, enabled behaviour, so inactive objects return here.
        if (!gameObject.activeSelf || !isActiveAndEnabled)
        {
            return;
        }

        _particleSystem.Play();

        if(useTarget) StartCoroutine(DoParticleEffect());
    }

    private IEnumerator DoParticleEffect()
    {
        yield return new WaitForSeconds(toTargetDelay);

        var progress = 0.0f;

        // Progress gains deltaTime/duration each frame, so with duration 5 steering stops after
        // about 5 seconds.
        while (progress < 1.0f)
        {
            progress += Time.deltaTime / duration;

            var curveDrift = curve.Evaluate(progress) * curveMultiplier;

            int particlesAlive = _particleSystem.GetParticles(particles);

            for (int i = 0; i < particlesAlive; i++)
            {
                // Particle is a struct, so p is a copy and must be written back into the buffer.
                var p = particles[i];

                var dir = target.position - p.position;

                // The turn toward the target is capped at rotationSpeed*deltaTime radians per
                // frame, and the speed is kept.
                p.velocity = Vector3.RotateTowards(p.velocity, dir, rotationSpeed * Time.deltaTime, 0.0f);

                // The pull grows with distance to the target and with the curve value at the
                // current progress.
                p.velocity += dir * curveDrift;

                // Converting to Vector2 drops z, so distance is measured in the XY plane.
                var distanceToTarget = Vector2.Distance(target.position, p.position);

                if (distanceToTarget < distanceToShrink)
                {
                    // Size falls linearly near the target: distanceToShrink 5 and distance 2.5
                    // give half of roughParticleStartSize.
                    p.size = Mathf.Lerp(0.0f, roughParticleStartSize, distanceToTarget / distanceToShrink);
                }
                
                if (distanceToTarget < 1.0f || 
                    p.position.x >= target.position.x && p.position.y >= target.position.y)
                {
                    p.velocity = 0.0f * Vector3.one;

                    p.size = 0.0f;
                }

                particles[i] = p;
            }

            _particleSystem.SetParticles(particles, particlesAlive);

            yield return null;
        }
    }
}
