/*
 * Pools components of a prefab. Instances are made hidden under poolParent, and GetInstance pops
 * one or creates a new one and shows it. ReleaseInstance hides an item, reparents it and pushes it
 * back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps hidden instances of a prefab under the pool parent, to hand out and take back.
/// </summary>
public class GameObjectPool<T> where T : Component {
    private readonly Stack<T> free = new Stack<T>();
    private readonly GameObject prefab;
    private readonly GameInstantiator instantiator;
    private readonly Transform poolParent;

    public GameObjectPool(GameObject prefab, int initialSize, GameInstantiator instantiator, Transform poolParent) {
        this.prefab = prefab;
        this.instantiator = instantiator;
        this.poolParent = poolParent;
        for (int i = 0; i < initialSize; i++) {
            free.Push(Create());
        }
    }

    private T Create() {
        GameObject instance = instantiator.Instantiate(prefab);
        instance.SetActive(false);
        // false keeps the local transform values rather than the world position.
        instance.transform.SetParent(poolParent, false);
        return instance.GetComponent<T>();
    }

    public T GetInstance() {
        // An empty stack does not fail: the pool grows past initialSize, and released items are
        // reused last in, first out.
        T item = free.Count > 0 ? free.Pop() : Create();
        item.gameObject.SetActive(true);
        return item;
    }

    public void ReleaseInstance(T item) {
        item.gameObject.SetActive(false);
        item.transform.SetParent(poolParent, false);
        free.Push(item);
    }
}
