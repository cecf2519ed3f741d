/*
 * Runs a collect-anger flight. CollectAnger starts a coroutine Task that first hides this object.
 * It then tweens a pooled marker from 100 units below this object to a fixed UI point over 0.5
 * seconds. After the flight, the battle UI shows its anger effect and both objects go back to the
 * pool.
 */
using UnityEngine;
using System.Collections;
using Bow.Util;
using LuaFramework;
using Bow.UI;

public class AngerEffectScript : MonoBehaviour
{


    public AngerEffectScript()
    { }


    internal void CollectAnger()
    {

        Vector3 startPos = transform.localPosition - new Vector3(0, 100, 0);
        Vector3 targetPos = new Vector3(-530, -289, 0);
        Task task = new Task(CreateGoodsTask(startPos, targetPos), true);

    }

    IEnumerator CreateGoodsTask(Vector3 startPos, Vector3 targetPos)
    {

        gameObject.SetActive( false );

        float flyTime = 0.5f;

        GameObject anger = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.AngerCollect, AppConfig.UIRoot, true);
        // Deactivating before the move means the marker is already at startPos when it is switched
        // back on.
        anger.SetActive(false);
        anger.transform.localPosition = startPos ;

        anger.SetActive(true);
        TweenPosition.Begin(anger, flyTime, targetPos);
        yield return new WaitForSeconds(flyTime);
        GUIManager.Instance.BattleUI.ShowAngerEffect();
        ObjectPoolManager.Instance.PoolDestroy(anger, false);
        ObjectPoolManager.Instance.PoolDestroy(gameObject, false);
    }
}
