/*
 * Builds the scrolling list of collection buttons. Init clones the item prefab once per
 * collection, stacks the clones vertically with fixed padding, and sizes the holder to fit. On
 * wide desktop screens it rearranges them into two columns. Update writes the scroll offset to a
 * static field every frame after Init; because the field outlives the screen, a later Init with
 * useSavedScroll returns the list to where the user left it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PuzCollectionSelectScreen : MonoBehaviour {
    public ScrollRect scrollRect;
    public PuzCollectionItem collectionItemPrefab;
    public RectTransform itemHolder;
    public NavBar navBar;

    /// <summary>
    /// Static so the value survives this screen being destroyed and rebuilt; written in Update,
    /// read back in Init.
    /// </summary>
    private static float savedScrollY;
    /// <summary>
    /// Keeps Update from recording a scroll position before Init has built the content.
    /// </summary>
    private bool hasInited;

    public void Init(bool useSavedScroll) {
        hasInited = true;
        // A pointer must move 10 pixels before a drag starts, so small finger movement on an item
        // still counts as a tap.
        SWCore.instance.eventSystem.pixelDragThreshold = 10;
        navBar.label.text = "COLLECTIONS";

        float buttonPadding = 20f;
        float yPos = 0f;
        float contentPadding = 20f;
        yPos += contentPadding;

        PuzzleManager puzzleManager = SWCore.instance.puzzleManager;
        List<PuzzleCollection> collectionsToShow = puzzleManager.collections.ToList();
        // The first collection is dropped only when it is the daily one and either of the first
        // two entries of allPuzzles is unsolved.
        bool didCompleteAllDaily = puzzleManager.allPuzzles[0].IsSolved() &&
                                    puzzleManager.allPuzzles[1].IsSolved();
        if(!didCompleteAllDaily && collectionsToShow[0].isDaily) {
            collectionsToShow.RemoveAt(0);
        }

        float itemHeight = 0f;
        float itemWidth = 0f;

        List<PuzCollectionItem> items = new List<PuzCollectionItem>();
        // Items are placed by their centre. With item height 100, the first centre sits at -20-50
        // = -70 and the second at -140-50 = -190. Width and height are read from each clone, and
        // the last values are reused by the grid below.
        for (int j = 0; j < collectionsToShow.Count; j++) {
            PuzzleCollection collection = collectionsToShow[j];
            PuzCollectionItem puzCollectionItem = Instantiate(collectionItemPrefab, itemHolder);
            puzCollectionItem.gameObject.SetActive(true);

            RectTransform item = puzCollectionItem.transform as RectTransform;
            itemHeight = item.rect.height;
            itemWidth = item.rect.width;

            item.localPosition = new Vector3(0, -yPos - itemHeight/2, 0);
            yPos += itemHeight + buttonPadding;

            puzCollectionItem.Init(collection);
            items.Add(puzCollectionItem);
        }

        // Removes the padding added after the last item and adds a bottom margin, e.g. 3 items of
        // height 100 give 20+3*120-20+20 = 380.
        yPos -= buttonPadding;
        yPos += contentPadding;

        // Two columns are used only when the screen is wider than two items; this pass overwrites
        // the single-column positions.
        if(Config.IS_DESKTOP_MODE && ScreenScaler.FULL_WIDTH > itemWidth*2) {
            // PORTRAIT TWO-COLUMN LAYOUT

            int numColumns = 2;
            float itemColumnPadding = 20f;
            float totalWidth = numColumns*itemWidth + (numColumns-1)*itemColumnPadding;
            float xOffset = -totalWidth/2;
            float startYOffset = -contentPadding - itemHeight/2;
            for (int i = 0; i < items.Count; i++) {
                PuzCollectionItem item = items[i];
                RectTransform tf = item.transform as RectTransform;

                int xIndex = i % numColumns;
                int yIndex = i / numColumns;
                float x = xOffset + itemWidth/2 + (itemWidth + itemColumnPadding)*xIndex;
                float y = startYOffset - (itemHeight + buttonPadding)*yIndex;
                tf.localPosition = new Vector3(x, y, 0f);
            }

            // Adding 1 before the integer division rounds the row count up, e.g. 5 items give 3
            // rows and 4 give 2. The height then follows the same margins-plus-rows formula as the
            // single column.
            int numYIndexes = (items.Count+1)/numColumns;
            yPos = contentPadding + contentPadding + numYIndexes*itemHeight + (numYIndexes-1)*buttonPadding;
        }

        navBar.backButton.OnClick = OnBackClick;

        if(useSavedScroll) {
            Vector3 localPosition = scrollRect.content.localPosition;
            localPosition.y = savedScrollY;
            scrollRect.content.localPosition = localPosition;
        }

        // Sets the holder height from whichever layout ran last, so the scroll view covers all
        // items.
        itemHolder.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, yPos);
    }

    public void Update() {
        if(!hasInited) {
            return;
        }

        savedScrollY = scrollRect.content.localPosition.y;
    }

    private void OnBackClick() {
        ScreenManager.instance.ShowMainMenuScreen(-1);
    }
}
