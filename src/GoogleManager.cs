using UnityEngine;

public class GoogleManager : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Connects to Play Games on scene start only when not already connected.
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
            SA_Singleton<GooglePlayConnection>.instance.connect();

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
