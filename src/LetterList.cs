using UnityEngine;

/// <summary>
/// The letter bags the slide game draws from. Each letter goes in as many times as its share of
/// English text in tenths of a percent (E 127, Z 1), so draws follow English letter frequencies.
/// Y counts as a consonant.
/// </summary>
public static class LetterList
{
	public static RXStockpile<char> vowels;
	public static RXStockpile<char> consonants;

	public static void Init()
	{
		vowels = new RXStockpile<char>();
		vowels.AddItem('E', 127);
		vowels.AddItem('A', 82);
		vowels.AddItem('O', 75);
		vowels.AddItem('I', 70);
		vowels.AddItem('U', 28);

		consonants = new RXStockpile<char>();
		consonants.AddItem('T', 91);
		consonants.AddItem('N', 67);
		consonants.AddItem('S', 63);
		consonants.AddItem('H', 61);
		consonants.AddItem('R', 60);
		consonants.AddItem('D', 43);
		consonants.AddItem('L', 40);
		consonants.AddItem('C', 28);
		consonants.AddItem('M', 24);
		consonants.AddItem('W', 24);
		consonants.AddItem('F', 22);
		consonants.AddItem('G', 20);
		consonants.AddItem('Y', 20);
		consonants.AddItem('P', 19);
		consonants.AddItem('B', 15);
		consonants.AddItem('V', 10);
		consonants.AddItem('K', 8);
		consonants.AddItem('J', 2);
		consonants.AddItem('X', 2);
		consonants.AddItem('Q', 1);
		consonants.AddItem('Z', 1);
	}
}
