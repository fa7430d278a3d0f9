using UnityEngine;

/// <summary>
/// Component SWCore adds to its own object at startup when the scene lacks it. Nothing calls a
/// member of it, so it holds none.
/// </summary>
public class Photographer : MonoBehaviour
{
}
