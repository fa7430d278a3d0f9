/// <summary>
/// Rules the slide game plays by. Pips is the quad game: words strip the sides of nearby quads.
/// </summary>
public enum SlideGameMode
{
	Pips
}
