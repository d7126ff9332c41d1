/*
 * Base condition whose isMet stays false unless a subclass overrides it.
 */
using UnityEngine;

public class Condition : MonoBehaviour {
    public virtual bool isMet()
    {
        return false;
    }
}
