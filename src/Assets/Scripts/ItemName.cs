/// <summary>
/// Les items du héros : chaque nom est l'indice de l'item dans HeroSaveData.items
/// </summary>
public enum ItemName
{
	None, //pas d'item (emplacement libre)
	Bo, //bâton
	Arrow, //arc et flèches
	Stones, //lance-pierre
	Grapple, //grappin
	Bomb, //bombes
	RegenFruit, //fruits de régénération
	Flute, //flûte
	MagneticArrow, //arc magnétique
	Apple, //pommes
	ConchShell, //conque (appelle la tortue)
	MagneticGauntlet, //gant magnétique (escalade, parade)
	Fins, //palmes (nage)
	Count, //nombre d'items

	//autres noms des mêmes items
	Shovel = None,
	ClimbingGauntlet = MagneticGauntlet,
	Gauntlet = MagneticGauntlet,
	Hat = Fins,
	Turtle = ConchShell,
	Arrows = Arrow,
	Bombs = Bomb,
	RegenFruits = RegenFruit,
	MagneticArrows = MagneticArrow
}
