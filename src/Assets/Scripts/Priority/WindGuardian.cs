/*
 * Drives the wind guardian boss, whose spine movement is handled by SpinalBoss. Awake builds the
 * skeleton map and spines, adds kinematic colliders to its first bones and starts a slowed flying
 * animation. Each FixedUpdate moves and copies the skeleton, occasionally retargets, bakes the
 * skinned mesh for particles and spawns lightning at fixed frame intervals. Fruit hits on the
 * collider named damage cost one of three lives, each bursting dark trails. The third hit turns it
 * Happy, sets the material's _TattooPower to 0 and ends further damage.
 */
using UnityEngine;

using System.Collections;

public class WindGuardian : BossDamageable {

    private enum State {
        Happy,
        Ill
    }

    private SpinalBoss spinalBoss;
    private SkinnedMeshRenderer sr;
    private SkinnedMeshRenderer srLowPo;
    private Animation anim;
    private ParticleSystem ps;
    private int spineNb;
    public float radius = 30;
    private int life = 3;
    /// <summary>
    /// Starts Ill, and only Ill takes damage; Happy is final because nothing sets Ill again.
    /// </summary>
    private State state = State.Ill;
    public Mesh particleAnimatedMesh;
    
    
    void Awake() {
        spinalBoss = GetComponent<SpinalBoss>();
        spinalBoss.CreateSkeletonMap(transform.Find("windGuardian/Armature/root"),
                                     transform.Find("windGuardianSkeleton/Armature/root"));
        spinalBoss.InitSpines("windGuardian","Bone_");

        CreateRigidbodies(transform.Find("windGuardian/Armature/root"));

        spinalBoss.InitPosition();
        spinalBoss.ResizeSkinnedMeshBounds();
        spinalBoss.PickTarget(0,radius);

        sr = GetComponentInChildren<SkinnedMeshRenderer>();

        anim = transform.Find("windGuardianSkeleton").gameObject.GetComponentInChildren<Animation>();
        anim["windGuardian_001_fly_1_40"].speed = 0.5f;
        anim.CrossFade("windGuardian_001_fly_1_40",2);
        ps = GetComponentInChildren<ParticleSystem>();
    }

    // Add kinematic rigidbodies and boss collision to the first bones
    void CreateRigidbodies(Transform t) {
        // spineNb is never reset, so counting follows the depth-first visit order. The root is 1,
        // and the transforms numbered 2 to 10 get the rigidbody and BossCollision. Transforms with
        // a ParticleSystem or CollisionSplashDetector are skipped but still use up a count.
        spineNb++;
        if (t.GetComponent<ParticleSystem>() != null ||
            t.GetComponent<CollisionSplashDetector>() != null) {
        }
        else if (spineNb > 0 && spineNb < 11) {
            Rigidbody r = t.gameObject.AddComponent<Rigidbody>();
            // Kinematic, so the bodies follow the bones instead of being moved by physics.
            r.isKinematic = true;
            t.gameObject.AddComponent<BossCollision>();
        }

        foreach(Transform child in t) {
            CreateRigidbodies(child);
        }
    }

    void FixedUpdate() {
        spinalBoss.MainMove();
        spinalBoss.SubMove();
        spinalBoss.CopySkeletonTransforms();
        spinalBoss.ApplyBoneMovement();

        float period = 5.0f;
        float rand = Random.Range(0.0f,1.0f);
        // In FixedUpdate, deltaTime is the fixed step. With a 0.02 step the chance is 0.004 per
        // step, about one retarget every 5 seconds.
        if (rand < Time.deltaTime / period) {
            float towardsPlayer = 0;
            // The first argument is 0 at full life or once Happy, 0.6 at life 2 and 0.9 at life 1.
            if (state != State.Happy) {
                if (life == 2) {
                    towardsPlayer = 0.6f;
                }
                if (life == 1) {
                    towardsPlayer = 0.9f;
                }
            }
            spinalBoss.PickTarget(towardsPlayer, radius);
        }

        // Copies the current skinned pose into particleAnimatedMesh on each step.
        sr.BakeMesh(particleAnimatedMesh);

        float range = 200;

        if (Time.frameCount % 20 == 0) {
            // Sky bolt: it starts between 200 and 400 up and ends anywhere from 0 to 400 up, both
            // within 200 horizontally.
            CreateLightning(new Vector3(Random.Range(-range,range), Random.Range(range,2.0f*range), Random.Range(-range,range)),
                            new Vector3(Random.Range(-range,range),Random.Range(0,2.0f*range),Random.Range(-range,range)));
        }

        if (Time.frameCount % 29 == 0) {
            // Builds names like Bone_007, Bone_007_l or Bone_007_r from index 0 to 15, padded to
            // three digits. Side 0 adds no suffix, 1 adds _l and 2 adds _r. If the bone is
            // missing, the bolt is skipped.
            string boneName = "Bone_" + Random.Range(0,16).ToString("D3");
            int side = Random.Range(0,3);
            if (side == 1) {
                boneName += "_l";
            }
            else if (side == 2) {
                boneName += "_r";
            }

            Transform seed = Utils.FindTransform(transform.Find("windGuardian/Armature/root"), 
                                                boneName);
            if (seed != null) {
                CreateLightning(seed.position,new Vector3(Random.Range(-range,range),Random.Range(0,2.0f*range),Random.Range(-range,range)));
            }
        }

        // Bolt between two random bones, both of which must exist.
        if (Time.frameCount % 37 == 0) {
            string boneNameStart = "Bone_" + Random.Range(0,16).ToString("D3");
            int side = Random.Range(0,3);
            if (side == 1) {
                boneNameStart += "_l";
            }
            else if (side == 2) {
                boneNameStart += "_r";
            }
            Transform start = Utils.FindTransform(transform.Find("windGuardian/Armature/root"), 
                                                boneNameStart);

            if (start != null) {
                string boneNameEnd = "Bone_" + Random.Range(0,16).ToString("D3");
                int endSide = Random.Range(0,3);
                if (endSide == 1) {
                    boneNameEnd += "_l";
                }
                else if (endSide == 2) {
                    boneNameEnd += "_r";
                }

                Transform end = Utils.FindTransform(transform.Find("windGuardian/Armature/root"), 
                                                boneNameEnd);
                if (end != null) {
                    CreateLightning(start.position, end.position);
                }
            }
        }

        if (Time.frameCount % 92 == 0) {
            CreateLightningPreSpark();
        }
    }

    IEnumerator CreateLightningWithPreSparkCoroutine() {
        float range = 5;
        // Spread around the player is 100 at life 3 or 0, 20 at life 2 and 5 at life 1, so sparks
        // land closer as the boss weakens.
        if (life == 2) {
            range = 20;
        }

        if (life == 3 || life == 0) {
            range = 100;
        }

        Vector3 rand = Random.insideUnitSphere * range;
        Vector3 p1 = MasterManager.player.transform.position + 0.5f * Vector3.up + rand;
        GameObject go = Utils.Instantiate("Prefabs/Effects/Particles/thunderSpark", p1, Quaternion.identity);
        // The spark marks the spot for 2 seconds. Then a bolt from 400 to 600 up strikes the same
        // point p1, even if the player has moved.
        yield return new WaitForSeconds(2);
        float thunder_range = 200;
        CreateLightning(new Vector3(Random.Range(-thunder_range,thunder_range), 
                                        200+Random.Range(thunder_range,2.0f*thunder_range), 
                                        Random.Range(-thunder_range,thunder_range)),
                                        p1);

    }
    void CreateLightningPreSpark() {
        StartCoroutine(CreateLightningWithPreSparkCoroutine());
    }

    void CreateLightning(Vector3 p1, Vector3 p2) {
        GameObject go = Utils.Instantiate("Prefabs/Effects/lightning");
        go.GetComponent<Lightning>().SetEnds(p1,p2);
    }

    public override void Damage(Collider c, Vector3 position, Projectile.ProjectileType p) {
        Debug.Log("Wind Guardian Damage ! ");
        if (state == State.Happy) {
            return;
        }

        // Only fruit projectiles hitting the collider named damage count; other hits only log.
        if (c.name == "damage" && p == Projectile.ProjectileType.Fruit) {
            life--;
            Debug.Log("Life " + life);
            int number = 20;
            // The last hit sprays 50 trails instead of 20.
            if (life == 0) {
                number = 50;
            }
            for(int i = 0; i<number; i++) {
                GameObject breath = Utils.Instantiate("Prefabs/Effects/darkTrail", 
                                                      position, 
                                                      Random.rotationUniform);
                breath.GetComponent<DarkTrail>().scale = 2;
            }

            if (life == 0) {
                state = State.Happy;
                sr.material.SetFloat("_TattooPower", 0);

                spinalBoss.PickTarget(0,radius);
            }
        }
    }
}
