/*
 * Fills one pack button: the title (bold when its day data is marked as today), a solved or
 * unsolved background, and up to six key markers, one per puzzle. A key shows the check colour
 * when its puzzle is solved. A boss puzzle shows a lock until every non-boss puzzle before it is
 * solved. Init also wires the click that opens the pack's puzzle list.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[SelectionBase]
public class PuzPackItem : MonoBehaviour {
    public TextMeshProUGUI titleLabel;
    public ChipBG bg;
    public PuzPackTrinket[] keys;
    public PuzPackTrinket star;
    public ButtonOverlay buttonOverlay;

    [NonSerialized]
    public PuzzlePack pack;
    [NonSerialized]
    private float fullInset;

    public void Init(PuzzlePack pack) {
        this.pack = pack;
        titleLabel.text = pack.GetTitle();
        if(pack.dayData != null && pack.dayData.isToday) {
            titleLabel.text = "<b>"+titleLabel.text+"</b>";
        }
        // Forces TextMeshPro to lay out the text now, so fontSize already holds its auto-sized
        // value when the pack screen reads it right after Init.
        titleLabel.ForceMeshUpdate();
        titleLabel.color = Theme.current.textColorStrongButton;

        if (pack.IsSolved()) {
            bg.color = Theme.current.item_SolvedColor;
        } else {
            bg.color = Theme.current.item_UnsolvedColor;
        }

        bool areAllPrevSolved = true;
        // Always walks six slots, so keys needs at least six entries; slots past the pack's puzzle
        // count are hidden.
        for (int i = 0; i < 6; i++) {
            if(i >= pack.puzzles.Count) {
                keys[i].gameObject.SetActive(false);
            } else {
                PuzzleData puzzleData = pack.puzzles[i];
                PuzPackTrinket key = keys[i];
                bool isSolved = puzzleData.IsSolved();

                // Unsolved keys get a transparent icon, leaving only the circle visible.
                key.trinket.color = isSolved ? Theme.current.checkColor : Color.clear;

                Color trinketCircleColor = Theme.current.textColorWeakButton;
                key.circle.color = trinketCircleColor;

                if(pack.collection.isDaily) {
                    Vector3 oldPosition = key.transform.localPosition;
                    oldPosition.y = 0;
                    key.transform.localPosition = oldPosition;
                }

                // areAllPrevSolved covers only earlier puzzles. For example, solved, unsolved,
                // boss gives the boss a weak-coloured lock icon at 0.66 scale; solved, solved,
                // boss shows the puzzle's own trinket.
                if(puzzleData.IsBossPuzzle()) {
                    if(!areAllPrevSolved) {
                        key.trinket.sprite = SWCore.instance.sprites.singleLock;
                        key.trinket.transform.localScale = Vector3.one * 0.66f;
                        key.trinket.color = Theme.current.textColorWeakButton;
                    } else {
                        key.trinket.sprite = puzzleData.GetTrinketInfo().sprite;
                        // The pack at index 5 of its collection swaps in the trophy sprite and
                        // moves it down 5 units.
                        if(pack.collection.packs.IndexOf(pack) == 5) {
                            key.trinket.sprite = SWCore.instance.sprites.trinketTrophy;
                            Vector3 pos = key.trinket.transform.localPosition;
                            pos.y -= 5f;
                            key.trinket.transform.localPosition = pos;
                        }
                    }
                } else if(!isSolved) {
                    // Only unsolved non-boss puzzles clear the flag; boss puzzles never do.
                    areAllPrevSolved = false;
                }
            }
        }

        buttonOverlay.OnClick = OnClick;
    }

    public void BuildIn(float delay) {
        transform.localScale = Vector3.zero;

        transform.DOScale(Vector3.one, 0.3f)
            .SetDelay(delay)
            .SetEase(Ease.OutExpo);
    }

    private void OnClick() {
        ScreenManager.instance.ShowPuzzleSelect(pack, 1);
    }
}
