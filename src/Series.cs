/// <summary>
/// Eight values: None (0), six named series, then Villain and Prop.
/// </summary>
public enum Series
{
	None,
	MightyMorphin,
	Samurai,
	Megaforce,
	SuperMegaforce,
	DinoCharge,
	Villain,
	Prop
}
