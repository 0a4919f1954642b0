// Stand-in for Unity's CollisionFlags: where a CharacterController.Move touched something (plain C#, not Unity's code).
namespace UnityEngine
{
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}
}
