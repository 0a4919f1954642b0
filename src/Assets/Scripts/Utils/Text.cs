using UnityEngine;

/// <summary>
/// Un panneau lisible (tag Lookable sur l'enfant que le joueur touche)
/// </summary>
public class Text : MonoBehaviour
{
	public string dialogKey = System.String.Empty; //clé du dialogue affiché quand on lit
	public string prerequisiteDialogKey = System.String.Empty; //une fois ce dialogue dit, on regarde de plus près

	/// <summary>
	/// Lire le panneau : son dialogue est joué
	/// </summary>
	public void Look ()
	{
		MasterManager.dialogPlayer.Play (dialogKey);
	}
}
