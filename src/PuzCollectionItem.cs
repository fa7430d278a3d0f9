/*
 * Fills one collection button on the collections list. Init reads the collection once, applies
 * theme colours, and shows one of two things: the earned-sun count for the daily collection, or a
 * solved-over-total count that turns into a trophy once every puzzle is solved. Init also wires
 * the click that opens the pack list for the stored collection, so it must run before the button
 * is used. BuildIn is a separate pop-in animation.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// SelectionBase makes clicks in the Unity scene view on any child graphic select this item's root
/// object.
/// </summary>
[SelectionBase]
public class PuzCollectionItem : MonoBehaviour {
    public TextMeshProUGUI titleLabel;
    public TextMeshProUGUI solvedLabel;
    public Image circleSpot;
    public ChipBG bg;
    public RectTransform dotHolder;
    public ButtonOverlay buttonOverlay;
    public Image trophy;
    public Image solvedDivider;

    public Image sun;
    public TextMeshProUGUI sunLabel;

    [NonSerialized]
    private PuzzleCollection collection;
    [NonSerialized]
    private float fullInset;

    public void Init(PuzzleCollection collection) {
        this.collection = collection;
        titleLabel.text = collection.GetTitle();
        titleLabel.color = Theme.current.textColorStrongButton;
        circleSpot.color = Theme.current.textColorWeakButton;
        solvedLabel.color = solvedDivider.color = Theme.current.textColorStrongButton;
        trophy.color = sun.color = Theme.current.checkColor;

        if(collection.isDaily) {
            trophy.gameObject.SetActive(false);
            solvedLabel.gameObject.SetActive(false);
            solvedDivider.gameObject.SetActive(false);
            sun.gameObject.SetActive(true);
            sunLabel.gameObject.SetActive(true);

            // Daily items show only the sun total from the daily user data; the counter, divider
            // and trophy are hidden.
            sunLabel.text = SWCore.instance.dailyUserData.GetSunsEarned().ToString();
            bg.color = Theme.current.wordColors[0];
        } else {
            sun.gameObject.SetActive(false);
            sunLabel.gameObject.SetActive(false);

            // Counts every puzzle across all packs of the collection.
            int totalPuzzles = 0;
            int totalSolved = 0;
            foreach(PuzzlePack pack in collection.packs) {
                foreach(PuzzleData puzzle in pack.puzzles) {
                    totalPuzzles++;
                    if(puzzle.IsSolved()) {
                        totalSolved++;
                    }
                }
            }

            // Solved count above total count, e.g. packs of 6 and 4 puzzles with 7 solved give "7"
            // over "10".
            solvedLabel.text = totalSolved.ToString() + "\n" + totalPuzzles.ToString();

            // Uses >= so a collection with no puzzles (0 of 0) counts as fully solved and shows
            // the trophy.
            bool fullySolved = totalSolved >= totalPuzzles;
            if(fullySolved) {
                bg.color = Theme.current.item_SolvedColor;
            } else {
                bg.color = Theme.current.item_UnsolvedColor;
            }

            trophy.gameObject.SetActive(fullySolved);
            solvedLabel.gameObject.SetActive(!fullySolved);
            solvedDivider.gameObject.SetActive(!fullySolved);
        }

        // Assigned rather than added, so calling Init again replaces the handler instead of
        // stacking a second one.
        buttonOverlay.OnClick = OnClick;
    }

    public void BuildIn(float delay) {
        transform.localScale = Vector3.zero;

        // Starts from zero scale and grows to full size over 0.3s once the given delay has passed.
        transform.DOScale(Vector3.one, 0.3f)
            .SetDelay(delay)
            .SetEase(Ease.OutExpo);
    }

    private void OnClick() {
        ScreenManager.instance.ShowPackSelect(collection, 1);
    }
}
