/*
 * Plays a particle burst from two systems when the timer requests one.
 */
using UnityEngine;

public class ParticleHandler : MonoBehaviour
{
    public CountUp_Timer sp;
    public ParticleSystem particle1;
    public ParticleSystem particle2;

    private void Update()
    {
        if (sp.emit)
        {
            particle1.Emit(200);
            particle2.Emit(200);
            // Clearing the flag limits each request to one burst.
            sp.emit = false;
        }
    }
}
