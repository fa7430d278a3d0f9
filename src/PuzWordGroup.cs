/*
 * Holds a placed word's text, bitmask, pool color and chip list, so removal handles them together.
 */
using System.Collections.Generic;

public class PuzWordGroup
{
	public List<PuzWordChip> wordChips = new List<PuzWordChip> ();
	public string word;
	public long wordBits;
	public PuzColor color;

	public PuzWordGroup(string word, long wordBits) {
		this.word = word;
		this.wordBits = wordBits;
	}
}
