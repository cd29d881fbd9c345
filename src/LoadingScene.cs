/*
 * Splash screen that fades in from black, schedules daily reminder notifications, then fades back
 * to black and loads the Home scene.
 */
using UnityEngine;

public class LoadingScene : MonoBehaviour {

    [SerializeField]
    private Texture black;
    private Rect blackRect;
    private float timetrans;
    private float alfa;

	// Use this for initialization
	void Awake () {
        blackRect = new Rect(0, 0, Screen.width+2, Screen.height);
        alfa = 1;
        timetrans = 0;
    }

    void Start()
    {
        SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();

        // Replaces any pending reminders with six, one per day for days 1 to 6; the delay is in
        // seconds, 86400 per day.
        for (int i = 1; i < 7; i++)
        {
            SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification("Try Again!", "Don't Crash Challange You!", i * 24 * 60 * 60);

        }
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// Alpha drops at 1 per second, so the fade-in ends after 1 second. It then holds until 4
    /// seconds, rises again, and loads Home once it passes 1, about 5 seconds in.
    /// </summary>
    void FixedUpdate()
    {
        timetrans += Time.fixedDeltaTime;

        if (timetrans < 2)
        {
            alfa -= Time.fixedDeltaTime;
            if (alfa <= 0)
                alfa = 0;
        }
        else if (timetrans > 4)
        {
            alfa += Time.fixedDeltaTime;
            if (alfa > 1)
            {
                Application.LoadLevel("Home");
            }

        }

    }

    void OnGUI()
    {
        Color newTemp=GUI.color;
        newTemp.a = alfa;
        GUI.color = newTemp;
        GUI.DrawTexture(blackRect, black);
        // Restores full opacity so GUI drawn after this is not faded.
        newTemp.a = 1;
        GUI.color = newTemp;
    }
}
