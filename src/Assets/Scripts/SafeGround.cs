using UnityEngine;

/// <summary>
/// Génère une plateforme pour quand le joueur plonge (le fait remonter à la surface). Utilisé pour gérer le comportement de la remontée.
/// </summary>
public class SafeGround : MonoBehaviour
{
	/// <summary>
	/// Counts the non-breakable BreakingGround triggers currently overlapped; safe while at least
	/// one remains.
	/// </summary>
	public int nbSafeGround;
	
	/// <summary>
	/// Is the player safe (on a SafeGround)
	/// </summary>
	public bool IsSafe ()
	{
		return nbSafeGround > 0;
	}

	//quand on est 'safe' (dans l'eau)
	void OnTriggerEnter (Collider c)
	{
		//on ne doit pas compter les plateformes sur lesquelles on marche...
		BreakingGround bg = c.GetComponent<BreakingGround> ();
		if( bg != null && !bg.isBreakable ) {
			nbSafeGround ++;
		}
	}
	
	void OnTriggerExit (Collider c)
	{
		BreakingGround bg = c.GetComponent<BreakingGround> ();
		if( bg != null && !bg.isBreakable ) {
			nbSafeGround --;
		}
		// An exit without a matching enter would push the count below zero; it is held at 0.
		if( nbSafeGround < 0 ) {
			nbSafeGround = 0;
		}
	}
}
