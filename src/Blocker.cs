/*
 * A UI graphic that takes every raycast while active and enabled, and draws its mesh only when
 * shouldShow is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class Blocker : Graphic {
    public bool shouldShow;

    public override bool Raycast(Vector2 sp, Camera eventCamera) {
        if (!isActiveAndEnabled) {
            return false;
        }

        return true;
    }

    protected override void OnPopulateMesh(VertexHelper vh) {
        if (shouldShow) {
            base.OnPopulateMesh(vh);
        } else {
            // An empty mesh keeps it invisible while it still blocks input.
            vh.Clear();
        }
    }
}
