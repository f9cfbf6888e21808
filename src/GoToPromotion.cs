/*
 * Opens a fixed store listing URL through Application.OpenURL.
 */
using UnityEngine;

public class GoToPromotion : MonoBehaviour
{
    public void GoToStore()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.bombgame"); // android specific code
    }
}
