/*
 * Turns toward the player and fires an arrow or bomb projectile at them every attackPeriod
 * seconds. The attack timer is pushed ahead outside active play or during a cutscene, and reset
 * while the player is out of range or too far below. Otherwise the block slerps toward the player
 * and fires once the period has elapsed and a raycast reaches the player.
 */
using UnityEngine;

public class ArrowBlock : MonoBehaviour {

    public float radius = 10;
    public GameObject impact;

    public float attackPeriod = 2;
    private GameObject player;

    private float lastAttackTime;
    public Projectile.ProjectileType type = Projectile.ProjectileType.Arrow;

    private Animation anim;
    private float lastAnimStart=0;
    private float animLength;

    void Start() {
        player = GameObject.FindGameObjectWithTag("Player");
        // Backdated by one period so a first shot is possible straight away.
        lastAttackTime = Time.time - attackPeriod;
    }

    bool IsPlayerShootable() {
        RaycastHit hit;
        Vector3 start = transform.position+ 0.5f*Vector3.up;
        Vector3 dir = player.transform.position - start;
        dir.Normalize();
        // Counts only if the first mask hit within radius is on the player layer, so obstacles
        // block shots.
        bool found = Physics.Raycast(start, dir, out hit, radius, Utils.iaShootMask);

        return found && hit.collider.gameObject.layer == Utils.playerLayerNumber;
    }

	
	void FixedUpdate () {
        if (!player) {
            player = GameObject.FindGameObjectWithTag("Player");
        }
        if (!player) {
            return;
        }

        if (GameManager.GetGameState() != GameManager.GameState.Game
             || GameManager.GetInGameState() != GameManager.InGameState.Play || CutSceneManager.Get().IsPlaying()) {
            // After play resumes, the first shot waits attackPeriod plus two seconds.
            lastAttackTime = Time.time + 2;
            return;
        }

        Vector3 dir = player.transform.position - transform.position;
        Vector3 cleanDir = new Vector3(dir.x, 0, dir.z);
        float distance = dir.magnitude;

        cleanDir.Normalize();

        bool inDistance = distance <= radius;
        // The player may be at most 1.61 units below the block; any height above passes.
        bool upTop = player.transform.position.y >= transform.position.y - 1.61f;

        if (!inDistance || !upTop) {
            lastAttackTime = Time.time;
            return;
        }
        Quaternion targetRotation = Quaternion.LookRotation(cleanDir);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 0.15f);
        
        if ((Time.time) > lastAttackTime + attackPeriod && IsPlayerShootable()) {
            Debug.Log("Shooot at " + Time.time);
            GameObject arrow;
            if (type == Projectile.ProjectileType.Arrow) {
                arrow = Utils.Instantiate("Prefabs/Items/arrowRoot", transform.position + 0.5f*Vector3.up, transform.rotation);
            } else {
                arrow = Utils.Instantiate("Prefabs/Items/bomb", transform.position + 0.5f * Vector3.up, transform.rotation);
            }
            Projectile cp = arrow.GetComponent<Projectile>();
            cp.range = 10;
            cp.origin = gameObject;
            // Uses the partly turned facing, not the exact player direction, since rotation closes
            // only 15% of the gap per step.
            cp.v0 = 30 * transform.forward;
            lastAttackTime = Time.time;
            
        }
	}
}
