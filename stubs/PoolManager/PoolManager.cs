// Stand-in for PathologicalGames PoolManager: named pools that spawn and despawn instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict : Dictionary<string, SpawnPool>
	{
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
		List<Transform> spawned = new List<Transform>();
		List<Transform> despawned = new List<Transform>();
		Dictionary<Transform, Transform> sources = new Dictionary<Transform, Transform>();

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName)) poolName = name;
			PoolManager.Pools[poolName] = this;
		}

		void OnDestroy()
		{
			SpawnPool pool;
			if (PoolManager.Pools.TryGetValue(poolName, out pool) && pool == this) PoolManager.Pools.Remove(poolName);
		}

		public void AddPrefab(string prefabName, GameObject prefab)
		{
			prefabs[prefabName] = prefab.transform;
		}

		public Transform this[int index]
		{
			get { return spawned[index]; }
		}

		public int Count
		{
			get { return spawned.Count; }
		}

		public Transform Spawn(GameObject prefab)
		{
			return Spawn(prefab.transform, Vector3.zero, Quaternion.identity);
		}

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
		{
			return Spawn(prefabs[prefabName], pos, rot);
		}

		/// <summary>
		/// Has no preloading, instance limits or culling, unlike PathologicalGames' PrefabPool
		/// options. A pool only grows, reusing a despawned copy of the same prefab when one exists.
		/// </summary>
		Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			Transform inst = despawned.Find(t => t != null && sources[t] == prefab);
			if (inst != null)
			{
				despawned.Remove(inst);
			}
			else
			{
				int n = 1;
				foreach (Transform s in sources.Values) if (s == prefab) n++;
				inst = Instantiate(prefab.gameObject).transform;
				inst.name = prefab.name + n.ToString("000");
				inst.SetParent(transform, false);
				sources[inst] = prefab;
			}
			inst.position = pos;
			inst.rotation = rot;
			inst.gameObject.SetActive(true);
			spawned.Add(inst);
			return inst;
		}

		public void Despawn(Transform inst)
		{
			if (!spawned.Remove(inst))
			{
				Debug.LogError("SpawnPool " + poolName + ": " + inst.name + " is not spawned here.");
				return;
			}
			inst.gameObject.SetActive(false);
			despawned.Add(inst);
		}
	}
}
