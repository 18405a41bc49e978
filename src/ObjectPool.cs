using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reuses prefab copies: a killed object waits inactive under the pool until its prefab is asked
/// for again. Each pooled object is held once, so killing it twice never hands it out twice.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    private Dictionary<string, HashSet<GameObject>> pooled = new Dictionary<string, HashSet<GameObject>>();
    private Dictionary<GameObject, string> prefabPaths = new Dictionary<GameObject, string>();

    private static ObjectPool _instance;

    public static ObjectPool Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ObjectPool)) as ObjectPool;
                if (_instance == null)
                {
                    var container = new GameObject("ObjectPool");
                    DontDestroyOnLoad(container);
                    _instance = container.AddComponent<ObjectPool>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// An active copy of the prefab at path under Resources: a pooled one, else a new one.
    /// </summary>
    public GameObject useObject(string path)
    {
        HashSet<GameObject> free = getPooled(path);
        // Copies that were left under a parent destroyed with its scene are gone.
        free.RemoveWhere(o => !o);
        GameObject obj = free.FirstOrDefault();
        if (obj == null)
        {
            return createObject(path, true);
        }
        free.Remove(obj);
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// A new copy of the prefab at path, returned to that path's pool when killed.
    /// </summary>
    public GameObject createObject(string path, bool active)
    {
        GameObject obj = Instantiate(Resources.Load<GameObject>(path));
        obj.SetActive(active);
        prefabPaths[obj] = path;
        return obj;
    }

    public void killObject(GameObject obj)
    {
        string path;
        if (!prefabPaths.TryGetValue(obj, out path))
        {
            // Not made by the pool: there is no prefab to return it to.
            obj.SetActive(false);
            return;
        }
        if (!getPooled(path).Add(obj))
        {
            return;
        }
        obj.SetActive(false);
        obj.transform.parent = transform;
    }

    private HashSet<GameObject> getPooled(string path)
    {
        HashSet<GameObject> set;
        if (!pooled.TryGetValue(path, out set))
        {
            set = new HashSet<GameObject>();
            pooled[path] = set;
        }
        return set;
    }
}
