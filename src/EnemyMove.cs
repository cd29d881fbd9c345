/*
 * Moves an enemy around one of two looping iTween paths, test1 and test2, using a progress value
 * in [0,1], and turns it to face the way it is moving. Enemies are linked through nextEnemy and
 * prevEnemy. The enemy with no next neighbour steers by its previous one, the enemy with no
 * previous neighbour steers by its next one, and an enemy with both copies its next neighbour's
 * choice. Each pass through a trigger named changestate picks an action: keep going, switch path
 * over a 0.1 stretch, or open or close the gap to a neighbour. FixedUpdate carries the action out
 * and scores for the player when the enemy comes within 0.05 of the player's progress.
 */
using UnityEngine;

public class EnemyMove : MonoBehaviour {

    [SerializeField]
    private PlayerMoving player;
    [SerializeField]
    private EnemyMove nextEnemy=null;
    [SerializeField]
    private EnemyMove prevEnemy=null;

    /// <summary>
    /// kecepatan is progress per second along the path; it rises by percepatan each second and is
    /// capped at maxKecepatan.
    /// </summary>
    [SerializeField]
    private float kecepatan,percepatan,maxKecepatan;
    [SerializeField]
    private float pathPercent;
    /// <summary>
    /// Progress offset between matching spots on test1 and test2; it is added when moving from
    /// test1 to test2 and subtracted when going back.
    /// </summary>
    [SerializeField]
    private float pathDistPercent;
    [SerializeField]
    private string pathName;

    /// <summary>
    /// True while this enemy has opened a gap to its neighbour that has not been closed yet; it
    /// limits which actions the random choice may pick.
    /// </summary>
    private bool separation;
    private int action; //0->normal,  1-> move2path, 2-> nextSeparation, 3-> prevSeparation
    /// <summary>
    /// Last action picked by OnTriggerEnter2D; unlike action, it is not reset when the move
    /// finishes, so followers can still read it.
    /// </summary>
    private int actionChoosen;

    /// <summary>
    /// Progress at which a path switch begins; the blend toward the other path is measured from
    /// here.
    /// </summary>
    private float percentBoundChangePath;

    /// <summary>
    /// Number of changestate passes this enemy has chosen an action for; the first 20 use the
    /// scripted sequences.
    /// </summary>
    private int count;

	// Use this for initialization
	void Awake () {

    }

    void Start()
    {
        action = 0;
        separation = false;

        // Places the enemy at its configured starting progress but keeps its own z, so its draw
        // depth is unchanged.
        Vector3 pos = iTween.PointOnPath(iTweenPath.GetPath(pathName),pathPercent);
        pos.z = transform.position.z;
        transform.position = pos;

        count = 0;
    }
	
	// Update is called once per frame
	void FixedUpdate () {

       

        // Nothing moves unless the player's static state is play.
        if (PlayerMoving.state != "play")
            return;

        kecepatan += percepatan * Time.deltaTime;
        if (kecepatan > maxKecepatan)
            kecepatan = maxKecepatan;

        // The wrap keeps progress on the loop: 1.03 becomes 0.03 and -0.02 becomes 0.98.
        pathPercent += kecepatan * Time.deltaTime;
        if (pathPercent > 1)
            pathPercent--;
        else if (pathPercent < 0)
            pathPercent++;

        Vector3 nextPos=Vector3.zero;

        // Enemy with no next neighbour; its gap actions are measured against prevEnemy.
        if (nextEnemy == null)
        {
            // An action of -1 means this pass has already scored; the enemy moves exactly as with
            // 0.
            if (action == 0 || action == -1)
            {
                nextPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);

            }
            else if (action == 1)
            {
                string path = (pathName == "test1") ? "test2" : "test1";
                float newPathPercent = pathPercent + ((pathName=="test2")?-pathDistPercent:pathDistPercent) ; 


                Vector3 lastPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);
                Vector3 nextPath = iTween.PointOnPath(iTweenPath.GetPath(path), newPathPercent);

                // dist is how far the enemy has gone past the start point, wrapped across the
                // seam. With a start of 0.95 and progress now 0.02, dist is -0.93, then 0.07, so
                // the blend is 70% done. A negative value is clamped to 0, so an enemy still
                // behind the start point stays on its own path.
                float dist = pathPercent - percentBoundChangePath;
                dist = (dist < -0.5f) ? dist + 1 : dist;
                dist = (dist < 0) ? 0 : dist;

                // The switch completes after 0.1 of progress; progress and path name then hand
                // over to the target path and action returns to 0.
                float percentMoving = dist / 0.1f;
                if (percentMoving >= 1)
                {
                    percentMoving = 1;
                    pathPercent = newPathPercent;
                    pathName = path;
                    action = 0;
                }
                nextPos = lastPos + ( nextPath-lastPos) * percentMoving;
            }
            else if (action == 2)
            {
                // Extra forward step on top of the normal advance, so while opening the gap this
                // enemy runs 25% faster than kecepatan.
                pathPercent += kecepatan * 0.25f * Time.deltaTime;
                

                // Gap ahead of prevEnemy, wrapped into [0,1). Once it passes 0.12 the enemy is
                // pulled back to exactly 0.12; a gap of 0.125 removes 0.005. separation stays
                // true, so a later action 3 can close the gap.
                float distPath=pathPercent-prevEnemy.pathPercent;
                distPath=(distPath < 0)?distPath+1:distPath;

                if(distPath >0.12f)
                {
                    pathPercent = pathPercent - (distPath - 0.12f);
      
                    action = 0;
                }


                nextPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);
            }
            else if (action == 3)
            {
                // Backward step, so the net speed is 75% of kecepatan and the gap shrinks. Below
                // 0.05 the gap is pushed back up to 0.05 and separation ends.
                pathPercent -= kecepatan * 0.25f * Time.deltaTime;

                float distPath = pathPercent - prevEnemy.pathPercent;
                distPath = (distPath < 0) ? distPath + 1 : distPath;

                if (distPath < 0.05f)
                {
                    pathPercent = pathPercent + (0.05f - distPath);

                    action = 0;
                    separation = false;
                }
               
                nextPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);
            }
            
            
            // Distance to the player in the player's frame. On test2 the percent is shifted by
            // pathDistPercent and wrapped into [0,1] before comparing. The distance is taken the
            // short way round the loop, so a pass across the 0/1 seam counts too.
            float dir = (pathName == "test1") ? Mathf.Abs(player.getPercent() - pathPercent) : Mathf.Abs(player.getPercent() - (pathPercent+pathDistPercent>=0?(pathPercent+pathDistPercent>1?pathPercent+pathDistPercent-1:pathPercent+pathDistPercent):pathPercent+pathDistPercent+1));
            // For example, a raw difference of 0.97 becomes 0.03, which falls inside the 0.05
            // scoring window.
            dir = (dir > 0.5f) ? 1 - dir : dir;

            if (dir > 0.45f && dir < 0.55f && action == -1)
            {

            }
            else if ((dir < 0.05f) && action == 0)
            {
                    // Scores once per pass: setting action to -1 blocks this branch until the next
                    // changestate trigger picks a new action. Only this enemy, the one with no
                    // next neighbour, also calls releaseCone with its progress.
                    player.addScore();
                    action = -1;

                    player.releaseCone(pathPercent);
                
            }
        }
        else if (prevEnemy == null)
        {
            if (action == 0 || action == -1)
            {
                nextPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);

            }
            else if (action == 1)
            {
                string path = (pathName == "test1") ? "test2" : "test1";

                float newPathPercent = pathPercent + ((pathName == "test2") ? -pathDistPercent : pathDistPercent); 

                Vector3 lastPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);
                Vector3 nextPath = iTween.PointOnPath(iTweenPath.GetPath(path), newPathPercent);

                float dist = pathPercent - percentBoundChangePath;
                dist = (dist < -0.5f) ? dist + 1 : dist;
                dist = (dist < 0) ? 0 : dist;

                float percentMoving = dist / 0.1f;
                if (percentMoving >= 1)
                {
                    percentMoving = 1;
                    pathPercent = newPathPercent;
                    pathName = path;
                    action = 0;
                }
                nextPos = lastPos + (nextPath - lastPos) * percentMoving;
            }
            else if (action == 2)
            {
                // Moves toward nextEnemy, with the gap taken as nextEnemy's progress minus this
                // one's, wrapped. When the gap drops under 0.05, the enemy is pushed back so the
                // gap is 0.05, and separation ends.
                pathPercent += kecepatan * 0.25f * Time.deltaTime;

                float distPath = nextEnemy.pathPercent - pathPercent;
                distPath = (distPath < 0) ? distPath + 1 : distPath;

                if (distPath < 0.05f)
                {
                    pathPercent = pathPercent - (0.05f - distPath);
                    
                    action = 0;
                    separation = false;
                }
                

                nextPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);
            }
            else if (action == 3)
            {
                // Backs off from nextEnemy. Once the gap exceeds 0.12, progress moves forward by
                // the excess, leaving a gap of exactly 0.12.
                pathPercent -= kecepatan * 0.25f * Time.deltaTime;

                float distPath = nextEnemy.pathPercent - pathPercent;
                distPath = (distPath < 0) ? distPath + 1 : distPath;

                if (distPath > 0.12f)
                {
                    pathPercent = pathPercent - (0.12f - distPath);

                    action = 0;

                }


                nextPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);
            }
                        
            float dir = (pathName == "test1") ? Mathf.Abs(player.getPercent() - pathPercent) : Mathf.Abs(player.getPercent() - (pathPercent + pathDistPercent >= 0 ? (pathPercent + pathDistPercent > 1 ? pathPercent + pathDistPercent - 1 : pathPercent + pathDistPercent) : pathPercent + pathDistPercent + 1));
            dir = (dir > 0.5f) ? 1 - dir : dir;

            if (dir > 0.45f && dir < 0.55f && action == -1)
            {

            }
            else if ((dir < 0.05f) && action == 0)
            {
                // Scores the same way but releases no cone.
                player.addScore();
                action = -1;
                
            }
        }
        else
        {
            
            if (action == 0 || action == -1)
            {
                nextPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);

            }
            else if (action == 1)
            {
                string path = (pathName == "test1") ? "test2" : "test1";
                float newPathPercent = pathPercent + ((pathName == "test2") ? -pathDistPercent : pathDistPercent);
                

                Vector3 lastPos = iTween.PointOnPath(iTweenPath.GetPath(pathName), pathPercent);
                Vector3 nextPath = iTween.PointOnPath(iTweenPath.GetPath(path), newPathPercent);

                float dist = pathPercent - percentBoundChangePath;
                dist = (dist < -0.5f) ? dist + 1 : dist;
                dist = (dist < 0) ? 0 : dist;

                float percentMoving = dist / 0.1f;
                if (percentMoving >= 1)
                {
                    percentMoving = 1;
                    pathPercent = newPathPercent;
                    pathName = path;
                    action = 0;
                }
                nextPos = lastPos + (nextPath - lastPos) * percentMoving;
            }

            

            
            

            float dir = (pathName == "test1") ? Mathf.Abs(player.getPercent() - pathPercent) : Mathf.Abs(player.getPercent() - (pathPercent + pathDistPercent >= 0 ? (pathPercent + pathDistPercent > 1 ? pathPercent + pathDistPercent - 1 : pathPercent + pathDistPercent) : pathPercent + pathDistPercent + 1));
            dir = (dir > 0.5f) ? 1 - dir : dir;

            if (dir > 0.45f && dir < 0.55f && action == -1)
            {

            }
            else if((dir < 0.05f) && action == 0)
            {
                player.addScore();
              
                action = -1;

                

            }

            

            

            

        }

        // Keeps the enemy's own z so only x and y change.
        nextPos.z = transform.position.z;

        Vector3 direction = nextPos - transform.position;

        // Heading is the angle between +x and this frame's step. acos gives 0 to 180 degrees, and
        // the sign comes from the step's y, so a step straight down gives -90.
        float cosine = Vector3.Dot(Vector3.right, direction);
        cosine /= Vector3.right.magnitude * direction.magnitude;
        float hasil = Mathf.Acos(cosine);

        float degree = hasil * 180 / Mathf.PI;

        Vector3 angles = Vector3.zero;
        if (direction.y < 0)
            angles.z = -degree;
        else
            angles.z = degree;

        Quaternion q = transform.rotation;
        q.eulerAngles = angles;
        transform.rotation = q;


        transform.position = nextPos;
        

    }

    /// <summary>
    /// Actions are chosen here, once per pass through the changestate trigger; FixedUpdate then
    /// carries them out frame by frame.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.name == "changestate")
        {
            if (nextEnemy == null)
            {
                if (count < 20)
                {
                    choosing1();
                }
                else
                {
                    // After 20 scripted passes the choice is random. Random.Range with int bounds
                    // excludes the upper bound, so each entry is equally likely. Closing the gap
                    // (3) is offered only when separated and on prevEnemy's path, and opening it
                    // (2) only when not separated.
                    int[] choices;
                    if (separation)
                    {
                        if (pathName == prevEnemy.pathName)
                        {
                            choices = new int[] { 0, 1, 3 };
                        }
                        else
                        {
                            choices = new int[] { 0, 1 };
                        }
                    }
                    else
                    {
                        choices = new int[] { 0, 1, 2 };
                    }
                    action = choices[Random.Range(0, choices.Length)];
                }

                // Action 1 records where the switch starts, and action 2 marks the gap as open.
                if (action == 1)
                    percentBoundChangePath = pathPercent;
                else if (action == 2)
                    separation = true;

                actionChoosen = action;

                // Only the two end enemies count passes; the middle enemy keeps no count.
                count++;


            }
            else if (prevEnemy == null)
            {

                if (count < 20)
                {
                    choosing3();
                }
                else
                {

                    int[] choices;
                    if (separation)
                    {
                        if (pathName == nextEnemy.pathName)
                        {
                            choices = new int[] { 0, 1, 2 };
                        }
                        else
                        {
                            choices = new int[] { 0, 1 };
                        }
                    }
                    else
                    {
                        // When not separated, the enemy follows nextEnemy's latest choice, so the
                        // result depends on which trigger fired first. If that choice was 0, it
                        // may instead back off (3), at even odds.
                        if (nextEnemy.actionChoosen == 0)
                        {
                            choices = new int[] { 3, nextEnemy.actionChoosen };
                        }
                        else
                        {
                            choices = new int[] { nextEnemy.actionChoosen };
                        }
                    }
                    action = choices[Random.Range(0, choices.Length)];
                }

                // When separated, the switch starts here. Otherwise it starts from nextEnemy's
                // progress; this enemy is behind, so its clamped dist stays 0 until it reaches
                // that spot, and both enemies switch at the same place.
                if (action == 1)
                {
                    if (separation)
                        percentBoundChangePath = pathPercent;
                    else
                        percentBoundChangePath = nextEnemy.pathPercent;
                    
                }
                else if (action == 3)
                {
                    separation = true;

                }

                actionChoosen = action;

                count++;

            }
            else
            {
                // The middle enemy picks nothing of its own. It keeps going while nextEnemy is
                // separated, and otherwise copies nextEnemy's choice and switch start point.
                if (nextEnemy.separation)
                    action = 0;
                else
                    action = nextEnemy.actionChoosen;

                if (action == 1)
                {
                    percentBoundChangePath = nextEnemy.percentBoundChangePath;
                }

                actionChoosen = action;


            }
        }
    }

    /// <summary>
    /// Scripted sequence for the enemy with no next neighbour, by pass count: switch at 1, 2, 6, 7,
    /// 17 and 18; open the gap at 3, 5, 15 and 16; close it at 4, 8 and 21; otherwise keep going.
    /// </summary>
    void choosing1()
    {
        if ((count >= 1 && count <= 2) || (count == 6 || count == 7 || count == 17 || count == 18))
            action = 1;
        else if (count == 3 || count == 5 || count == 15 || count == 16)
            action = 2;
        else if (count == 4 || count == 8 || count == 21)
            action = 3;
        else
            action = 0;
    }

    /// <summary>
    /// Scripted sequence for the enemy with no previous neighbour: switch at 1, 2, 12, 13, 17 and
    /// 18; back off at 9, 11, 15 and 16; close up at 10, 14 and 21; otherwise keep going.
    /// </summary>
    void choosing3()
    {
        if ((count >= 1 && count <= 2) || (count == 12 || count == 13 || count == 17 || count == 18))
            action = 1;
        else if (count == 9 || count == 11||count==15||count==16)
            action = 3;
        else if (count == 10 || count == 14||count==21)
            action = 2;
        else
            action = 0;
    }

}
