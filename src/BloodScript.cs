/*
 * Shows a soldier's pooled health bar and floating damage or heal numbers at the "BloodText"
 * child, projected into NGUI space. InitBloodInfo must run first: it finds that anchor, loads the
 * bar and places the anchor by soldier kind. Showing the bar resets a timer, Update keeps the bar
 * and labels on the anchor and hides the bar after BloodShowTime, and each label's coroutine
 * animates it and returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Bow.Data;
using Bow.UI;
using Bow.Util;
using LuaFramework;
using PublicData.Player;

public class BloodScript : MonoBehaviour
{
    private UIProgressBar m_blood;
    private UISprite m_bloodIcon;
    private GameObject m_bloodPos;
    private SoldierType m_soldierType;
    /// <summary>
    /// Seconds the bar stays visible; m_showTime counts up toward it and is reset to 0 whenever the
    /// bar is shown.
    /// </summary>
    private static int BloodShowTime = 2;
    private float m_showTime = 0;
    /// <summary>
    /// Floating labels still animating; Update moves each one to the anchor, and PlayBloodUITask
    /// removes its own when done.
    /// </summary>
    private List<GameObject> m_objList = new List<GameObject>();
    private bool m_bloodActive = true;

    void Awake()
    {
      
    }

    // Use this for initialization
    void Start()
    {
        
    }

    internal void InitBloodInfo(int id, int soldierType, KindType kindType)
    {
        m_bloodPos = transform.FindChild("BloodText").gameObject;
        // Only the first call loads a bar and later calls reuse it; after Destroy the next call
        // loads a new one.
        if (m_blood == null)
        {
            GameObject blood = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.SoldierBlood, AppConfig.UIRoot, false);
            m_blood = blood.GetComponent<UIProgressBar>();
            m_bloodIcon = blood.transform.FindChild("BloodIcon").GetComponent<UISprite>();
            m_bloodIcon.spriteName = "Battle_soldierGreenBlood";
            m_blood.value = 1;
        }
        SetBloodPosByType(id, soldierType, kindType);
        SetBloodActive(false);
    }

    internal void UpdateBlood(int hp, int totalHp)
    {
        m_showTime = 0;

        SetBloodActive(true);
        // Negative hp is clamped, so the fill never drops below 0. With hp 50 of 100 the ratio is
        // 0.5 and the icon turns yellow; exactly 0.8 is yellow and exactly 0.4 is red.
        hp = hp < 0 ? 0 : hp;
        float percentHp = (float)hp / totalHp;

        if (percentHp > 0.8f)
        {
            m_bloodIcon.spriteName = "Battle_soldierGreenBlood";
        }
        else if (percentHp > 0.4f && percentHp <= 0.8f)
        {
            m_bloodIcon.spriteName = "Battle_soldierYellowBlood";
        }
        else
        {
            m_bloodIcon.spriteName = "Battle_soldierRedBlood";
        }

        if (m_blood != null)
        {
            // Tweens the fill from its current value to the new ratio over 0.2 seconds instead of
            // jumping.
            Hashtable hash = new Hashtable();
            hash.Add("from", m_blood.value);
            hash.Add("to", percentHp);
            hash.Add("duration", 0.2f);
            hash.Add("property", "value");

            TweenProperty.Begin<UIProgressBar>(m_blood.gameObject, hash);
        }   
    }

    internal void SetBloodActive(bool active = false)
    {
        if (m_blood != null)
        {
            if (active)
            {
                m_showTime = 0;
            }
            m_bloodActive = active;
            // The bar is moved to the anchor before it is toggled, so it does not appear at a
            // stale screen position.
            m_blood.transform.position = m_bloodPos.transform.position.WorldPosToNGUIPos();
            m_blood.gameObject.SetActive(active);
        }
    }

    //mark 0为伤害，1为加血
    internal void CreateUILabel(int blood, int mark)
    {
        // mark 0 writes "-blood" into the RedBlood child and any other mark writes "+blood" into
        // GreenBlood, so 35 with mark 0 reads "-35".
        GameObject textObj = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.BloodTextName, AppConfig.UIRoot, false);
        textObj.transform.position = m_bloodPos.transform.position.WorldPosToNGUIPos();
        m_objList.Add(textObj);
        string name = mark == 0 ? "RedBlood" : "GreenBlood";
        UILabel text = textObj.transform.FindChild(name).GetComponent<UILabel>();
        text.transform.localPosition = Vector3.zero;
        text.transform.localScale = Vector3.one;
        text.text = (mark == 0 ? "-" : "+") + blood.ToString();

        Task task = new Task(PlayBloodUITask(text.gameObject, mark), true);
    }

    private IEnumerator PlayBloodUITask(GameObject text, int mark)
    {
        // About 0.5 seconds in all: jump up 20, fade in and grow to double size in 0.1, shrink
        // back in 0.1, hold, then rise 40 more while fading out over 0.2.
        text.transform.localPosition = new Vector3(text.transform.localPosition.x, text.transform.localPosition.y + 20f, 0f);

        TweenAlpha.Begin(text,0.1f,1.0f);
        TweenScale.Begin(text, 0.1f, Vector3.one * 2);

        yield return new WaitForSeconds(0.1f);

        TweenScale.Begin(text, 0.1f, Vector3.one);

        yield return new WaitForSeconds(0.2f);

        TweenPosition.Begin(text, 0.2f, new Vector3(text.transform.localPosition.x, text.transform.localPosition.y + 40f, 0f));
        TweenAlpha.Begin(text, 0.2f, 0);

        yield return new WaitForSeconds(0.2f);

        // The label's parent is the pooled object CreateUILabel added to m_objList, so that is
        // what is removed and released. A heal label also hides the bar when it finishes.
        m_objList.Remove(text.transform.parent.gameObject);
        ObjectPoolManager.Instance.PoolDestroy(text.transform.parent.gameObject, false);
        if (mark == 1)
        {
            SetBloodActive(false);
        }
        yield return null;
    }

    private void Update()
    {
        if (!m_bloodActive)
        {
            return;
        }

        for (int i = 0; i < m_objList.Count; i++)
        {
            if (m_objList[i] != null)
            {
                m_objList[i].transform.position = m_bloodPos.transform.position.WorldPosToNGUIPos();
            }
        }
        if (m_blood != null)
        {
            m_blood.transform.position = m_bloodPos.transform.position.WorldPosToNGUIPos();
        }

        // Counts only while below BloodShowTime, so the hide fires once per showing; at 60 fps
        // that is about 120 frames.
        if (m_showTime < BloodShowTime)
        {
            m_showTime += Time.deltaTime;
            if (m_showTime >= BloodShowTime)
            {
                SetBloodActive(false);
            }
        }  
    }

    void OnMouseDown()
    {
        // Unity sends this only to objects with a collider; clicking any soldier except a Guard
        // shows the bar for another BloodShowTime.
        if (m_soldierType != SoldierType.Guard)
        {
            SetBloodActive(true);
        } 
    }

    internal void Destroy()
    {
        // Forgets the labels without returning them to the pool. The bar is released and nulled,
        // so SetBloodActive does nothing until InitBloodInfo loads another.
        if(m_objList != null)
        {
            m_objList.Clear();
        }
        if (m_blood != null)
        {
            ObjectPoolManager.Instance.PoolDestroy(m_blood.gameObject, false);
            m_blood = null;
        }
    }

    internal void SetBloodPosByType(int id, int soldierType, KindType kindType)
    {
        // Only the anchor's height varies and x is always -0.58. Common soldiers are placed by
        // kind, SpecialUnit by ids 17 to 20 and Dragon at 6.5; any other type or id keeps the
        // previous position.
        m_soldierType = (SoldierType) soldierType;
        if (soldierType == (int)SoldierType.Common)
        {
            if (kindType == KindType.Infantry)
            {
                m_bloodPos.transform.localPosition = new Vector3(-0.58f, 6.5f, 0f);
            }
            else if (kindType == KindType.Remote)
            {
                m_bloodPos.transform.localPosition = new Vector3(-0.58f, 7.11f, 0f);
            }
            else if (kindType == KindType.Cavalry)
            {
                m_bloodPos.transform.localPosition = new Vector3(-0.58f, 8.38f, 0f);
            }
            else if (kindType == KindType.Siege)
            {
                m_bloodPos.transform.localPosition = new Vector3(-0.58f, 5.02f, 0f);
            }
        }
        else if (soldierType == (int)SoldierType.SpecialUnit)
        {
            switch (id)
            {
                case 17:
                    m_bloodPos.transform.localPosition = new Vector3(-0.58f, 10.02f, 0f);
                    break;
                case 18:
                    m_bloodPos.transform.localPosition = new Vector3(-0.58f, 10.1f, 0f);;
                    break;
                case 19:
                    m_bloodPos.transform.localPosition = new Vector3(-0.58f, 11.3f, 0f);
                    break;
                case 20:
                    m_bloodPos.transform.localPosition = new Vector3(-0.58f, 12.18f, 0f);
                    break;
            }
        }
        else if (soldierType == (int)SoldierType.Dragon)
        {
            m_bloodPos.transform.localPosition = new Vector3(-0.58f, 6.5f, 0f);
        }
    }
}
