using UnityEngine;

/// <summary>
/// The attribute applies to ControlSaveData below; the blank line and doc comment in between do not
/// detach it.
/// </summary>
[System.Serializable] // Make the structure appear in the editor

/// <summary>
/// La classe qui sauvegarde les boutons raccourcis choisi par le joueur.
/// </summary>
public class ControlSaveData
{
	public ItemName primary; //item associé au bouton du milieu
	public ItemName secondary; //item associé au bouton droit
	public ItemName tertiary; //item associé au bouton du gauche
	public MusicName music;
	
	/// <summary>
	/// initialise les controles... la musique était prévue aussi mais pas utilisé
	/// </summary>
	public ControlSaveData ()
	{
		// Every shortcut starts unassigned.
		primary = ItemName.None;
		secondary = ItemName.None;
		tertiary = ItemName.None;
		
		music = MusicName.Lia;
	}
}
