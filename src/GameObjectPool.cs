/*
 * Keeps fixed-size pools of pre-instantiated, inactive copies of configured prefabs and hands them
 * out by prefab reference. Awake builds one array per configuration, adding a PooledGameObject to
 * each copy and parenting it under this object. Spawn takes the first copy not in use, positions
 * it and marks it as used with the configured lifetime; the caller then activates it. A copy
 * becomes free again whenever it is deactivated, because PooledGameObject clears its in-use flag
 * in OnDisable. Pools never grow, and Spawn throws when every copy is in use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool : MonoBehaviour
{
    #region Nested types

    [Serializable]
    public class GameObjectPoolConfiguration
    {
        public GameObject prefab;
        /// <summary>
        /// Seconds before a spawned copy deactivates itself; 0 or less leaves it active until
        /// something else deactivates it.
        /// </summary>
        public float lifetime;
        /// <summary>
        /// The number of copies made in Awake; it is also the pool's maximum, since nothing adds
        /// copies later.
        /// </summary>
        public int minimumPoolSize = 1;
    }

    #endregion

    #region Public Fields

    public GameObjectPoolConfiguration[] poolConfigurations;

    #endregion

    #region Non-Public Fields

    private static GameObjectPool instance;
    
    /// <summary>
    /// Keyed by the prefab asset reference, so Spawn must receive the same object that was
    /// configured.
    /// </summary>
    private Dictionary<GameObject, GameObjectPoolConfiguration> poolConfigurationsLookup;

    private Dictionary<GameObject, PooledGameObject[]> gameObjectPool;

    #endregion

    #region Properties

    public static GameObjectPool Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion

    #region Methods

    public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var pooledObject = GetFirstUnusedPooledObject(prefab);
        if (pooledObject != null)
        {
            var obj = pooledObject.gameObject;
            obj.transform.position = position;
            obj.transform.rotation = rotation;

            // This lookup always succeeds here, because CreatePool adds a prefab to both
            // dictionaries together.
            var configuration = poolConfigurationsLookup[prefab];
            // Only marks the copy as used; the copy stays inactive until the caller enables it.
            pooledObject.StartUsing(configuration.lifetime);
        }

        // Also reached when no pool exists for the prefab, after the lookup has logged that case.
        if (pooledObject == null)
        {
            throw new Exception("Object pool for prefab '" + prefab.name + "' has been drained!");
        }

        return pooledObject.gameObject;
    }

    #endregion

    #region MonoBehaviour Methods

    void Awake()
    {
        instance = this;

        if (poolConfigurations != null)
        {
            poolConfigurationsLookup = new Dictionary<GameObject, GameObjectPoolConfiguration>();
            gameObjectPool = new Dictionary<GameObject, PooledGameObject[]>();

            foreach (var configuration in poolConfigurations)
            {
                CreatePool(configuration);
            }
        }
    }

    #endregion

    #region Non-Public Methods

    private void CreatePool(GameObjectPoolConfiguration configuration)
    {
        if (configuration != null)
        {
            var prefab = configuration.prefab;
            // A size of 0 creates an empty pool whose Spawn always throws.
            var objectPool = new PooledGameObject[configuration.minimumPoolSize];

            for (int i = 0; i < configuration.minimumPoolSize; i++)
            {
                var instancedObject = (GameObject)Instantiate(configuration.prefab);
                var pooledObject = instancedObject.AddComponent<PooledGameObject>();

                // Parenting under the pool keeps the copies together, and they are destroyed along
                // with the pool object when the scene unloads.
                pooledObject.transform.parent = transform; //tell pooled object that it's parent is the GameObjectPool
                // Deactivating the copy runs OnDisable, which leaves it marked as not in use.
                pooledObject.Disable();

                objectPool[i] = pooledObject;
            }

            // Dictionary.Add throws on a duplicate prefab, which ends Awake's loop before the
            // remaining configurations are built.
            poolConfigurationsLookup.Add(configuration.prefab, configuration);
            gameObjectPool.Add(prefab, objectPool);
        }
    }

    private PooledGameObject GetFirstUnusedPooledObject(GameObject prefab)
    {
        PooledGameObject pooledObject = null;
        if (gameObjectPool.ContainsKey(prefab))
        {
            var objectPool = gameObjectPool[prefab];

            // A linear scan in creation order; the first free copy wins.
            foreach (var candidate in objectPool)
            {
                if (!candidate.IsInUse())
                {
                    pooledObject = candidate;
                    break;
                }
            }
        }
        else
        {
            Debug.Log("ERROR! No pool exists for prefab '" + prefab.name + "'. Did you forget to add this prefab to the GameObjectFactory?");
        }

        return pooledObject;
    }

    #endregion
}
