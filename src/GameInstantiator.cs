using UnityEngine;
using Zenject;

/// <summary>
/// Creates objects from prefabs or resource paths, injected like the scene's own.
/// </summary>
public class GameInstantiator {
    [Inject] private DiContainer container;

    public GameObject Instantiate(GameObject prefab) {
        return container.InstantiatePrefab(prefab);
    }

    public GameObject Instantiate(string resourcePath) {
        return Instantiate(Resources.Load(resourcePath) as GameObject);
    }
}
