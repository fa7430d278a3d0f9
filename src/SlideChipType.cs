/// <summary>
/// What a slide board chip is. None is used only by SlideNextIndicator, for no next chip.
/// </summary>
public enum SlideChipType
{
	None,
	Letter,
	Pip,
	Bomb,
	Number
}
