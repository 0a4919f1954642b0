/*
 * Walks a cutscene character through named waypoints using A* pathfinding. SetPath resolves the
 * names to scene transforms, places the character on the first one and asks the Seeker for a path
 * to the next. onPathComplete stores the result, and Update steers the rigidbody along its points,
 * requesting the leg to the next waypoint whenever a path ends. With no path, the character stands
 * and turns toward the current waypoint's forward direction.
 */
using UnityEngine;
using Pathfinding;

public class CutsceneIA : MonoBehaviour {
	public float moveSpeed = 3f;
    private Transform[] transforms;
    private int index;
    private int size;

    private Animator animator;
    private Seeker seeker;
    private Path currentPath;
    private int currentPathPoint;
    private Vector3 lastPos;

    private void onPathComplete(Path p) 
    {
        if (p.error)
        {
            currentPath = null;
            Debug.Log("Path Finding Error : " + p.errorLog);
        }
        else
        {
            currentPath = p;
        }

        // Point 0 is the start position, so following begins at point 1.
        currentPathPoint = 1;
    }

    private void ComputePath(Vector3 start, Vector3 end)
    {
        // A request made while the Seeker is still busy is dropped, not queued.
        if (seeker.IsDone())
            seeker.StartPath(start, end, onPathComplete);
    }

    void InitPaths()
    {
        index = 0;
        seeker = GetComponent<Seeker>();
    }

    private void Move(Vector3 dir, float speed)
    {
        Vector3 dest = new Vector3(dir.x, 0, dir.z);
        dest = dest.normalized * speed;
        // Keeps the current vertical velocity so gravity still acts; only the flat direction is
        // replaced, normalized and scaled to speed.
        GetComponent<Rigidbody>().velocity = new Vector3(dest.x, GetComponent<Rigidbody>().velocity.y, dest.z);
        if (dest.magnitude > 0)
        {

            Quaternion qTo = Quaternion.LookRotation(dest);
            transform.rotation = Quaternion.Slerp(transform.rotation, qTo, 5 * Time.deltaTime);
        }
    }

	void Awake () {
        InitPaths();
        animator = GetComponentInChildren<Animator>();
	}

    public void SetPath(string[] points)
    {
        transforms = new Transform[points.Length];
        for(int i = 0;i<points.Length;i++)
        {
            // Each name must match a scene object. The character is teleported to the first one
            // and heads for the second, at index 1.
            transforms[i] = GameObject.Find(points[i]).transform;
        }
        size = transforms.Length;
        index = 1;

        transform.position = transforms[0].position;
        Debug.Log("to " + Utils.GetFullName(transforms[index].gameObject));
        ComputePath(transform.position, transforms[index].position);
    }

    private bool IsNearXZ(Vector3 point)
    {
        Vector3 dir = transform.position - point;
        dir = new Vector3(dir.x, 0, dir.z);
        // Height is ignored, so a point counts as reached within 0.1 units horizontally.
        return dir.magnitude < 0.1f;    }

    private void SmoothOrient(Vector3 direction)
    {
        direction = new Vector3(direction.x, 0, direction.z);
        if (direction.magnitude > 0.01f)
        {

            Quaternion qTo = Quaternion.LookRotation(direction);
            GetComponent<Rigidbody>().MoveRotation(Quaternion.Slerp(transform.rotation, qTo, 0.5f));
        }
    }

    void Update()
    {
        if(currentPath == null)
        {
            // Before SetPath, size is 0, so nothing turns. After the last leg, index is size - 1,
            // and the character keeps facing that waypoint's forward.
            if(index < size)
            {
                SmoothOrient(transforms[index].forward);
            }
            animator.SetBool("IsWalking", false);
            return;
        }

        if (currentPathPoint < currentPath.vectorPath.Count)
        {

            Move(currentPath.vectorPath[currentPathPoint] - transform.position, moveSpeed);
            animator.SetBool("IsWalking", true);

            if (IsNearXZ(currentPath.vectorPath[currentPathPoint]))
            {
                currentPathPoint++;
                // While the next leg is being computed, the finished path stays set with its
                // counter past the end. Update does nothing until onPathComplete replaces it.
                if (currentPathPoint >= currentPath.vectorPath.Count)
                {
                    Debug.Log(name + " - Next WayPoint " + currentPathPoint);
                    if (index < size - 1)
                    {
                        index += 1;
                        ComputePath(transform.position, transforms[index].position);

                    }
                    else
                    {
                        currentPath = null;
                    }
                }
            }
        }
    }

	public void SetBool(string boolName) {
		animator.SetBool(boolName, true);
	}

	public void UnsetBool(string boolName) {
		animator.SetBool(boolName, false);
	}

}
