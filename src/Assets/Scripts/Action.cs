/// <summary>
/// L'action contextuelle du héros (bouton d'action), voir MainCharacterControl.action
/// </summary>
public enum Action
{
	None, //aucune action possible
	OpenChest, //ouvrir un coffre
	OpenDoor, //ouvrir une porte
	OpenSwitch, //actionner un interrupteur
	Save, //sauvegarder
	Speak, //parler à un pnj
	Look, //lire un panneau
	Turtle, //appeler la tortue
	Swim, //quitter la tortue (reprendre la nage)
	LoadLevel, //changer de niveau
	ActivateEnergySource //activer une source d'énergie
}
