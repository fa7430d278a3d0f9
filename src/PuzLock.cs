/*
 * Draws a padlock with a row of trinket markers whose colours show solved state, and plays its
 * opening animation. The first Init overload marks each pack of a collection with a star sprite;
 * the second marks each puzzle of a pack with a key sprite. Both build a solved array and pass it
 * to SetStates. Open pulls the two lock halves apart, fades the group out and deactivates the
 * lock.
 */
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PuzLock : MonoBehaviour {
    public Image bottom;
    public Image shackle;
    public CanvasGroup canvasGroup;
    public PuzPackTrinket[] trinkets;
    public TextMeshProUGUI lockLabel;

    public void Init(PuzzleCollection collection, PuzzlePack pack) {
        // One flag per pack in collection order; the pack argument is not read in this overload.
        bool[] solvedStates = collection.packs.ConvertAll(p => p.IsSolved()).ToArray();
        SetStates(solvedStates);
        foreach (PuzPackTrinket trinket in trinkets) {
            trinket.trinket.sprite = SWCore.instance.sprites.trinketStar;
        }

        lockLabel.gameObject.SetActive(false);
    }

    public void Init(PuzzlePack pack) {
        bool[] solvedStates = pack.puzzles.ConvertAll(p => p.IsSolved()).ToArray();
        SetStates(solvedStates);
        lockLabel.gameObject.SetActive(false);
        foreach (PuzPackTrinket trinket in trinkets) {
            trinket.trinket.sprite = SWCore.instance.sprites.trinketKey;
        }

        if (pack.collection.isDaily) {
            // Daily packs place the first two trinkets at x = -40 and x = 40 with y = 0.
            trinkets[0].transform.localPosition = new Vector3(-40f, 0f, 0f);
            trinkets[1].transform.localPosition = new Vector3(40f, 0f, 0f);
        }
    }

    /// <summary>
    /// Trinket j is shown only when j &lt; solvedStates.Length - 1, so the last flag is not drawn.
    /// For example, 6 packs light trinkets 0 to 4 in checkColor if solved or the weak text colour
    /// if not; higher trinkets are hidden.
    /// </summary>
    public void SetStates(bool[] solvedStates) {
        bottom.color = shackle.color = Theme.current.item_UnsolvedColor;
        for (int j = 0; j < trinkets.Length; j++) {
            PuzPackTrinket trinket = trinkets[j];
            // Circle backgrounds are always made transparent; only whether they are active
            // changes.
            trinket.circle.color = Color.clear;

            if (j < solvedStates.Length - 1) {
                trinket.circle.gameObject.SetActive(true);
                bool solved = solvedStates[j];
                if (solved) {
                    trinket.trinket.color = Theme.current.checkColor;
                } else {
                    trinket.trinket.color = Theme.current.textColorWeakButton;
                }
            } else {
                trinket.circle.gameObject.SetActive(false);
            }
        }
    }

    public void Open(float delay) {
        // The chime plays at once, while the unlock sound waits for the delayed shackle tween to
        // start.
        SFXPlayer.Puzzle_UnlockLockChime();
        Vector3 localPos = shackle.transform.localPosition + new Vector3(0f, 25f, 0f);
        Vector3 localPos2 = bottom.transform.localPosition + new Vector3(0f, -25f, 0f);
        shackle.transform.DOLocalMove(localPos, 0.5f)
            .SetEase(Ease.OutBack)
            .SetDelay(delay)
            .OnStart(() => {
                SFXPlayer.Puzzle_UnlockLock();
            });

        bottom.transform.DOLocalMove(localPos2, 0.5f)
            .SetEase(Ease.OutBack)
            .SetDelay(delay);

        // The fade begins 0.4s after the halves start moving and ends at delay + 0.9s, when the
        // lock object is switched off.
        canvasGroup.DOFade(0, 0.5f)
            .SetEase(Ease.Linear)
            .SetDelay(delay + 0.4f)
            .OnComplete(() => { gameObject.SetActive(false); });
    }
}
