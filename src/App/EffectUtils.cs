/*
 * Static spawners for effect prefabs taken from PrefabPool. Each one instantiates a prefab,
 * parents it, sets it up and returns it. UI effects are parented with worldPositionStays false, so
 * they keep the prefab's layout under the canvas holder, and they destroy themselves. The
 * world-space coin effect is parented to Goal and destroyed after 1 s here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class EffectUtils
    {
        public static GameObject IncreaseCoin_InGame(string msg)
        {
            GameObject GO = GameObject.Instantiate(PrefabPool.Instance.EffectIncreaseCoin);
            GO.transform.SetParent(CanvasManager.Instance.BotMenu_InGame_EffectHolder, false);

            EffectIncreaseCoinLoader loader = GO.GetComponent<EffectIncreaseCoinLoader>();
            loader.Init(msg);

            return GO;
        }

        public static GameObject LoadShootResult(EffectShootResultLoader.TextType type)
        {
            GameObject effectGO = GameObject.Instantiate(PrefabPool.Instance.EffectShootResult);
            effectGO.transform.SetParent(CanvasManager.Instance.PopupHolder, false);

            EffectShootResultLoader loader = effectGO.GetComponent<EffectShootResultLoader>();
            loader.MyTextType = type;

            return effectGO;
        }

        public static GameObject IncreaseCoin_WorldSpace(Vector3 pos)
        {
            GameObject GO = GameObject.Instantiate(PrefabPool.Instance.EffectIncreaseCoin_WorldSpace);
            GO.transform.SetParent(Goal.Instance.transform, false);
            // The position is set after parenting, so pos is used as a world position whatever
            // Goal's transform is.
            GO.transform.position = pos;

            Object.Destroy(GO, 1f);

            return GO;
        }
    }
}
