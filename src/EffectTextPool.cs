/*
 * Fixed pool of the child EffectText objects found at Awake, all hidden there and handed out by
 * GetItem.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectTextPool : Singleton<EffectTextPool>
{
   List<EffectText> Pool = new List<EffectText>();
    
   
   void Awake()
   {
      EffectText[] arr = GetComponentsInChildren<EffectText>();
      Pool.AddRange(arr);
      for (int i = 0; i < Pool.Count; i++)
      {
         Pool[i].gameObject.SetActive(false);
      }
   }

   /// <summary>
   /// Returns the first inactive item, or null when all are in use. The item stays inactive until
   /// Show is called, so two calls before Show return the same one.
   /// </summary>
   public EffectText GetItem()
   {
      for (int i = 0; i < Pool.Count; i++)
      {
         if (!Pool[i].gameObject.activeSelf)
         {
            return Pool[i];
         }
      }
      return null;
   }
}
