/*
 * Base component for cut-in objects, which keeps a static list of the cut-ins now alive.
 * CreateCutIn loads a prefab from a resource path, places it under the given parent and registers
 * its CutInAction. OnDestroy unregisters it and raises OnDestroyCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using Vallara;

namespace CutIn
{
  internal class CutInAction : MonoBehaviour
  {
    public event System.Action OnDestroyCallback
      = () => {};

    /// <summary>
    /// Static, so the list is shared by all cut-ins and outlives any single instance.
    /// </summary>
    private static List<CutInAction> m_currentCutInList = new List<CutInAction>();
    public static List<CutInAction> CurrentCutInList
    {
      get
      {
        return m_currentCutInList;
      }
    }

    private void OnDestroy()
    {
      CurrentCutInList.Remove(this);

      // The callback starts as an empty lambda, so invoking it needs no null check.
      OnDestroyCallback();
    }

    protected static CutInAction CreateCutIn(GameObject i_parent, string i_resourcePath)
    {
      // An existing cut-in only logs a warning; creation goes on, so several can be in the list at
      // once.
      if(CurrentCutInList.Count > 0)
      {
        VallaraDebug.WarningLog("Already created CutIn!");
      }

      // カットインを生成
      GameObject go = Vallara.Singleton<GameSystem.ResourceCache>.Instance.LoadGameObject(i_resourcePath);
      VallaraDebug.NullAssert(go, "Not created object! path=" + i_resourcePath);

      // 親オブジェクトの下に付ける
      GameSystem.GameUtility.AttachParentGameObject(ref go, i_parent);

      // リストに登録
      CutInAction cutIn = go.GetComponent<CutInAction>();
      VallaraDebug.NullAssert(cutIn, "Not found component " + typeof(CutInAction));
      // The prefab must carry a CutInAction; the assert reports a missing one.
      CurrentCutInList.Add(cutIn);

      return cutIn;
    }
  }
}
