/*
 * Moves a shot by hand in FixedUpdate, with no Rigidbody: each step raycasts along its path
 * against a mask chosen by who fired it, passes through the shooter's own colliders, and calls Hit
 * on the first other collider. Hit hands damage to one receiver: a boss, guard, hero, breakable,
 * bomb fruit or coconut. A bomb instead goes to the static Boom, which hits everything in a sphere
 * and starts the camera buzz, a noise for guards and the explosion effect. origin, range and v0
 * must be set before Start runs, because Start copies v0 into velocity.
 */
using UnityEngine;
using System.Collections.Generic;

// An arrow, sling stone, bomb, regen fruit or magnetic arrow in flight.
// It flies straight along v0 for 'range' metres, then gravity bends it down.
// On a hit it hands the damage on to what it touched; a bomb explodes.
public class Projectile : MonoBehaviour {

    public enum ProjectileType {
        Arrow,
        MagneticArrow,
        Fruit,
        Bomb
    }

    /// <summary>
    /// Bomb explodes through Boom; Fruit never damages a guard.
    /// </summary>
    public ProjectileType type = ProjectileType.Arrow;
    // the hero's item it comes from: its power is the damage done by the hero's shots
    public ItemName item = ItemName.Arrow;
    // damage done to the hero when an enemy shot it
    public float damage = 1;
    /// <summary>
    /// Length of the horizontal push sent with the damage: the flight direction is flattened onto
    /// the ground plane, normalized, then scaled by this.
    /// </summary>
    public float impactPower = 5;
    public float lifeTime = 10;

    [HideInInspector] public GameObject origin;
    [HideInInspector] public float range;
    [HideInInspector] public Vector3 v0;

    /// <summary>
    /// Shared by every bomb, since Boom is static.
    /// </summary>
    public static float boomRadius = 4;

    private Vector3 velocity;
    private Vector3 lastPosition;
    /// <summary>
    /// Distance flown so far; gravity starts once it reaches range, e.g. range 20 at 40 m/s bends
    /// after 0.5 s.
    /// </summary>
    private float travelled;
    /// <summary>
    /// Destroy only takes effect at the end of the frame, so this stops further steps and second
    /// hits until then.
    /// </summary>
    private bool hasHit;

    void Start() {
        velocity = v0;
        lastPosition = transform.position;
        if (velocity != Vector3.zero) {
            transform.rotation = Quaternion.LookRotation(velocity);
        }
        Destroy(gameObject, lifeTime);
    }

    bool IsFromPlayer() {
        // A null origin counts as an enemy shot, so enemy damage rules apply.
        return origin != null && Utils.GetPlayer(origin) != null;
    }

    // true if g is the shooter or one of its children
    bool IsPartOfOrigin(GameObject g) {
        if (origin == null) {
            return false;
        }
        Transform t = g.transform;
        while (t != null) {
            if (t.gameObject == origin) {
                return true;
            }
            t = t.parent;
        }
        return false;
    }

    void FixedUpdate() {
        if (hasHit) {
            return;
        }
        float dt = Time.fixedDeltaTime;
        if (travelled >= range) {
            velocity += Physics.gravity * dt;
        }
        Vector3 step = velocity * dt;
        float length = step.magnitude;
        // A zero velocity neither moves the shot nor raycasts.
        if (length <= 0) {
            return;
        }
        Vector3 dir = step / length;
        int mask = IsFromPlayer() ? Utils.projectileTargetMask : Utils.projectileTargetFromGuardMask;

        // the shooter's own colliders are passed through; the ray starts a step back, so that a target that moved
        // onto the projectile since the last step is hit too
        Vector3 start = lastPosition;
        // After a normal step lastPosition is one step behind, so the ray covers two step lengths;
        // on the first step both positions match and it covers one.
        float left = length + Vector3.Distance(lastPosition, transform.position);
        RaycastHit hit;
        while (Physics.Raycast(start, dir, out hit, left, mask)) {
            if (!IsPartOfOrigin(hit.collider.gameObject)) {
                transform.position = hit.point;
                Hit(hit.collider, hit.point);
                return;
            }
            // Restarting 1 cm past the shooter's collider keeps the ray from finding it again;
            // shrinking left ends the loop.
            float passed = hit.distance + 0.01f;
            start += dir * passed;
            left -= passed;
            if (left <= 0) {
                break;
            }
        }

        // Saved before moving, for the next step's backward start.
        lastPosition = transform.position;
        transform.position += step;
        travelled += length;
        transform.rotation = Quaternion.LookRotation(velocity);
    }

    // hands the damage on to what was hit
    void Hit(Collider c, Vector3 point) {
        // Set before anything else, so that FixedUpdate does nothing more in the time left before
        // the deferred Destroy takes effect.
        hasHit = true;
        Destroy(gameObject);

        if (type == ProjectileType.Bomb) {
            // The blast centre is 0.1 m back along the flight direction from the point where the
            // shot stopped.
            Boom(transform.position - velocity.normalized * 0.1f, point);
            return;
        }

        bool fromPlayer = IsFromPlayer();
        // Read from the hero's item table even for enemy shots; it is used only when the hero
        // fired.
        float power = SaveData.hero.items[(int)item].power;
        string originName = name.Replace("(Clone)", string.Empty);
        Vector3 impact = Vector3.ProjectOnPlane(velocity, Vector3.up).normalized * impactPower;

        BossCollision bossCollision = c.GetComponentInParent<BossCollision>();
        BossDamageable boss = c.GetComponentInParent<BossDamageable>();
        GameObject guard = Utils.GetGuard(c.gameObject);
        GameObject player = Utils.GetPlayer(c.gameObject);
        Breakable breakable = c.GetComponentInParent<Breakable>();
        BombFruit bombFruit = c.GetComponentInParent<BombFruit>();
        CoconutGenerator coconut = c.GetComponentInParent<CoconutGenerator>();

        // The else-if chain means one receiver at most, in this order: a BossCollision wins over a
        // BossDamageable, then guard, hero, breakable, bomb fruit, coconut.
        if (bossCollision != null) {
            bossCollision.Damage(c, point, type);
        } else if (boss != null) {
            boss.Damage(c, point, type);
        } else if (guard != null) {
            // Only hero shots hurt guards, and fruits never do.
            if (fromPlayer && type != ProjectileType.Fruit && guard.GetComponent<Ia>() != null) {
                guard.GetComponent<Ia>().SetDamage(power, impact, GetInstanceID(), originName);
            }
        } else if (player != null) {
            // The hero is only hurt by shots that others fired.
            if (!fromPlayer) {
                player.GetComponent<MainCharacterControl>().Damage(damage, impact, GetInstanceID(), originName);
            }
        } else if (breakable != null) {
            breakable.Damage(fromPlayer ? power : damage);
        } else if (bombFruit != null) {
            bombFruit.Explode();
        } else if (coconut != null) {
            coconut.Damage();
        }
    }

    // a bomb explosion at 'position': everything around is hit, 'contact' is the point of impact
    public static void Boom(Vector3 position, Vector3 contact) {
        float power = SaveData.hero.items[(int)ItemName.Bomb].power;
        // Guards, the hero and breakables often have several colliders; this list makes each take
        // the blast once.
        List<Object> done = new List<Object>();

        foreach (Collider c in Physics.OverlapSphere(position, boomRadius)) {
            if (c == null) {
                continue;
            }
            Vector3 impact = Vector3.ProjectOnPlane(c.transform.position - position, Vector3.up).normalized * 5;

            // the bosses look at each collider (SandGuardian opens on "damagebomb")
            BossCollision bossCollision = c.GetComponentInParent<BossCollision>();
            BossDamageable boss = c.GetComponentInParent<BossDamageable>();
            // Boss colliders are not deduplicated: each one in range reports to the boss.
            if (bossCollision != null) {
                bossCollision.Damage(c, contact, ProjectileType.Bomb);
                continue;
            }
            if (boss != null) {
                boss.Damage(c, contact, ProjectileType.Bomb);
                continue;
            }

            GameObject guard = Utils.GetGuard(c.gameObject);
            if (guard != null) {
                if (!done.Contains(guard) && guard.GetComponent<Ia>() != null) {
                    done.Add(guard);
                    guard.GetComponent<Ia>().SetDamage(power, impact, -1, "bomb");
                }
                continue;
            }
            GameObject player = Utils.GetPlayer(c.gameObject);
            if (player != null) {
                if (!done.Contains(player)) {
                    done.Add(player);
                    // The hero always takes 1 from a blast, whatever the bomb's power.
                    player.GetComponent<MainCharacterControl>().Damage(1, impact, -1, "bomb");
                }
                continue;
            }
            // These three checks are not exclusive: a collider under several of them triggers
            // each.
            Breakable breakable = c.GetComponentInParent<Breakable>();
            if (breakable != null && !done.Contains(breakable)) {
                done.Add(breakable);
                breakable.Damage(power);
            }
            BombFruit bombFruit = c.GetComponentInParent<BombFruit>();
            if (bombFruit != null && !done.Contains(bombFruit)) {
                done.Add(bombFruit);
                bombFruit.Explode();
            }
            CoconutGenerator coconut = c.GetComponentInParent<CoconutGenerator>();
            if (coconut != null && !done.Contains(coconut)) {
                done.Add(coconut);
                coconut.Damage();
            }
        }

        if (Camera.main != null) {
            Camera.main.GetComponent<MouseCameraControl>().SetBuzz(0.3f * Utils.PowerFromDistanceToCam(50, position), 0.5f);
        }
        // The radius is set before SoundEcho's Start runs, so guards within 15 m that are neither
        // KO nor alerted come to look.
        GameObject echo = Utils.Instantiate(Resources.Load("Prefabs/Utils/SoundEcho"), position, Quaternion.identity);
        echo.GetComponent<SoundEcho>().radius = 15;
        Utils.Instantiate("Prefabs/Effects/Particles/Explosion/bombExplosion", position, Quaternion.identity);
    }
}
