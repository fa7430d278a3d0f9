using UnityEngine;

/// <summary>
/// One square of the slide board. PuzCell already holds everything a square needs (col, row, the
/// chip on it and Init), so this is that class under the name SlideScreen builds.
/// </summary>
public class SlideCell : PuzCell
{
}
