/*
 * Destroys every child of this object's transform.
 */
using UnityEngine;

public class GameObjectKillChild : MonoBehaviour {

    public void KillAllChild()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every index is visited.
        for (int i = 0; i < transform.childCount; ++i)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
