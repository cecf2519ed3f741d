/*
 * Shows one icon for each active buff above a unit, in a grid prefab loaded from the pool on first
 * use. UpdateBuffIcon turns on or off the child icon named after the skill type and keeps
 * m_buffList in step. It then lays out the listed icons in a centered row placed 0.3 above the
 * BloodText child.
 */
using UnityEngine;
using System.Collections.Generic;
using PublicData.SocketData.StoC;

namespace Bow.Soldier
{
    public class BuffEffectIconGrid : MonoBehaviour
    {
        Transform m_buffGrid;
        private float GridWidth = 1f;
        List<GameObject> m_buffList = new List<GameObject>();
        // Use this for initialization
        void Start()
        {

        }

        internal void UpdateBuffIcon(SoldierEffectSkillType skillType, bool isAdd)
        {
            if (m_buffGrid == null)
            {
                m_buffGrid = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.BuffGrid, this.transform, false).transform;
            }
            SetBuffIconState(skillType.ToString(), isAdd);
            ResetEffectPos();
        }

        void SetBuffIconState(string name, bool active)
        {
            // The grid prefab must hold a child named exactly as the enum value. Otherwise
            // FindChild returns null and reading gameObject throws.
            GameObject buffIcon = m_buffGrid.FindChild(name).gameObject;
            // Dividing by the parent's scale cancels it, so icons keep their size on scaled units;
            // a parent x scale of 2 gives the icon 0.5.
            buffIcon.transform.localScale = new Vector3(1 / this.transform.localScale.x, 1 / this.transform.localScale.y, 0);
            buffIcon.SetActive(active);

            if (active)
            {
                m_buffList.Add(buffIcon);
            }
            else
            {
                // Removing an icon that is not in the list leaves the list unchanged.
                m_buffList.Remove(buffIcon);
            }
        }

        private void ResetEffectPos()
        {
            m_buffGrid.position = this.transform.FindChild("BloodText").position + new Vector3(0, 0.3f, 0);

            float dis = 0;
            int cout = m_buffList.Count;

            float buffNumPos = 0;
            for (int i = 0; i < cout; i++)
            {
                // With 2 icons the middle is 1.5, which gives offsets -0.5 and 0.5. With no icons
                // the loop does not run.
                buffNumPos = (cout + 1) * 0.5f;
                // Icons are spread one GridWidth apart around the middle; with 3 icons this
                // gives -1, 0, 1.
                dis = i + 1 - buffNumPos;
                m_buffList[i].transform.localPosition = new Vector3(dis * GridWidth, 0, 0);
            }
        }

        void OnDestroy()
        {
            m_buffGrid = null;
            if (m_buffList != null)
            {
                m_buffList.Clear();
                m_buffList = null;
            }
        }
    }
}
