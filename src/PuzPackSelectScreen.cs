/*
 * Lays out one collection's packs on a fixed grid that fills the holder: 2×3 normally, or 1×4 for
 * the daily collection with a sun info panel in the fourth slot. Pack items are cloned and placed
 * by index, and their title sizes are made equal. In non-custom collections the boss pack is
 * hidden behind a lock. When the boss pack is unlocked and the collection still flags an unlock
 * animation, the flag is cleared, the lock opens and the pack pops in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class PuzPackSelectScreen : MonoBehaviour {
    public PuzPackItem packItemPrefab;
    public PuzSunInfo sunInfoPrefab;
    public RectTransform itemHolder;
    public NavBar navBar;
    public PuzLock lockPrefab;

    [NonSerialized]
    public PuzzleCollection collection;

    public void Init(PuzzleCollection collection, bool useSavedScroll) {
        this.collection = collection;

        SWCore.instance.eventSystem.pixelDragThreshold = 10;
        navBar.label.text = collection.title.ToUpperInvariant();

        // Floats keep the size maths below in floating point; they are cast to int only for column
        // and row.
        float numPuzzlesX = 2;
        float numPuzzlesY = 3;
        if(collection.isDaily) {
            numPuzzlesX = 1;
            numPuzzlesY = 4;
            // The daily collection is refreshed before its packs are read below.
            SWCore.instance.puzzleManager.UpdateDailyCollection(collection);
        }

        float padX = 20f;
        float padY = 20f;
        // Cells split the holder evenly after padding, e.g. a 600×900 holder in a 2×3 grid gives
        // cells of 290 by about 286.7.
        float itemWidth = (itemHolder.rect.width - (numPuzzlesX-1)*padX)/numPuzzlesX;
        float itemHeight = (itemHolder.rect.height - (numPuzzlesY-1)*padY)/numPuzzlesY;

        float fontSize = float.MaxValue;

        List<PuzPackItem> items = new List<PuzPackItem>();
        bool animateUnlock = false;
        PuzLock packLock = null;
        PuzPackItem bossPackItem = null;
        List<PuzzlePack> packs = collection.packs;
        List<Vector3> targetItemPoints = new List<Vector3>();
        // Slot centres are symmetric about the holder centre and fill left to right, then top to
        // bottom. In the example above, x is ±155 and rows sit at about 306.7, 0 and -306.7.
        for (int z = 0; z < numPuzzlesY*numPuzzlesX; z++) {
            int col = z % (int)numPuzzlesX;
            int row = z / (int)numPuzzlesX;
            float xOffset = -((numPuzzlesX-1)*(itemWidth + padX))/2f;
            float yOffset = ((numPuzzlesY-1)*(itemHeight + padY))/2f;
            targetItemPoints.Add(new Vector3(xOffset + col*(itemWidth + padX), yOffset - row*(itemHeight + padY), 0));
        }

        if (collection.isDaily) {
            PuzSunInfo sunInfo = Instantiate(sunInfoPrefab, itemHolder);
            sunInfo.gameObject.SetActive(true);

            RectTransform item = sunInfo.transform as RectTransform;
            // Slot 3 is the bottom row of the 1×4 daily grid.
            item.transform.localPosition = targetItemPoints[3];
            item.SetSize(itemWidth, itemHeight);

            sunInfo.Init();
        }

        for (int j = 0; j < packs.Count; j++) {
            PuzzlePack pack = packs[j];
            PuzPackItem puzPackItem = Instantiate(packItemPrefab, itemHolder);
            puzPackItem.gameObject.SetActive(true);

            RectTransform item = puzPackItem.transform as RectTransform;
            // Pack j takes slot j, so packs.Count must not exceed the slot count (6, or 4 for
            // daily).
            item.transform.localPosition = targetItemPoints[j];
            item.SetSize(itemWidth, itemHeight);

            puzPackItem.Init(pack);
            items.Add(puzPackItem);

            // Tracks the smallest auto-sized title so every item can be capped to it below.
            fontSize = Mathf.Min(fontSize, puzPackItem.titleLabel.fontSize);

            if (!collection.isCustomCollection && pack.IsBossPack()) {
                bossPackItem = puzPackItem;
                puzPackItem.gameObject.SetActive(false);
                // The lock is created as a sibling at the same position and stands in for the
                // hidden boss item.
                packLock = Instantiate(lockPrefab, puzPackItem.transform.parent);
                packLock.transform.localPosition = puzPackItem.transform.localPosition;
                packLock.Init(collection, pack);
                packLock.gameObject.SetActive(true);

                if (collection.IsBossPackUnlocked()) {
                    // Clearing the flag here means that reopening the screen later shows the pack
                    // already unlocked, without the animation.
                    if (collection.needsBossUnlockAnimation) {
                        collection.needsBossUnlockAnimation = false;
                        animateUnlock = true;
                    } else {
                        puzPackItem.gameObject.SetActive(true);
                        packLock.gameObject.SetActive(false);
                    }
                }
            }
        }

        // Capping fontSizeMax at the smallest size gives every title the same size, and the mesh
        // update applies it at once.
        foreach (PuzPackItem item in items) {
            item.titleLabel.fontSizeMax = fontSize;
            item.titleLabel.ForceMeshUpdate();
        }

        // The lock opens after 1s. The boss item waits at half scale and becomes active only when
        // its pop-in starts at 1.4s, the same moment the lock begins to fade.
        if (animateUnlock) {
            float delay = 1f;
            packLock.Open(delay);

            bossPackItem.transform.localScale = Vector3.one * 0.5f;
            bossPackItem.transform.DOScale(Vector3.one, 0.3f)
                .SetEase(Ease.OutBack)
                .SetDelay(delay + 0.4f)
                .OnStart(() => {
                    bossPackItem.gameObject.SetActive(true);
                });

            // Moving the boss item after the lock in sibling order makes it render over the fading
            // lock.
            bossPackItem.transform.SetAsLastSibling();
        }

        navBar.backButton.OnClick = OnBackClick;
    }

    private void OnBackClick() {
        ScreenManager.instance.ShowCollectionSelect(-1);
    }
}
