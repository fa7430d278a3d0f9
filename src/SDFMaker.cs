/*
 * Declares an empty ScriptableObject that Unity's Create menu can make as an asset.
 */
using UnityEngine;
 
 [CreateAssetMenu()]
public class SDFMaker : ScriptableObject
{
}
