using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using UnityEngine.Advertisements;

/// <summary>
/// Runs a round: drag applies torque, the round ends when spin nearly stops or the fuse burns out,
/// then statistics are saved and shown.
/// </summary>
public class SpinningObject : MonoBehaviour {
    public CountUp_Timer timer;
    public GameObject BombParticles;
    public GameObject spinningObject;
    public GameObject tutorial;
    public GameObject GameOver_Object;
    public GameObject Exploded_Object;
    public GameObject Score;
    public GameObject ReplayButton;
    public GameObject GameOverScore;
    public bool gameStarted = false;
    public Text GameOver_Text;
    public int maxTorqueMagnitude;
    public int startVelocityFactor;
    public float threshold = 0.06f;
    // Values for statistics
    public GameObject Statistic_TimePlayed;
    public GameObject Statistic_ObjectsStopped;
    public GameObject Statistic_AverageTime;
    public GameObject Statistic_BestTime;
    public GameObject Statistic_WorstTime;
    private DatabaseElement statistics;
    public string filename = "statistics.dat";
    private float timeSinceAd = 0;
    private float adMultiplier = 1.5f;

    // Use this for initialization
    void Start () {
        

    }
	
	// Update is called once per frame
	void Update () {
        
        Vector2 touchCoords = getTouchCoordinates();      
        // -1 in x marks "no touch" from getTouchCoordinates.
        if (touchCoords.x != -1 && gameStarted) // if touch was calculated and the game started -> calculate torque and drag spinning object
        {
            Vector3 torque = calculateTorque((int) touchCoords.x, (int) touchCoords.y);
            dragObject(torque);
        }
        // Stopping below threshold counts as success unless the timer already set failed.
        if (getAngularVelocityMagnitude() <= threshold && gameStarted) // if magnitude of angular velocity is very small, game over
        {
            objectStopped();
        }
        // Holds the object still between rounds so Rigidbody spin cannot carry over.
        if(!gameStarted) // set angular velocity to 0 if game is not started
        {
            setAngularVelocity(new Vector3(0, 0, 0));
        }
    }

    private void writeToDatabase(float secondsPlayed, int objectsStopped, float highscore, float lowscore)
    {
        DatabaseElement data = new DatabaseElement();
        data.secondsPlayed = secondsPlayed;
        data.objectsStopped = objectsStopped;
        data.highscore = highscore;
        data.lowscore = lowscore;
        File.WriteAllText(Path.Combine(Application.persistentDataPath, filename), JsonUtility.ToJson(data)); // write data as defined by DatabaseElement
    }

    // read data back from database, on first start initialize all values with -1
    public DatabaseElement readFromDatabase()
    {
        DatabaseElement data = new DatabaseElement();
        data.secondsPlayed = -1;
        data.objectsStopped = -1;
        data.highscore = -1;
        data.lowscore = -1;
        if (File.Exists(Path.Combine(Application.persistentDataPath, filename)))
        {
            DatabaseElement storedData = null;
            try
            {
                storedData = JsonUtility.FromJson<DatabaseElement>(File.ReadAllText(Path.Combine(Application.persistentDataPath, filename)));
            }
            catch (ArgumentException)
            {
            }
            if (storedData != null)
            {
                data.secondsPlayed = storedData.secondsPlayed;
                data.objectsStopped = storedData.objectsStopped;
                data.highscore = storedData.highscore;
                data.lowscore = storedData.lowscore;
            }
        }
        return data;
    }

    public void objectStopped()
    {

        BombParticles.SetActive(false);
        gameStarted = false; // disable gameplay
        Score.SetActive(false);
        ReplayButton.SetActive(true);
        setAngularVelocity(new Vector3(0, 0, 0));
        
        statistics = readFromDatabase(); // update data
        float time = timer.getTime();
        
        // failed is set by the timer when the fuse runs out, so this branch is a stopped bomb.
        if (!timer.failed) // if you succeed
        {
            GameOver_Object.SetActive(true);
            GameOver_Text.text = "in " + Score.GetComponent<Text>().text; // show time you stopped the bomb in
            GameOverScore.SetActive(true);
            if (statistics.secondsPlayed != -1) // if data was initialized, update time, stopped bombs and best/worst time
            {
                float highscore = statistics.highscore;
                float lowscore = statistics.lowscore;
                // highscore is the shortest time (best) and lowscore the longest (worst).
                if (time < statistics.highscore)
                {
                    highscore = time;
                }
                if (time > statistics.lowscore)
                {
                    lowscore = time;
                }
                writeToDatabase(statistics.secondsPlayed + time, statistics.objectsStopped + 1, highscore, lowscore);
            }
            else // if data was not initialized, initialize and set the time used
            {
                writeToDatabase(time, 1, time, time);
            }
        }
        else // if you fail, do the same, except update number of stopped bombs because you did not stop it
        {
            Exploded_Object.SetActive(true);
            if (statistics.secondsPlayed != -1)
            {
                float highscore = statistics.highscore;
                float lowscore = statistics.lowscore;    
                if (time > statistics.lowscore)
                {
                    lowscore = time;
                }
                writeToDatabase(statistics.secondsPlayed + time, statistics.objectsStopped, highscore, lowscore);
            }
            else
            {
                // On a first-ever round that fails, the stop count is still written as 1, which
                // keeps the average divisor above zero.
                writeToDatabase(time, 1, time, time);
            }
        }
        // Re-read so the displayed values come from what was just written to the file.
        statistics = readFromDatabase();
        // Average is total time over stops, e.g. 30s over 10 stops gives 3.00s.
        float averageTime = statistics.secondsPlayed /  statistics.objectsStopped;
        Statistic_AverageTime.SetActive(true);
        Statistic_ObjectsStopped.SetActive(true);
        Statistic_TimePlayed.SetActive(true);
        Statistic_WorstTime.SetActive(true);
        Statistic_BestTime.SetActive(true);
        Statistic_AverageTime.GetComponent<Text>().text = "Average Time: " + averageTime.ToString("F2") + "s";
        Statistic_WorstTime.GetComponent<Text>().text = "Worst Time: " + statistics.lowscore.ToString("F2") + "s";
        Statistic_ObjectsStopped.GetComponent<Text>().text = "Bombs Stopped: " + statistics.objectsStopped;
        Statistic_TimePlayed.GetComponent<Text>().text = "Time Played: " + statistics.secondsPlayed.ToString("F2") + "s";
        Statistic_BestTime.GetComponent<Text>().text = "Best: " + statistics.highscore.ToString("F2") + "s";

        // An ad plays once timeSinceAd exceeds 1.5 times the average time, e.g. 4.5 when the
        // average is 3s.
        if(timeSinceAd > adMultiplier * averageTime)
        {
            timeSinceAd = 0;
            Advertisement.Show("video");
        }
        else
        {
            // Adds this round's time.
            timeSinceAd += time;
        }
    }

    /// <summary>
    /// The mouse button also reads the first touch on phones; returns (-1, -1) when nothing is
    /// pressed.
    /// </summary>
    private Vector2 getTouchCoordinates()
    {
        if(Input.GetMouseButton(0))
        {
            
            return Input.mousePosition;
            
        }
        
        return new Vector2(-1, -1);
    }

    // torque function where distance is the distance to the closest screen border and maxDistance is half the screen size
    private float torqueFunction(float distance, float maxDistance)
    {
        // Grows with distance to the power 2.6 and reaches maxTorqueMagnitude when distance equals
        // maxDistance, e.g. half of maxDistance gives about 16% of the maximum.
        return maxTorqueMagnitude / (float) Math.Pow(maxDistance, 2.6) * (float) Math.Pow(distance, 2.6);
    }

 
    private Vector3 calculateTorque(int x, int y)
    {
        Vector3 calculatedVector;
        calculatedVector.x = 0;
        calculatedVector.y = 0;
        calculatedVector.z = 0;
        
        int width = Screen.width;
        int height = Screen.height;

        // The two screen diagonals split the screen into four triangles; the touch's triangle
        // picks the axis and sign of torque.
        float posSlope = (float) height / width;
        float negSlope = -posSlope;

        float xMiddle = width / 2f;
        float yMiddle = height / 2f;

        // Mouse y grows upward from the bottom edge, so the triangle under the first test is the
        // one touching the bottom edge.
        if (y < posSlope * x) // first x=/y, second -x=y-h, third y=/-x
        {
            // above x=/y and live above -x=y-h => up
            if (y < negSlope * x + height)
            {
                float distanceFromClosestHorizontalScreenBorder = yMiddle - y; // y-middle distance
                calculatedVector.x = -torqueFunction(distanceFromClosestHorizontalScreenBorder, yMiddle); //1, 0, 0
            }
            // above x=/y and below -x=y-h => right
            else
            {
                float distanceFromClosestVerticalScreenBorder = x - xMiddle; // x-middle distance
                calculatedVector.y = -torqueFunction(distanceFromClosestVerticalScreenBorder, xMiddle); //0 , 1, 0
            }
        }
        else
        {
            // below x=/y and above -x=y-h => left
            if (y < negSlope * x + height)
            {
                float distanceFromClosestVerticalScreenBorder = xMiddle - x;
                calculatedVector.y = torqueFunction(distanceFromClosestVerticalScreenBorder, xMiddle); //0, -1, 0
            }
            // below x=/y and below -x=y-h => down
            else
            {
                float distanceFromClosestHorizontalScreenBorder = y - yMiddle;
                calculatedVector.x = torqueFunction(distanceFromClosestHorizontalScreenBorder, yMiddle); // -1, 0, 0
            }
        }
        return calculatedVector; // return calculated torqueVector
    }

    // calculate magnitude of a given angular velocity
    private float getAngularVelocityMagnitude()
    {
        Vector3 velocity = spinningObject.GetComponent<Rigidbody>().angularVelocity;
        return (float)Math.Sqrt(Math.Pow(velocity.x, 2) + Math.Pow(velocity.y, 2) + Math.Pow(velocity.z, 2));
    }

    private void setAngularVelocity(Vector3 angularVelocity) // set angular velocity (e.g. on game start)
    {
        spinningObject.GetComponent<Rigidbody>().angularVelocity = angularVelocity;
    }

    private void dragObject(Vector3 torque) // set torque of spinning object
    {
        spinningObject.GetComponent<Rigidbody>().AddTorque(torque);
    }

    public void PlayButton()
    {
        Exploded_Object.SetActive(false);
        BombParticles.SetActive(true);
        timer.failed = false;
        spinningObject.SetActive(true);
        int xDirection = 1; // calculate direction of start velocity (only positive or negative) for x
        // Random.Range(0, 2) on ints returns 0 or 1, so each axis flips direction with even odds.
        if(UnityEngine.Random.Range(0, 2) > 0.5)
        {
            xDirection = -1;
        }
        int yDirection = 1; // calculate direction of start velocity (only positive or negative) for y
        if (UnityEngine.Random.Range(0, 2) > 0.5)
        {
            yDirection = -1;
        }
        // The integer Random.Range(2, 5) gives 2, 3 or 4, so each start component is 2 to 4 times
        // startVelocityFactor.
        Vector3 newAngularVelocity = new Vector3(startVelocityFactor * xDirection * UnityEngine.Random.Range(2, 5), startVelocityFactor * yDirection * UnityEngine.Random.Range(2, 5), 0); // random start velocity
        setAngularVelocity(newAngularVelocity);
        
        gameStarted = true;
    }

    /// <summary>
    /// Time must be cleared before PlayButton starts the round, or the timer would still read the
    /// old value and end the new round at once.
    /// </summary>
    public void RestartButton()
    {
        timer.resetTime();
        PlayButton();
        GameOverScore.SetActive(false);
    }

    /// <summary>
    /// Serializable so JsonUtility can write and read the public fields.
    /// </summary>
    [Serializable]
    public class DatabaseElement
    {
        public float secondsPlayed;
        public int objectsStopped;
        public float highscore;
        public float lowscore;
    }
	
}
