using UnityEngine;

// marks an object moving along a line: it is not part of the static level
public class Line : MonoBehaviour
{
}
