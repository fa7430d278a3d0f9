/*
 * Stores the dictionary's words of up to 8 uppercase letters in a 26-way trie and attaches
 * frequency ranks so lookups can be limited to a tier. Construction inserts the words and marks
 * their end nodes. ProcessFreqList then sets each word's rank and pushes it up as the smallest
 * rank in every ancestor's subtree. CheckWord, GetWordsInList and PrefixHasChildren use that
 * subtree minimum to stop as soon as nothing below can fall under the tier's cutoff.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class WordTrie {
    public class Node {
        public char val;
        public bool isWord = false;
        public bool hasChildren = false;
        public Node parent;
        public Node[] edges = new Node[26];
        public int wordFreq = WordList.freqListSize;
        public int minSubTreeFreq = WordList.freqListSize; //for A->X->M->E: if E has the smallest frequency (the "lowest priority",) then M, X, and A will all also have this value

        public Node()
        { }

        public bool GetNodeForEdge(char edge, out Node node)
        {
            // Edges are indexed by letter minus 'A', so only 'A' to 'Z' map into the 26 slots.
            var index = edge - 'A';
            node = edges[index];
            return node != null;
        }

        public void AddEdge(char edge, Node next)
        {
            var index = edge - 'A';
            edges[index] = next;
            if (next != null)
            {
                next.val = edge;
                // Setting val on the child is what lets GetWordForNode rebuild a word from its end
                // node.
                hasChildren = true;
            }
        }
    }


    public int nodeCount = 1;
    public Node root = new Node();

    public WordTrie(string[] wordList) {
        var wordCount = wordList.Length;
        for (int jj = 0; jj < wordCount; jj++) {
            var word = wordList[jj];

            if (word.Length > 8) {
                //can't attach these 9+ length words to the Trie.
                //handle them outside the trie, in the dictionary
                continue;
            }

            Node parent = root;
            for (int kk = 0; kk < word.Length; kk++) {
                var letter = word[kk];
                Node current;

                var foundLetter = parent.GetNodeForEdge(letter, out current);

                if (!foundLetter) {
                    current = new Node();
                    nodeCount++;

                    parent.AddEdge(letter, current);


                    current.parent = parent;
                }

                if (kk == word.Length - 1) {
                    // A word that is a prefix of another, such as "AX" in "AXE", marks an inner
                    // node, so isWord and hasChildren can both be true.
                    current.isWord = true;
                }

                parent = current;
            }
        }

        MBUtils.Log("WordTrie node count = " + nodeCount);
    }

    public Node FindWord(string word) {
        Node result = null;
        Node current = root;

        for (int jj = 0; jj < word.Length; jj++) {
            var wordChar = word[jj];
            // Characters outside 'A' to 'Z' are rejected before indexing, since they have no edge
            // slot.
            if (wordChar < 'A' || wordChar > 'Z') {
                //No word can contain these chars
                current = null;
                break;
            }

            if (!current.GetNodeForEdge(wordChar, out current)) {
                current = null;
                break;
            }
        }

        if (current != null && current.isWord == true) {
            result = current;
        }

        return result;
    }

    public void ProcessFreqList(string[] freqList) {
        var freqCount = freqList.Length;
        for (int jj = 0; jj < freqCount; jj++) {
            Node nodeToSet = FindWord(freqList[jj]);
            // Frequency lines come in rank order, so the first match sets the rank and a later
            // duplicate with a higher index is ignored.
            if (nodeToSet != null && jj < nodeToSet.wordFreq) //sometimes there are duplicate words with different capitalization
            {
                nodeToSet.wordFreq = jj;

                if (jj < nodeToSet.minSubTreeFreq) {
                    nodeToSet.minSubTreeFreq = nodeToSet.wordFreq;
                }

                var currNode = nodeToSet.parent;

                // Climbing stops at the first ancestor whose minimum is already lower, since
                // everything above it is at least as low. With "AX" ranked 10 and then "AXE"
                // ranked 40, E gets 40 and the climb stops at X.
                while (currNode != null && jj < currNode.minSubTreeFreq) {
                    currNode.minSubTreeFreq = nodeToSet.wordFreq;
                    currNode = currNode.parent;
                }
            }
        }
    }

    public bool CheckWord(string word, int wordListIndex, out int wordFreq) {
        wordFreq = WordList.freqListSize;
        int wordFreqCutoff = WordList.wordListSizes[wordListIndex];
        Node current = root;

        for (int jj = 0; jj < word.Length; jj++) {
            var wordChar = word[jj];
            if (wordChar < 'A' || wordChar > 'Z') {
                return false;
            }

            if (!current.GetNodeForEdge(wordChar, out current)) {
                return false;
            }

            // If no word in this subtree ranks under the cutoff, the word cannot be in the tier,
            // so the walk ends early.
            if (current.minSubTreeFreq >= wordFreqCutoff) { //so if the word is "AA", we don't evaluate the 2nd A in the trie
                //not in the list
                return false;
            }
        }

        if (current.isWord) {
            wordFreq = current.wordFreq;
        }

        // The end node must be a word whose own rank is under the cutoff; an empty string ends at
        // the root, which is never a word.
        return current.isWord && current.wordFreq < wordFreqCutoff;
    }

    public string GetWordForNode(Node node)
    {
        string s = string.Empty;
        // The root's val is never set, so it stays the default char and ends the climb.
        while (node != null && node.val != default(Char))
        {
            s = node.val + s;
            node = node.parent;
        }
        return s;
    }

    public string[] GetWordsInList(int wordListIndex) {
        List<string> outputWords = new List<string>();

        int wordFreqCutoff = WordList.wordListSizes[wordListIndex];
        Queue<Node> q = new Queue<Node>();

        q.Enqueue(root);


        // Breadth-first with children in A to Z order, so words come out shortest first and
        // alphabetical within a length.
        while (q.Count > 0) {
            Node nd = q.Dequeue();
            if (nd.isWord && nd.wordFreq < wordFreqCutoff) {
                string wordStr = GetWordForNode(nd);
                if (WordList.CheckWordIsBadWord(wordStr) == false) {
                    outputWords.Add(wordStr);
                }
            }

            foreach (Node edge in nd.edges) {
                if (edge == null) {
                    continue;
                }

                if (edge.minSubTreeFreq < wordFreqCutoff) //if any words in the subtree are in the list, traverse it
                {
                    q.Enqueue(edge);
                }
            }
        }

        return outputWords.ToArray();
    }

    public bool PrefixHasChildren(string prefix, int wordListIndex) {
        int wordFreqCutoff = WordList.wordListSizes[wordListIndex];
        Node current = root;

        for (int jj = 0; jj < prefix.Length; jj++) {
            var prefixChar = prefix[jj];

            if (!current.GetNodeForEdge(prefixChar, out current)) {
                return false;
            }

            if (current.minSubTreeFreq >= wordFreqCutoff) {
                //not in the list
                return false;
            }
        }

        // hasChildren is set for any child, whatever its rank, so the tier only filters the nodes
        // along the prefix itself.
        return current.hasChildren;
    }
}
