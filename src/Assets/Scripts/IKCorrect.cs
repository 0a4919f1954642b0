/*
 * Pushes both feet of the animated character down by 0.5 units with full IK weight. Start turns
 * off the Animator's feet stabilization and logs its foot and pivot settings. OnAnimatorIK reads
 * each foot's IK goal and sets it half a unit lower along world up, and LateUpdate repeats the
 * same offset.
 */
using UnityEngine;

public class IKCorrect : MonoBehaviour {

    private Animator anim;
    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
        anim.stabilizeFeet = false;
        Debug.Log(anim.avatar);
        Debug.Log(anim.feetPivotActive);
        Debug.Log(anim.gravityWeight);
        Debug.Log(anim.pivotPosition);
        Debug.Log(anim.pivotWeight);
        Debug.Log(anim.leftFeetBottomHeight);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Unity calls this during the IK pass of a layer with IK enabled; goals set here shape that
    /// frame's pose.
    /// </summary>
    void OnAnimatorIK(int layer)
    {
        Vector3 leftFootPos = anim.GetIKPosition(AvatarIKGoal.LeftFoot);
        Vector3 rightFootPos = anim.GetIKPosition(AvatarIKGoal.RightFoot);


        Vector3 groundNormal = Vector3.up;
        anim.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootPos + groundNormal * -0.5f);
        anim.SetIKPosition(AvatarIKGoal.RightFoot, rightFootPos + groundNormal * -0.5f);
        anim.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
        anim.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
    }

    void LateUpdate()
    {
        Vector3 leftFootPos = anim.GetIKPosition(AvatarIKGoal.LeftFoot);
        Vector3 rightFootPos = anim.GetIKPosition(AvatarIKGoal.RightFoot);

        Vector3 groundNormal = Vector3.up;

        anim.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootPos + groundNormal * -0.5f);
        anim.SetIKPosition(AvatarIKGoal.RightFoot, rightFootPos + groundNormal * -0.5f);

        anim.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
        anim.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
    }
}
