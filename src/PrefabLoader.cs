/*
 * Rebuilds the children that share the prefab's name. Refresh records each one's local transform,
 * destroys it (overridePrefab is spared), and instantiates a fresh copy with the same transform.
 * When overridePrefab is set, each CopyableBase under it copies its values onto the component of
 * the same type at the same relative path in every new copy. overridePrefab is then destroyed and
 * replaced by the last copy. prefab is cleared at the end, so another Refresh does nothing until a
 * prefab is assigned again. Awake calls Refresh when autoLoader is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

/// <summary>
/// Holds one child's local position, Euler angles and scale between destroying it and spawning its
/// replacement.
/// </summary>
public class CachedInfo {
    public Vector3 cachedPos = Vector3.zero;
    public Vector3 cachedAngular = Vector3.zero;
    public Vector3 cachedScale = Vector3.zero;
}

/// <summary>
/// Prefab加载器，加载和合并
/// </summary>
public class PrefabLoader : MonoBehaviour {
    public GameObject prefab;
    /// <summary>
    /// 替换子节点中的某个物体，用这个节点的数据做copy
    /// </summary>
    public GameObject overridePrefab;
    public bool autoLoader;

    /// <summary>
    /// Shared by GetPath, so a returned path must be used before the next call.
    /// </summary>
    private StringBuilder builder = new StringBuilder();

    /// <summary>
    /// Builds a slash-separated path from root down to child for Transform.Find; it returns an empty
    /// string when child equals root.
    /// </summary>
    private string GetPath(Transform root, Transform child) {
        builder.Length = 0;
        Transform trans = child;
        // Example: for root R with child A and grandchild B, "B" is inserted, then "/", then "A",
        // which gives "A/B". The loop stops at root, or at a scene root if root is not an
        // ancestor.
        while (trans.parent && trans != root) {
            builder.Insert(0, trans.name);
            trans = trans.parent;
            if (trans != root) {
                builder.Insert(0, "/");
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// 刷新，删除之前的，替换最新
    /// </summary>
    public void Refresh() {
        if (prefab) {
            List<CachedInfo> cached = new List<CachedInfo>();
            List<GameObject> objects = new List<GameObject>();
            for (int j = 0; j < transform.childCount; j++) {
                if (transform.GetChild(j).name == prefab.name) {
                    cached.Add(new CachedInfo());
                    cached[cached.Count - 1].cachedPos = transform.GetChild(j).localPosition;
                    cached[cached.Count - 1].cachedAngular = transform.GetChild(j).localEulerAngles;
                    cached[cached.Count - 1].cachedScale = transform.GetChild(j).localScale;
                    // overridePrefab still takes a transform slot but is kept alive, because its
                    // components serve as the copy source below. It is destroyed only after all
                    // copies are made.
                    if (transform.GetChild(j).gameObject != overridePrefab) {
                        objects.Add(transform.GetChild(j).gameObject);
                    }
                }
            }

            for (int j = 0; j < objects.Count; j++) {
                // Destroyed immediately so the old children are gone before the new copies are
                // added under the same parent.
                DestroyImmediate(objects[j]);
            }

            GameObject clone = null;
            while (cached.Count > 0) {
                clone = Instantiate(prefab, transform);
                CachedInfo info = cached[0];
                clone.name = prefab.name;
                clone.transform.localPosition = info.cachedPos;
                clone.transform.localEulerAngles = info.cachedAngular;
                clone.transform.localScale = info.cachedScale;
                cached.RemoveAt(0);

                // copy value to new prefab
                if (overridePrefab) {
                    CopyableBase[] copys = overridePrefab.GetComponentsInChildren<CopyableBase>();

                    if (copys != null) {
                        for (int j = 0; j < copys.Length; j++) {
                            System.Type type = copys[j].GetType();
                            string path = GetPath(overridePrefab.transform, copys[j].transform);
                            Transform targetTrans = clone.transform.Find(path);
                            if (targetTrans == null) {
                                continue;
                            }

                            // The lookup uses the source's concrete type, so only a component of
                            // exactly that class receives Copy. A missing match is logged with the
                            // clone's full scene path.
                            CopyableBase target = targetTrans.GetComponent(type) as CopyableBase;
                            if (target) {
                                target.Copy(copys[j]);
                            } else {
                                GameObject parent = clone;
                                string fullName = parent.name;
                                while (parent.transform.parent != null) {
                                    parent = parent.transform.parent.gameObject;
                                    fullName = parent.name + "/" + fullName;
                                }
                                fullName = fullName + "/" + path;
                                Debug.LogError("Copy not match!!! Type:" + type.ToString() + " Path:" + fullName);
                            }
                        }
                    }
                }
            }

            if (overridePrefab) {
                DestroyImmediate(overridePrefab);
                // After this, overridePrefab refers to the last clone, so a later Refresh with a
                // new prefab copies its values from that clone.
                overridePrefab = clone;
            }

            prefab = null;
        }
    }

    IEnumerator _Refresh() {
        yield return new WaitForSeconds(Random.Range(0f, 2f));
        Refresh();
    }

    void Awake() {
        if (autoLoader) {
            Refresh();
        }
    }
}
