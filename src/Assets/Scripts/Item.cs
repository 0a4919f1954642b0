[System.Serializable] // Make the structure appear in the editor

/// <summary>
/// Caractéristiques d'un item du héros (voir HeroSaveData.items, indicé par ItemName)
/// </summary>
public struct Item
{
	public float range; //portée
	public int power; //dégâts
	public bool enabled; //débloqué
	public float charge; //temps de charge
	public int ammo; //munitions (-1 : illimitées)
	public string prefab; //prefab du projectile
	public float v0; //vitesse initiale du projectile
}
