// Stand-in for the EZ Object Pools package: a pool of inactive copies of a template, handed out
// one at a time and free again once their object is turned off.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        GameObject template;
        List<GameObject> objects = new List<GameObject>();

        public static EZObjectPool CreateObjectPool(GameObject template, string name, int size, bool autoResize, bool instantiateImmediate, bool shared)
        {
            var pool = new GameObject(name).AddComponent<EZObjectPool>();
            pool.template = template;
            for (int i = 0; i < size; i++) pool.AddObject();
            return pool;
        }

        GameObject AddObject()
        {
            GameObject obj = Instantiate(template);
            obj.SetActive(false);
            obj.transform.SetParent(transform);
            objects.Add(obj);
            return obj;
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            obj = null;
            foreach (GameObject o in objects)
                if (o && !o.activeSelf)
                {
                    obj = o;
                    break;
                }
            if (obj == null) return false;
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return true;
        }
    }
}
