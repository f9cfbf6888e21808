/*
 * Counts elapsed round time while the SpinningObject's game is started, shows it as text, and
 * tilts the fuse by elapsed time over a fuse limit. When the limit is reached it sets the failed
 * and emit flags and ends the round through objectStopped; resetTime restarts the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountUp_Timer : MonoBehaviour
{
    public SpinningObject mg;
    public GameObject fuse;
    private float fuseTime = 40;
    public Text CountUp_Text;
    private float time;
    public bool failed;
    public bool emit;
    public float height;
    public float width;
    private float constant;
    public float x;
    public float y;
    public float z;
    
    private void Start()
    {
        float secondsPlayed = mg.readFromDatabase().secondsPlayed;
        float objectsStopped = mg.readFromDatabase().objectsStopped;
        if (secondsPlayed != -1)
        {
            // Average stored time per stopped object plus 3.5 seconds, e.g. 60 s over 4 objects
            // gives 18.5 s; without stored data the 40 s default stays.
            fuseTime = secondsPlayed / objectsStopped + 3.5f;
        }
    }

    void Update()
    {
        fuse.transform.localPosition = new Vector3(0, 1.13f, 0.78f);
        if (mg.gameStarted)
        {
            time += Time.deltaTime;
            CountUp_Text.text = time.ToString("F2") + "s";
        }
        // The percentage runs from 0 to 100 as time reaches fuseTime.
        moveFuse(time / fuseTime * 100);

        // Ends the round once: objectStopped clears gameStarted, and time stays at or above fuseTime
        // until resetTime is called.
        if (time >= fuseTime && mg.gameStarted)
        {
            emit = true;
            failed = true;
            mg.objectStopped();
            mg.spinningObject.SetActive(false);
        }
    }

    public void resetTime()
    {
        time = 0;
    }

    public float getTime()
    {
        return time;
    }

    private void moveFuse(float percentage)
    {
        fuse.transform.localRotation = Quaternion.Euler(-90 - getRotation(percentage), 0, 0);
    }

    private float getXByPercentage(float percentage)
    {
        return (percentage / 100) * height;
    }

    

    private float getRotation(float percentage)
    {
        float x = getXByPercentage(percentage);
        // Equals asin(1.35x / 1.2) in degrees; for example x = 0.25 gives about 16.3 degrees.
        return Mathf.Atan(x * 1.35f / Mathf.Sqrt(Mathf.Pow(1.2f, 2) - Mathf.Pow(x * 1.35f, 2))) / (2 * Mathf.PI) * 360;
    }

    private float getOffset(float percentage)
    {
        float x = getXByPercentage(percentage);
        return Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(constant * Mathf.Sqrt(x), 2));
    }
}
