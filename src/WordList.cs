/*
 * Loads the word, frequency and optional bad-word text assets once, then answers whether a word
 * belongs to a size tier of the dictionary. A word's frequency is its line index in the frequency
 * list, with smaller meaning more common, and tier i accepts words whose frequency is below
 * wordListSizes[i]. Words of up to 8 letters live in a WordTrie and longer ones in bigWordsList.
 * Every lookup here routes by word length to one or the other.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class WordList {
    public static WordTrie wordTrie = null;
    public static Dictionary<string, int> bigWordsList = new Dictionary<string, int>();
    public static Dictionary<string, bool> badWordsList = null;
    /// <summary>
    /// Tier cutoffs by index; Init replaces entries 3 and 4 with the frequency-list and word-list
    /// line counts.
    /// </summary>
    public static int[] wordListSizes = new int[] { 2000, 5000, 15000, 50000, 250000 };
    public static int wordListSize = 0; //how many words in these lists, so we can index into them faster later
    public static int freqListSize = 0;

    public static bool hasInited = false;
    static bool shouldRemoveBadWords = false;

    public static void Init(bool removeBadWords) {

        // Later calls return at once, so the bad-word choice of the first call stays in effect.
        if (hasInited) {
            return;
        }
        hasInited = true;

        shouldRemoveBadWords = removeBadWords;
        MBUtils.Log("removeBadWords = " + removeBadWords);
        //load bad words

        TextAsset wordFile;

        if (removeBadWords) {
            wordFile = (TextAsset)Resources.Load("Data/Words/bad-words", typeof(TextAsset));

            string[] badWords = wordFile.text.Split('\n'); //split by lines
            Resources.UnloadAsset(wordFile);

            for (int jj = 0; jj < badWords.Length; jj++) {
                // Each line keeps only its text before the first '\r' or space, upper-cased, so
                // Windows line endings and any extra fields never reach the lookups.
                badWords[jj] = badWords[jj].Split('\r', ' ')[0].ToUpperInvariant();
            }

            badWordsList = new Dictionary<string, bool>();
            for (int jj = 0; jj < badWords.Length; jj++) {
                badWordsList[badWords[jj]] = true;
            }
        }
        //load the word list
        wordFile = (TextAsset)Resources.Load("Data/Words/WordList", typeof(TextAsset));
        string[] wordList = wordFile.text.Split('\n'); //split by lines
        Resources.UnloadAsset(wordFile);

        wordListSize = wordList.Length;
        wordListSizes[4] = wordListSize; //not too hacky!

        for (int jj = 0; jj < wordListSize; jj++) {
            wordList[jj] = wordList[jj].Split('\r', ' ')[0].ToUpperInvariant();
        }

        //load the word frequency list
        wordFile = (TextAsset)Resources.Load("Data/Words/WordFreq100K", typeof(TextAsset));
        string[] wordFreqs = wordFile.text.Split('\n'); //split by lines
        Resources.UnloadAsset(wordFile);

        // freqListSize must be set before BuildWordList, because new trie nodes and big words take
        // it as their default frequency, meaning unranked.
        freqListSize = wordFreqs.Length;
        wordListSizes[3] = freqListSize; //hacky!
        for (int jj = 0; jj < freqListSize; jj++) {
            wordFreqs[jj] = wordFreqs[jj].Split('\r', ' ')[0].ToUpperInvariant();
        }

        BuildWordList(wordList);
        wordList = null;
        ProcessFreqList(wordFreqs);
        wordFreqs = null;
    }

    //Build trie with the full word list
    static void BuildWordList(string[] wordList) {
        wordTrie = new WordTrie(wordList);

        //find big words that are not in the trie
        int jj;
        string word;
        for (jj = 0; jj < wordList.Length; jj++) {
            word = wordList[jj];
            if (word.Length > 8) {
                // Long words start unranked; ProcessFreqList lowers the value if the word appears
                // in the frequency list.
                bigWordsList[word] = freqListSize;
            }
        }
    }

    static void ProcessFreqList(string[] wordFreqs) {
        wordTrie.ProcessFreqList(wordFreqs);

        //set frequencies of big words that are not in the trie
        int jj;
        string word;
        for (jj = 0; jj < wordFreqs.Length; jj++) {
            word = wordFreqs[jj];
            if (word.Length > 8) {
                // Only words already in the full list get a rank, and the first occurrence wins
                // because later indexes are larger.
                if (bigWordsList.ContainsKey(word) && jj < bigWordsList[word]) {
                    bigWordsList[word] = jj;
                }
            }
        }
    }

    public static bool CheckWord(string word, int wordListIndex) {
        int wordFreq;

        return CheckWord(word, wordListIndex, out wordFreq);
    }

    public static bool CheckWord(string word, int wordListIndex, out int wordFreq) {
        // A long word that is not listed reports freqListSize.
        wordFreq = freqListSize;

        if (word.Length <= 8) {
            return wordTrie.CheckWord(word, wordListIndex, out wordFreq);
        }

        if (bigWordsList.ContainsKey(word)) {
            wordFreq = bigWordsList[word];
            return true;
        }

        return false;
    }

    public static bool CheckWordIsBadWord(string word) {
        // Returns false when bad words were not loaded; the short-circuit keeps the null
        // dictionary from being read.
        return (shouldRemoveBadWords && badWordsList.ContainsKey(word) == true);
    }

    public static bool CheckWordExcludingBadWords(string word, int wordListIndex) {
        int wordFreq;

        return CheckWordExcludingBadWords(word, wordListIndex, out wordFreq);
    }

    public static bool CheckWordExcludingBadWords(string word, int wordListIndex, out int wordFreq) {
        wordFreq = freqListSize;

        if (CheckWordIsBadWord(word))
            return false;

        return CheckWord(word, wordListIndex, out wordFreq);
    }

    public static int GetFrequency(string word) {
        int wordFreq = freqListSize;

        if (word.Length <= 8) {
            // Uses the widest tier, index 4; a word the trie rejects keeps freqListSize.
            wordTrie.CheckWord(word, 4, out wordFreq);
        }
        else if (bigWordsList.ContainsKey(word)) {
            wordFreq = bigWordsList[word];
        }

        return wordFreq;
    }
    
    public static string[] GetWordsInList(int wordListIndex) {
        string[] trieWordsFromList = wordTrie.GetWordsInList(wordListIndex);
        
        List<string> potentialSpecialWordCandidates = new List<string>();
        int wordFreqCutoff = wordListSizes[wordListIndex];
        //special handling for long words (> 8 chars), which aren't in the trie
        foreach (var wordFreqPair in bigWordsList) {
            // Long words are filtered here by the same cutoff and bad-word check the trie applies
            // to short ones, then appended after the trie words.
            if (wordFreqPair.Value < wordFreqCutoff && CheckWordIsBadWord(wordFreqPair.Key) == false) {
                potentialSpecialWordCandidates.Add(wordFreqPair.Key);
            }
        }
        
        string[] allSpecialWordsFromList = trieWordsFromList.Concat(potentialSpecialWordCandidates).ToArray();
        return allSpecialWordsFromList;
    }
}
