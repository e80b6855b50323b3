/*
 * Caches objects loaded by Resources.Load under their path, so loading the same path again returns
 * the same object. LoadResource is the one place that fills the cache. LoadGameObject instantiates
 * a copy of a cached prefab, and AddResidentCachePath marks a path as resident and preloads it.
 * Reset drops every cached entry whose path is not in the resident list.
 */
using System.Collections.Generic;
using UnityEngine;
using Vallara;

namespace GameSystem
{
	/// <summary>
	/// Resources から読み込んだリソースを保持する
	/// 常駐指定したパス以外は Reset で破棄する
	/// </summary>
	internal class ResourceCache : Singleton<ResourceCache>
	{
		/// <summary> 読み込み済みのリソース </summary>
		private Dictionary<string, UnityEngine.Object> m_cacheList = new Dictionary<string, UnityEngine.Object>();

		/// <summary> Reset で破棄しないパス </summary>
		private List<string> m_residentPathList = new List<string>();

		private ResourceCache()
		{
		}

		/// <summary>
		/// リソースのGameObjectを生成する
		/// </summary>
		public GameObject LoadGameObject(string i_resourcePath)
		{
			GameObject resource = LoadResource(i_resourcePath) as GameObject;
			VallaraDebug.NullAssert(resource, "Not found GameObject! path=" + i_resourcePath);

			// Each call returns a new instance, while the cached prefab stays out of the scene.
			return UnityEngine.Object.Instantiate(resource) as GameObject;
		}

		/// <summary>
		/// リソースを読み込む (読み込み済みならそれを返す)
		/// </summary>
		public UnityEngine.Object LoadResource(string i_resourcePath)
		{
			UnityEngine.Object resource;
			if (m_cacheList.TryGetValue(i_resourcePath, out resource))
			{
				return resource;
			}

			// A null result is not cached, so a missing path is tried again with Resources.Load on
			// every call.
			resource = Resources.Load(i_resourcePath);
			if (resource != null)
			{
				m_cacheList.Add(i_resourcePath, resource);
			}
			return resource;
		}

		/// <summary>
		/// 常駐させるリソースのパスを追加する
		/// </summary>
		public void AddResidentCachePath(string i_resourcePath)
		{
			if (!m_residentPathList.Contains(i_resourcePath))
			{
				m_residentPathList.Add(i_resourcePath);
			}
			// Preloads the resource; if it is already cached, the cached object is kept and
			// nothing is reloaded.
			LoadResource(i_resourcePath);
		}

		/// <summary>
		/// 常駐リソース以外を破棄する
		/// </summary>
		public void Reset()
		{
			// Paths are gathered first, because removing entries while enumerating the
			// dictionary's Keys would throw.
			List<string> removeList = new List<string>();
			foreach (string path in m_cacheList.Keys)
			{
				if (!m_residentPathList.Contains(path))
				{
					removeList.Add(path);
				}
			}
			removeList.ForEach((string path) => { m_cacheList.Remove(path); });
		}
	}
}
