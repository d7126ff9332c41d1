/*
 * Defines an internal class with no fields and an empty public constructor.
 */
using UnityEngine;

internal class EmptyMarker {
    public EmptyMarker() {
    }
}
