/*
 * Pairs a background circle with a trinket icon; the lock and pack items recolour them and swap
 * the icon sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzPackTrinket : MonoBehaviour {
    public Image circle;
    public Image trinket;
}
