/*
 * Drives the player along one of two iTween paths, "test1" and "test2", by moving a wrapped path
 * percentage each frame, and a click slides it over to the other path. Update is a three-stage
 * state machine held in the static state field. "begin" waits for a click. The middle stage drains
 * fuel, adjusts speed and calls jalan then pathing. "end" plays the crash or out-of-fuel pop-up
 * sequence. OnTriggerEnter2D ends the run on enemies and cones, spawns fuel at the start line and
 * refills it on pickup, while pathBensin and pathCone keep fuel and cone on different paths.
 */
using UnityEngine;

public class PlayerMoving : MonoBehaviour {


	/// <summary>
	/// Path fraction per second. It is negative, so persenPath falls over time. It starts at
	/// -0.101, speeds up to at most -0.35 while fuel lasts, and rises toward 0 once fuel is empty.
	/// </summary>
	private float kecepatan = -0.101f;


	/// <summary>
	/// Fraction along currentPath, kept in 0 to 1 by wrapping.
	/// </summary>
	private float persenPath;
	private string currentPath =  "test1";

	/// <summary>
	/// True during a lane switch; posChange counts its progress from 0 up to 1.
	/// </summary>
	private bool change;
	private float posChange;

	[SerializeField]
	private Sprite[] popUpSprite;

	[SerializeField]
	private Sprite[] backgrounds;

	/// <summary>
	/// Static, so every instance shares it; holds "begin", "play" or "end".
	/// </summary>
	public static string state;

	[SerializeField]
	private Sprite[] crash;
	[SerializeField]
	private Sprite indicatorFuelSprite;
	[SerializeField]
	private GameObject indicatorFuel;



	[SerializeField]
	private SpriteRenderer background;
	/// <summary>
	/// Offset between matching points of the two paths: a test2 percent plus this value gives the
	/// test1 percent.
	/// </summary>
	[SerializeField]
	private float difLuarDalem;

	[SerializeField]
	private TextMesh textPoint;

	[SerializeField]
	private GameObject popUp;

	[SerializeField]
	private Sprite[] popUpCausingSprite;

	[SerializeField]
	private GameObject popUpCausing;

	[SerializeField]
	private GameObject particle;
	[SerializeField]
	private AudioClip tabrakanSound;

	private int point;

	void Awake(){
		pathBensin = string.Empty;
		pathCone = string.Empty;
		background.sprite = backgrounds[Random.Range(0, backgrounds.Length)];
		state = "begin";

		point = 0;
		bensinValue = 1f;
		// Places the player on "test1" at persenPath 0 before the first frame.
		Vector3 awalPath = iTween.PointOnPath(iTweenPath.GetPath(currentPath), persenPath);
		transform.position = awalPath;
		persenCone = -1;
		// The level picks the high-score and leaderboard keys, and whether releaseCone spawns
		// cones.
		level = PlayerPrefs.GetInt("level", 0);

	}

	[SerializeField]
	private GameObject bensinPrefab;
	[SerializeField]
	private GameObject bensinParam;
	private GameObject bensin;


	private float bensinValue;

	public float persenCone;
	private int level;

	[SerializeField]
	private GameObject conePrefab;
	
	// Update is called once per frame
	void Update () {

		// The click that leaves "begin" never starts a lane switch, because the play branch runs
		// only from the next frame and GetMouseButtonDown is true for one frame.
		if(state == "begin"){
			if(Input.GetMouseButtonDown(0)){

				state = "play";
			}
		}else if(state == "end"){
			// timePopUp starts at 2 when a run ends. Particles pause between 1.7 and 1.5, the
			// cause pop-up shows below 1.5, and only a later click opens the score pop-up.
			timePopUp -= Time.deltaTime;
			if(timePopUp < 1.7f && timePopUp > 1.5f){
				particle.particleSystem.Pause();
			}else if(timePopUp < 1.5f && !popUpCausing.activeSelf){
				popUpCausing.SetActive(true);
			}else if(timePopUp < 1.5f && Input.GetMouseButtonDown(0)){
				if(!particle.particleSystem.isPaused){
					particle.particleSystem.Pause();
				}

				// PlayGame counts finished runs; every second one resets it to 0 and shows an ad.
				int play = PlayerPrefs.GetInt("PlayGame", 0) + 1;
				if(play >= 2){
					play = 0;
					Iklan.ShowIklan();
				}
				PlayerPrefs.SetInt("PlayGame", play);


				popUpCausing.SetActive(false);
				popUp.SetActive(true);
				popUp.audio.Play();
				enabled = false;
			}
		}else{

			// Drain is one third of the speed per second. At -0.101 a full tank lasts about 30 s;
			// at -0.35 it lasts about 8.6 s.
			bensinValue -=  1f / 3 * -kecepatan * Time.deltaTime;

			if(bensinValue <= 0){

				indicatorFuel.GetComponent<Animator>().enabled = false;
				indicatorFuel.GetComponent<SpriteRenderer>().sprite = indicatorFuelSprite;
				bensinValue = 0;
				Vector3 posBensinParam = bensinParam.transform.position;
				// Fuel bar x runs from 0.52 when empty to 2.24 when full.
				posBensinParam.x = 0.52f + 1.72f * bensinValue;
				bensinParam.transform.position = posBensinParam;
				// With no fuel the speed decays toward 0 at 1.5 per second, so from -0.35 the run
				// ends about 0.23 s later.
				kecepatan += 1.5f * Time.deltaTime;
				if(kecepatan >= 0){
					state = "end";
					// Cause sprite 0 means out of fuel; OnTriggerEnter2D uses 1 for an enemy and 2
					// for a cone.
					popUpCausing.GetComponent<SpriteRenderer>().sprite = popUpCausingSprite[0];

					timePopUp = 2;

					if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED){
						SA_Singleton<GooglePlayManager>.instance.SubmitScore("leaderboard" + level, point);
					}

					// A new record shows popUpSprite[1] with only the record text. Otherwise
					// popUpSprite[0] shows the stored high score next to this run's score.
					if(point > PlayerPrefs.GetInt("highscore" + level, 0)){
						PlayerPrefs.SetInt("highscore" + level, point);

						popUp.GetComponent<SpriteRenderer>().sprite = popUpSprite[1];	

						popUp.transform.FindChild("highscore").gameObject.SetActive(false);
						popUp.transform.FindChild("score").gameObject.SetActive(false);
						popUp.transform.FindChild("record").GetComponent<TextMesh>().text =  point.ToString();
					}else{
						popUp.transform.FindChild("highscore").GetComponent<TextMesh>().text =  PlayerPrefs.GetInt("highscore" + level, 0).ToString();
						popUp.transform.FindChild("score").GetComponent<TextMesh>().text = point.ToString();
						popUp.transform.FindChild("record").gameObject.SetActive(false);							
						popUp.GetComponent<SpriteRenderer>().sprite = popUpSprite[0];
					}
					popUp.transform.FindChild("score").GetComponent<TextMesh>().text = point.ToString();
					return;
				}
			}else{				
				Vector3 posBensinParam = bensinParam.transform.position;
				posBensinParam.x = 0.52f + 1.72f * bensinValue;
				bensinParam.transform.position = posBensinParam;

				// The warning animation starts once fuel drops below 0.4, and a refill above 0.4
				// stops it.
				if(indicatorFuel.GetComponent<Animator>().enabled == false && bensinValue < 0.4f){
					indicatorFuel.GetComponent<Animator>().enabled =true;
				}

				// Speeds up by 0.09 per second, so it reaches the -0.35 cap about 2.8 s after
				// starting at -0.101.
				kecepatan -= 0.09f * Time.deltaTime;
				if(kecepatan <= -0.35f){
					kecepatan = -0.35f;
				}
			}

			// jalan moves persenPath only outside a lane switch, and pathing moves it during one,
			// so each frame advances it once.
			jalan();
			pathing();

		}
	}

	private float timePopUp;

		void OnTriggerEnter2D(Collider2D coll) {

		// The state check stops a second collision after a crash from rerunning the end sequence.
		if((coll.gameObject.name == "enemy" || coll.gameObject.name == "cone") && state != "end"){
			audio.clip = tabrakanSound;
			audio.Play();
			Vector3 pos = transform.position;
			pos.z -= 0.5f;

			particle.transform.position = pos;
			particle.particleSystem.Play();
			state = "end";
			indicatorFuel.GetComponent<Animator>().enabled = false;
			GetComponent<SpriteRenderer>().sprite = crash[0];
			if(coll.gameObject.name == "enemy"){
				popUpCausing.GetComponent<SpriteRenderer>().sprite = popUpCausingSprite[1];
	
				coll.GetComponent<SpriteRenderer>().sprite = crash[1];
			}else{
				popUpCausing.GetComponent<SpriteRenderer>().sprite = popUpCausingSprite[2];
			}
			timePopUp = 2;

			if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED){
				SA_Singleton<GooglePlayManager>.instance.SubmitScore("leaderboard" + level, point);
			}

			if(point > PlayerPrefs.GetInt("highscore" + level, 0)){
				PlayerPrefs.SetInt("highscore" + level, point);
				
				popUp.GetComponent<SpriteRenderer>().sprite = popUpSprite[1];	
				
				popUp.transform.FindChild("highscore").gameObject.SetActive(false);
				popUp.transform.FindChild("score").gameObject.SetActive(false);
				popUp.transform.FindChild("record").GetComponent<TextMesh>().text =  point.ToString();
			}else{
				popUp.transform.FindChild("highscore").GetComponent<TextMesh>().text =  PlayerPrefs.GetInt("highscore" + level, 0).ToString();
				popUp.transform.FindChild("score").GetComponent<TextMesh>().text = point.ToString();
				popUp.transform.FindChild("record").gameObject.SetActive(false);							
				popUp.GetComponent<SpriteRenderer>().sprite = popUpSprite[0];
			}
			popUp.transform.FindChild("score").GetComponent<TextMesh>().text = point.ToString();

		}else if(coll.gameObject.name == "GarisStart"){


			// A destroyed pickup compares equal to null in Unity, so only one fuel pickup exists
			// at a time.
			if(bensin == null){

				// Fuel goes on the path without the cone, or on a random path if no cone path is
				// recorded.
				if(pathCone == string.Empty){
				  pathBensin = Random.Range(0,2) == 0 ? "test1" :  "test2";
				}else{
					pathBensin = pathCone == "test2" ? "test1" :  "test2";
				}

				// Spawns at a random point either 0.2–0.35 or 0.7–0.85 along the chosen path.
				Vector3 rndSpawnFuel = iTween.PointOnPath(iTweenPath.GetPath(pathBensin), Random.Range(0,2) == 0 ? Random.Range(0.2f, 0.35f) : Random.Range(0.7f, 0.85f));

				bensin = (GameObject) Instantiate(bensinPrefab, rndSpawnFuel, Quaternion.identity);
				bensin.name = "bensin";
			}
		}else if(coll.gameObject.name == "bensin"){
			audio.PlayOneShot(bensinPrefab.audio.clip);
			// Each pickup adds 0.4, capped at a full tank of 1.
			bensinValue  += 0.4f;
			if(bensinValue > 1){
				bensinValue = 1;
			}

			if(indicatorFuel.GetComponent<Animator>().enabled == true && bensinValue > 0.4f){
				indicatorFuel.GetComponent<Animator>().enabled = false;
				indicatorFuel.GetComponent<SpriteRenderer>().sprite = indicatorFuelSprite;
			}

			// Clearing pathBensin lets releaseCone choose the cone path at random again.
			pathBensin = string.Empty;


			Vector3 posBensinParam = bensinParam.transform.position;
			posBensinParam.x = 0.52f + 1.72f * bensinValue;
			bensinParam.transform.position = posBensinParam;
			Destroy(coll.gameObject);
		}
	}

	void rotating (Vector3 pos1, Vector3 pos2){
		Vector3 posKeBerikutKemarin = pos1 - pos2;

		float cosin = Vector3.Dot(Vector3.right, posKeBerikutKemarin);
		cosin /= Vector3.right.magnitude * posKeBerikutKemarin.magnitude;

		// Acos of the cosine with +x gives 0 to 180 degrees, and the sign of y picks the
		// direction. For example, (0,-1) gives -90.
		float putar = Mathf.Acos(cosin);
		float degree = (putar * 180) / Mathf.PI;
		
		Vector3 putaran = Vector3.zero;

		if(posKeBerikutKemarin.y < 0){
			putaran.z = -degree;
		}else{
			putaran.z = degree;
		}
		
		Quaternion qut = transform.rotation;
		qut.eulerAngles = putaran;
		transform.rotation = qut;
	}

	void jalan(){
		if(change == false){
			// Example: at -0.35 with 0.02 s frames, persenPath drops 0.007, so 0.003 becomes
			// -0.004 and wraps to 0.996.
			float speedJalan = kecepatan * Time.deltaTime;
			persenPath = persenPath + speedJalan;
			if(persenPath > 1){
				persenPath -= 1;
			}else if(persenPath < 0){
				persenPath += 1;
			}
		}
	}

	public string pathCone;
	private string pathBensin;

	void pathing(){

		Vector3 posisiBaru = iTween.PointOnPath(iTweenPath.GetPath(currentPath), persenPath);


		if(change == true){
			float speedJalan = kecepatan * Time.deltaTime;
			float persenPathBaru = persenPath + speedJalan;
			if(persenPathBaru > 1){
				persenPathBaru -= 1;
			}else if(persenPathBaru < 0){
				persenPathBaru += 1;
			}

			// A switch takes about 1/15 s, since posChange gains 15 per second.
			posChange += 15 * Time.deltaTime;


			string pathSebelah = currentPath == "test1" ? "test2" : "test1";
			// Matching percent on the other path: going to test2 subtracts difLuarDalem, going to
			// test1 adds it, then the result wraps into 0 to 1.
			float persenPathBintang = persenPathBaru + (currentPath == "test1" ? -difLuarDalem : difLuarDalem);
			
			persenPathBintang = persenPathBintang < 0 ? persenPathBintang + 1 : persenPathBintang > 1 ? persenPathBintang - 1 : persenPathBintang;




			// On completion the player jumps onto the other path at the matching percent. Its
			// heading comes from this frame's step along the old path.
			if(posChange >= 1){
				Vector3 posisiKemarin = iTween.PointOnPath(iTweenPath.GetPath(currentPath), persenPath);
				Vector3 posisibaruKemarin = iTween.PointOnPath(iTweenPath.GetPath(currentPath), persenPathBaru);						
				currentPath = pathSebelah;
				
				persenPath = persenPathBintang;
				posisiBaru = iTween.PointOnPath(iTweenPath.GetPath(currentPath), persenPath);
				
				rotating(posisibaruKemarin, posisiKemarin);
				
				change = false;
			}else{
				Vector3 posisiPathSebelah = iTween.PointOnPath(iTweenPath.GetPath(pathSebelah), persenPathBintang);
				Vector3 posisiKemaren = iTween.PointOnPath(iTweenPath.GetPath(currentPath), persenPathBaru);	
				Vector3 posisiSeharusnya = iTween.PointOnPath(iTweenPath.GetPath(currentPath), persenPath);	
				
				rotating(posisiKemaren, posisiSeharusnya);
				
				persenPath = persenPathBaru;
				
				// Mid-switch, the position is a linear blend from the current path's point to the
				// other path's matching point, weighted by posChange.
				posisiBaru = posisiKemaren + (posisiPathSebelah - posisiKemaren) * posChange;
			}

		}else{
			// A click only flags the switch; this frame still moves along the current path.
			if(Input.GetMouseButtonDown(0)){
				change = true;
				posChange = 0;
				audio.Play();
			}

			// Heading follows the step from last frame's position to the new one.
			rotating(posisiBaru, transform.position);
		}
		
		transform.position = posisiBaru;
	}

	/// <summary>
	/// Reports progress as a test1 percent on either path. With an offset of 0.1, a test2 value of
	/// 0.95 becomes 1.05 and wraps to 0.05.
	/// </summary>
	public float getPercent(){
		if(currentPath == "test1"){
			return persenPath;
		}

		float persen = persenPath + difLuarDalem;
		persen = persen < 0 ? persen + 1 : persen > 1 ? persen - 1 : persen;
		return persen;
	}

	/// <summary>
	/// Cones appear only on level 1, and any existing cone is removed first, so at most one exists.
	/// </summary>
	public void releaseCone(float persenEnemy){
		if(level != 1){
			return;
		}

		GameObject pinBidak = GameObject.Find("cone");

		if(pinBidak != null){
			Destroy(pinBidak);
		}

		// The cone lands 0.25 to 0.35 below the current percent, which is ahead because the
		// percent falls. For example, 0.1 - 0.3 = -0.2 wraps to 0.8.
		float persenConeBaru = Random.Range(persenPath - 0.25f, persenPath - 0.35f);

		persenConeBaru = persenConeBaru > 1 ? persenConeBaru - 1 : persenConeBaru;
		persenConeBaru = persenConeBaru < 0 ? persenConeBaru + 1 : persenConeBaru;


		// Mirrors the fuel rule: the cone goes on the path opposite a pending fuel pickup, or on a
		// random path.
		if(pathBensin == string.Empty){
			pathCone = Random.Range(0,2) == 0 ? "test1" :  "test2";
		}else{
			pathCone = pathBensin == "test1" ? "test2" :  "test1";
		}

		Vector3 posisi = iTween.PointOnPath(iTweenPath.GetPath(pathCone), persenConeBaru);
		pinBidak = (GameObject) Instantiate(conePrefab, posisi, Quaternion.identity);
		pinBidak.name = "cone";

	}
	/// <summary>
	/// Adds one point and shows the new total; point is the score saved and submitted when a run
	/// ends.
	/// </summary>
	public void addScore(){
		point++;
		textPoint.text = point.ToString();
	}
}
