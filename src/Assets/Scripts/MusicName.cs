/// <summary>
/// Les mélodies de la flûte ("music" + nom : clé d'inventaire et nom de la musique)
/// </summary>
public enum MusicName
{
	Lia,
	Sleep, //endort les gardes
	Hidden,
	Resonnance,
	Grow, //fait pousser les plantes
	DayNight //fait avancer le temps
}
