// Stand-in for Lean Pool's LeanGameObjectPool: Spawn reactivates and moves a despawned clone, or
// instantiates Prefab when there is none; Despawn sends OnDespawn and deactivates the clone.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    public class LeanGameObjectPool : MonoBehaviour
    {
        public GameObject Prefab;

        readonly List<GameObject> despawned = new List<GameObject>();

        public GameObject Spawn(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            despawned.RemoveAll(clone => clone == null);
            if (despawned.Count == 0)
            {
                GameObject created = Instantiate(Prefab, position, rotation);
                created.transform.SetParent(parent);
                return created;
            }
            GameObject reused = despawned[despawned.Count - 1];
            despawned.RemoveAt(despawned.Count - 1);
            reused.transform.SetParent(parent);
            reused.transform.position = position;
            reused.transform.rotation = rotation;
            reused.SetActive(true);
            return reused;
        }

        public void Despawn(GameObject clone)
        {
            clone.SendMessage("OnDespawn");
            clone.SetActive(false);
            despawned.Add(clone);
        }
    }
}
