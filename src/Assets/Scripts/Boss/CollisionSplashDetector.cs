using UnityEngine;

// Marker: a bone holding the water splash detector (the bosses leave it without rigidbody).
public class CollisionSplashDetector : MonoBehaviour {
}
