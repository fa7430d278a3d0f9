/*
 * Holds a dot image together with its check and x overlay images.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzPackDot : MonoBehaviour {
    public Image dot;
    public Image check;
    public Image x;
}
