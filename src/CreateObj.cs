/*
 * Instantiates a prefab chosen by array index. An empty slot gives null (or nothing), and an index
 * outside the array throws.
 */
using UnityEngine;

public class CreateObj : MonoBehaviour
{
    public GameObject[] Prefabs;
    public GameObject InstantiatePrefab(int index)
    {
        if(Prefabs[index] != null)
        {
            return Instantiate(Prefabs[index]);
        }
        return null;
    }

    public void InstantiatePrefabWithoutReturn(int index)
    {
        if (Prefabs[index] != null)
        {
            Instantiate(Prefabs[index]);
        }
    }
}
