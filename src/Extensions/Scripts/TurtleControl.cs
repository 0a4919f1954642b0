using UnityEngine;

//tortue appelée par la conque : elle porte le héros à la surface de l'eau, dirigée comme lui
//par rapport à la caméra ; "Block" (shift) accélère. Sans cavalier, elle plonge et s'en va.
public class TurtleControl : MonoBehaviour
{
    public float speed = 6f;
    public float fastSpeed = 12f;
    public float acceleration = 2f;
    public float turnSpeed = 3f;

    //place libre demandée autour du héros pour faire venir la tortue
    private static float radius = 1.5f;

    private Vector3 moveDirection = Vector3.zero;
    private float surfaceHeight;
    private bool leaving = false;

    //la tortue peut-elle apparaître ici (sous le héros qui nage) ?
    public static bool IsSpawnable(Vector3 position)
    {
        return !Physics.CheckSphere(position - Vector3.up * 0.45f, radius, Utils.turtleMoveMask);
    }

    //vitesse actuelle (le héros saute de la tortue avec elle)
    public Vector3 GetMoveDirection()
    {
        return moveDirection;
    }

    void Start()
    {
        surfaceHeight = transform.position.y;
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;

        //le héros est descendu : la tortue plonge puis disparaît
        if (GetComponentInChildren<MainCharacterControl>() == null)
        {
            if (!leaving)
            {
                leaving = true;
                Destroy(gameObject, 3f);
            }
            transform.position += (moveDirection - Vector3.up) * dt;
            return;
        }

        Vector3 goal = Vector3.zero;
        if (!MasterManager.playerPause() && Camera.main != null)
        {
            Transform cam = Camera.main.transform;
            Vector3 forward = new Vector3(cam.forward.x, 0f, cam.forward.z).normalized;
            Vector3 right = new Vector3(cam.right.x, 0f, cam.right.z).normalized;
            goal = MasterManager.input.GetAxis("Vertical") * forward + MasterManager.input.GetAxis("Horizontal") * right;
            if (goal.sqrMagnitude > 1f)
            {
                goal.Normalize();
            }
            goal *= MasterManager.input.GetButton("Block") ? fastSpeed : speed;
        }
        moveDirection = Vector3.Lerp(moveDirection, goal, acceleration * dt);

        //obstacles : la tortue glisse le long
        RaycastHit hit;
        if (moveDirection.sqrMagnitude > 0.0001f && Physics.SphereCast(transform.position, radius, moveDirection, out hit, moveDirection.magnitude * dt + 0.1f, Utils.turtleMoveMask))
        {
            moveDirection = Vector3.ProjectOnPlane(moveDirection, hit.normal);
            moveDirection.y = 0f;
        }

        Vector3 position = transform.position + moveDirection * dt;
        position.y = surfaceHeight;
        transform.position = position;

        if (moveDirection.sqrMagnitude > 0.01f)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(moveDirection), turnSpeed * dt);
        }
    }
}
