/*
 * Handles goods icons collected in battle. CollectGoods sets this object's sprite to the one named
 * for the goods type, returns the object to the pool and has the battle UI play its icon-count
 * animation. The coroutines spawn pooled icons that tween to a target point and go back to the
 * pool. Every tenth icon that lands plays the gold animation and resets the shared counter.
 */
using UnityEngine;
using System.Collections;
using Bow.Util;
using Bow.UI;
using LuaFramework;

public class CollectGoodsScript : MonoBehaviour {

    /// <summary>
    /// Counts icons that finished GravityProcess across every flight this component started; it
    /// goes back to 0 on reaching 10.
    /// </summary>
    int m_collectCount;

    private void Start()
    {

    }

    internal void CollectGoods( Bow.Animations.GoodsType type)
    { 
        UISprite sprite = transform.GetComponent<UISprite>() ;
        // The sprite name is a fixed prefix plus the enum member name, so sprite names track
        // GoodsType member names.
        sprite.spriteName = "Battle_" + type.ToString();
        sprite.MakePixelPerfect();
        ObjectPoolManager.Instance.PoolDestroy(gameObject, false);
        GUIManager.Instance.BattleUI.PlayGoldIconNumAnimation(type);
    }

  

    IEnumerator CreateGoldTask(Bow.Animations.GoodsType type, Vector3 startPos, Vector3 targetPos)
    {
        float goodCount = 10;
        float flyTime = 1; ;
        for (int i = 0; i < goodCount; i++)
        {
            UISprite good = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.CollectGoods, AppConfig.UIRoot, false).GetComponent<UISprite>();
            good.spriteName = "Battle_" + type.ToString();
            good.MakePixelPerfect();

            good.transform.localPosition = startPos;

            Task task = new Task(GravityProcess(good.gameObject, flyTime, targetPos), true);
            // Launches are spaced by flyTime / goodCount, 0.1 s for 10 icons. The last icon leaves
            // about 0.9 s after the first, so all ten land within about 1.9 s.
            yield return new WaitForSeconds(flyTime / goodCount);
        }
    }

    IEnumerator CreateDatabaseTask(Bow.Animations.GoodsType type, Vector3 targetPos)
    {
        yield return new WaitForSeconds(1);

        float flyTime = 1;

        ObjectPoolManager.Instance.PoolDestroy(gameObject, false);


        UISprite good = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.CollectGoods, AppConfig.UIRoot, false).GetComponent<UISprite>();
        good.spriteName = "Battle_" + type.ToString();
        good.MakePixelPerfect();

        // The new icon starts where this object sits, in local coordinates under the same UI root.
        good.transform.localPosition = transform.localPosition;

        Task task = new Task(GravityProcess(good.gameObject, flyTime, targetPos), true);

    }

    IEnumerator GravityProcess(GameObject icon, float flyTime, Vector3 targetPos)
    {
        TweenPosition.Begin(icon, flyTime, targetPos);
        yield return new WaitForSeconds(flyTime);
        ObjectPoolManager.Instance.PoolDestroy(icon, false);

        m_collectCount++;

        // The gold animation plays here whatever type the landing icons showed.
        if (m_collectCount >= 10)
        {
            m_collectCount = 0;
            GUIManager.Instance.BattleUI.PlayGoldIconNumAnimation(Bow.Animations.GoodsType.Gold);
        }
    }


    private void Update()
    {

    }
}
