/*
 * Loads a word list tagged with type codes and hands out random word pairs by length. Init reads a
 * text resource of word,tag lines and keeps words of up to MAX_WORD_LENGTH letters that WordList
 * accepts, in upper case. Each kept word goes into a master list and into a per-type list, every
 * list indexed by word length. GetWordsWithLengths then draws a left word of one length and a top
 * word of another, whose type depends on the left word's tag. All state is static and shared, Init
 * must run first, and random draws go through one lock.
 */
using System.Collections.Generic;
using UnityEngine;

public class WordTypes {
    /// <summary>
    /// One parsed file entry: the upper-cased word and its raw type tag as written after the comma.
    /// </summary>
    public class WordTypeData {
        public string word;
        public string wordType;
        public WordTypeData(string word, string wordType) {
            this.word = word;
            this.wordType = wordType;
        }
    }

    /// <summary>
    /// Together with prevInitAmount, lets Init skip the reload when asked for the same word count
    /// again.
    /// </summary>
    public static bool                              hasInited = false;
    public static int                               prevInitAmount = -1;
    [System.NonSerialized]
    public static List<WordTypeData>[]              masterWordTypeLists;
    [System.NonSerialized]
    public static List<string>[]                    adjectivesLists;
    [System.NonSerialized]
    public static List<string>[]                    adverbsLists;
    [System.NonSerialized]
    public static List<string>[]                    nounsLists;
    [System.NonSerialized]
    public static List<string>[]                    numbersLists;
    [System.NonSerialized]
    public static List<string>[]                    pronounsLists;
    [System.NonSerialized]
    public static List<string>[]                    verbsLists;

    /// <summary>
    /// Read only when Init sizes the arrays, so changing it after Init leaves the existing arrays
    /// at their old size.
    /// </summary>
    public static int                               MAX_WORD_LENGTH = 7;
    /// <summary>
    /// Every MBPrng call in this class takes this lock, so concurrent pair requests never draw at
    /// the same moment.
    /// </summary>
    private static object                           getRandLock = new object();
    
    public static void Init(int numWordsToLoad, bool shouldRemoveBadWords) {
        // A different numWordsToLoad rebuilds every list from scratch; the same count returns at
        // once.
        if (hasInited && numWordsToLoad == prevInitAmount) {
            return;
        }
        
        hasInited = true;
        prevInitAmount = numWordsToLoad;
        masterWordTypeLists = new List<WordTypeData>[MAX_WORD_LENGTH+1];
        adjectivesLists = new List<string>[MAX_WORD_LENGTH+1];
        adverbsLists = new List<string>[MAX_WORD_LENGTH+1];
        nounsLists = new List<string>[MAX_WORD_LENGTH+1];
        numbersLists = new List<string>[MAX_WORD_LENGTH+1];
        pronounsLists = new List<string>[MAX_WORD_LENGTH+1];
        verbsLists = new List<string>[MAX_WORD_LENGTH+1];

        // WordList is set up first because every entry below is checked against it.
        WordList.Init(shouldRemoveBadWords);

        TextAsset wordsFile = (TextAsset)Resources.Load("Data/Words/WordTypes", typeof(TextAsset));
        // Lines are split on the platform line break with empty lines dropped, and the asset is
        // unloaded once the lines are split out.
        string[] fileEntries = wordsFile.text.Split(new string[]{ System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);
        Resources.UnloadAsset(wordsFile);
        int numWordsMade = 0;
        foreach (string entry in fileEntries) {
            string trimmedEntry = entry.Trim();
            // Each line is expected as word,tag; the text before the first comma is the word and
            // the next field is its tag.
            string[] splitEntry = trimmedEntry.Split(',');
            // Overlong words skip the cap check below, so they never count toward numWordsToLoad.
            if (splitEntry[0].Length > MAX_WORD_LENGTH) {
                continue;
            }

            splitEntry[0] = splitEntry[0].ToUpperInvariant();
            // Words WordList rejects are not stored and do not raise numWordsMade, but they still
            // reach the cap check.
            if (WordList.CheckWordExcludingBadWords(splitEntry[0], 4)) {
                WordTypeData newWord = new WordTypeData(splitEntry[0], splitEntry[1]);
                // add to master list
                if (masterWordTypeLists[newWord.word.Length] == null) {
                    masterWordTypeLists[newWord.word.Length] = new List<WordTypeData>();
                }
                masterWordTypeLists[newWord.word.Length].Add(newWord);
                numWordsMade++;
                
                // add to specific word type list
                if (newWord.wordType[0] == 'j') {
                    if (adjectivesLists[newWord.word.Length] == null) {
                        adjectivesLists[newWord.word.Length] = new List<string>();
                    }
                    adjectivesLists[newWord.word.Length].Add(newWord.word);
                }
                else if (newWord.wordType[0] == 'r') {
                    if (adverbsLists[newWord.word.Length] == null) {
                        adverbsLists[newWord.word.Length] = new List<string>();
                    }
                    adverbsLists[newWord.word.Length].Add(newWord.word);
                }
                else if (newWord.wordType[0] == 'n') {
                    if (nounsLists[newWord.word.Length] == null) {
                        nounsLists[newWord.word.Length] = new List<string>();
                    }
                    nounsLists[newWord.word.Length].Add(newWord.word);
                }
                else if (newWord.wordType[0] == 'm') {
                    if (numbersLists[newWord.word.Length] == null) {
                        numbersLists[newWord.word.Length] = new List<string>();
                    }
                    numbersLists[newWord.word.Length].Add(newWord.word);
                }
                else if (newWord.wordType[0] == 'p') {
                    if (pronounsLists[newWord.word.Length] == null) {
                        pronounsLists[newWord.word.Length] = new List<string>();
                    }
                    pronounsLists[newWord.word.Length].Add(newWord.word);
                }
                else if (newWord.wordType[0] == 'v') {
                    if (verbsLists[newWord.word.Length] == null) {
                        verbsLists[newWord.word.Length] = new List<string>();
                    }
                    verbsLists[newWord.word.Length].Add(newWord.word);
                }
            }

            // numWordsMade counts kept words only, so loading stops after the Nth accepted word. A
            // cap of 0 or less stops after the first entry within the length limit, whether or not
            // it was kept.
            if (numWordsMade >= numWordsToLoad) {
                break;
            }
        }
    }

    /// <summary>
    /// Pairs a random adjective of leftLength with a random noun of topLength, returning false at
    /// once when no adjectives have leftLength. Otherwise the first pass succeeds if nouns of
    /// topLength exist. If they don't, each of the 20 passes clears both outputs and false is
    /// returned.
    /// </summary>
    private static bool GetWordsWithLengthsAdjNounOnly(int leftLength, int topLength, out string leftWord, out string topWord) {
        leftWord = null;
        topWord = null;
        if (adjectivesLists[leftLength] == null) {
            return false;
        }

        bool didSucceed = false;
        int loopCheck = 20;
        while (!didSucceed && loopCheck > 0) {
            loopCheck--;
            lock(getRandLock) {
                leftWord = MBPrng.GetPseudoRandom(adjectivesLists[leftLength]);    
            }
            
            if (nounsLists[topLength] != null) {
                lock(getRandLock) {
                    topWord = MBPrng.GetPseudoRandom(nounsLists[topLength]);    
                }
                
                didSucceed = true;
            }
            else {
                leftWord = null;
                topWord = null;
                didSucceed = false;
            }
        }
        return didSucceed;
    }

    /// <summary>
    /// Draws a random tagged word of leftLength and chooses the top list from its tag's prefix,
    /// trying up to 20 draws. A draw fails when its tag matches no branch or the chosen list is
    /// null at topLength. Outputs are set only on success, so on failure both stay null.
    /// </summary>
    private static bool GetWordsWithLengthsAllWordTypes(int leftLength, int topLength, out string leftWord, out string topWord) {
        leftWord = null;
        topWord = null;
        if (masterWordTypeLists[leftLength] == null) {
            return false;
        }

        bool didSucceed = false;
        int loopCheck = 20;
        string leftWordType = string.Empty;
        string topWordType = string.Empty;

        while (!didSucceed && loopCheck > 0) {
            loopCheck--;
            WordTypeData leftWordData;
            lock (getRandLock) {
                leftWordData = MBPrng.GetPseudoRandom(masterWordTypeLists[leftLength]);
            }
            leftWordType = leftWordData.wordType;
            string wordTypeStr = leftWordData.wordType;
            // Prefixes are tested in order and the first match wins; tags starting with appge, at,
            // dd, i, j or m take a noun.
            if (wordTypeStr.IndexOf("appge") == 0  || wordTypeStr.IndexOf("at") == 0       || 
                wordTypeStr.IndexOf("dd") == 0     || wordTypeStr.IndexOf("i") == 0        ||
                wordTypeStr.IndexOf("j") == 0      || wordTypeStr.IndexOf("m") == 0) {
                // just noun
                if (nounsLists[topLength] != null) {
                    leftWord = leftWordData.word;
                    lock(getRandLock) {
                        topWord = MBPrng.GetPseudoRandom(nounsLists[topLength]);    
                    }
                    topWordType = "n";                    
                    didSucceed = true;
                }
            }
            else if (wordTypeStr.IndexOf("cc") == 0) {
                // Tags starting with cc take an adverb.
                if (adverbsLists[topLength] != null) {
                    leftWord = leftWordData.word;
                    lock(getRandLock) {
                        topWord = MBPrng.GetPseudoRandom(adverbsLists[topLength]);    
                    }
                    topWordType = "r";
                    didSucceed = true;
                }
            }
            else if (wordTypeStr.IndexOf("p") == 0  || wordTypeStr.IndexOf("rr") == 0  ||
                     wordTypeStr.IndexOf("to") == 0 || wordTypeStr.IndexOf("xx") == 0) {
                // Tags starting with p, rr, to or xx take a verb. Because rr is tested before the
                // lone r below, a tag beginning rr gets a verb, while any other tag beginning with
                // r gets an adjective.
                if (verbsLists[topLength] != null) {
                    leftWord = leftWordData.word;
                    lock(getRandLock) {
                        topWord = MBPrng.GetPseudoRandom(verbsLists[topLength]);    
                    }
                    topWordType = "v";
                    didSucceed = true;
                }
            }
            else if (wordTypeStr.IndexOf("r") == 0) {
                if (adjectivesLists[topLength] != null) {
                    leftWord = leftWordData.word;
                    lock(getRandLock) {
                        topWord = MBPrng.GetPseudoRandom(adjectivesLists[topLength]);    
                    }
                    topWordType = "j";
                    didSucceed = true;
                }
            }
            else if (wordTypeStr.IndexOf("uh") == 0) {
                // uh tags take a verb when Int(10) returns below 8 and a noun otherwise. If the
                // chosen list is null at topLength, this draw fails rather than falling back to
                // the other list.
                int randNum = 0;
                lock (getRandLock) {
                    randNum = MBPrng.Int(10);
                }
                if (randNum < 8) {
                    if (verbsLists[topLength] != null) {
                        leftWord = leftWordData.word;
                        lock(getRandLock) {
                            topWord = MBPrng.GetPseudoRandom(verbsLists[topLength]);    
                        }
                        topWordType = "v";
                        didSucceed = true;
                    }
                }
                else {
                   if (nounsLists[topLength] != null) {
                        leftWord = leftWordData.word;
                        lock(getRandLock) {
                            topWord = MBPrng.GetPseudoRandom(nounsLists[topLength]);    
                        }
                        topWordType = "n";
                        didSucceed = true;
                    } 
                }
            }
            else if (wordTypeStr.IndexOf("v") == 0) {
                // v tags split on Int(10): below 1 gives a number word, 1 to 4 a noun, and 5 or
                // more an adverb.
                int randNum = 0;
                lock (getRandLock) {
                    randNum = MBPrng.Int(10);
                }
                if (randNum < 1) {
                    if (numbersLists[topLength] != null) {
                        leftWord = leftWordData.word;
                        lock(getRandLock) {
                            topWord = MBPrng.GetPseudoRandom(numbersLists[topLength]);    
                        }
                        topWordType = "m";
                        didSucceed = true;
                    }
                }
                else if (randNum < 5) {
                    if (nounsLists[topLength] != null) {
                        leftWord = leftWordData.word;
                        lock(getRandLock) {
                            topWord = MBPrng.GetPseudoRandom(nounsLists[topLength]);    
                        }
                        topWordType = "n";
                        didSucceed = true;
                    }
                }
                else {
                    if (adverbsLists[topLength] != null) {
                        leftWord = leftWordData.word;
                        lock(getRandLock) {
                            topWord = MBPrng.GetPseudoRandom(adverbsLists[topLength]);    
                        }
                        topWordType = "r";
                        didSucceed = true;
                    }
                }
            }
            else {
                // Unmatched tags reset both outputs, and the loop draws another left word if
                // passes remain.
                leftWord = null;
                topWord = null;
                didSucceed = false;
            }
        }

        return didSucceed;
    }

    /// <summary>
    /// useOnlyAdjNoun limits pairs to an adjective plus a noun. Both lengths index the per-length
    /// arrays, so Init must have run and each length must lie between 0 and MAX_WORD_LENGTH.
    /// </summary>
    static public bool GetWordsWithLengths(int leftLength, int topLength, bool useOnlyAdjNoun, out string leftWord, out string topWord) {
        if (useOnlyAdjNoun) {
            return GetWordsWithLengthsAdjNounOnly(leftLength, topLength, out leftWord, out topWord);
        }

        return GetWordsWithLengthsAllWordTypes(leftLength, topLength, out leftWord, out topWord);
    }
}
