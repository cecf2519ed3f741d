/*
 * Shows the loading screen: a random tip, a progress slider with an effect thumb, and a status
 * label for resource checks and updates. SetUpdateLabel shows the status label and hides the
 * slider, while UpdateProgress does the reverse and sets the slider fraction. When progress
 * reaches the total, the stage stored in the controller's model decides whether the screen is
 * released or the slider reset. Unlike the base view, the mask stays hidden on Show.
 */
using UnityEngine;
using System;
using Bow.Data;
using Bow.Data.Table;
using System.Collections.Generic;
using LuaFramework;
using Bow.LuaToCS;
using Bow.UI.Interface;
using Bow.Util;
using Bow;

namespace Bow.UI
{
    public class LoadingView : UIView
    {
        #region Field

        [UIWidgetAttribute("ContentLabel")]
        UILabel m_contentLabel;

        [UIWidgetAttribute("CheckUpdateLabel")]
        UILabel m_checkUpdateLabel;

        [UIWidgetAttribute("Slider")]
        UISlider m_Slider;

        [UIWidgetAttribute("GameObject")]
        UIWidget m_GameObject;

        [UIWidgetAttribute("LoadBg")]
        UISprite m_LoadBg;

        [UIWidgetAttribute("Fore")]
        UISprite m_Fore;

        [UIWidgetAttribute("LoadLabel")]
        UILabel m_loadLabel;

        List<string> m_textList = new List<string>();
        #endregion

        #region 主体功能
        /// <summary>
        /// Replaces the base load to start the login background music first and to pass true where
        /// the base passes false to the pool, for both the UI and the mask.
        /// </summary>
        internal override void Load(string prefabName, Transform root, IUIController control)
        {
            LuaToCSFunction.PlayBgMusic("login", false, true);
            uiControl = control;
            if (ui != null)
            {
                GameObject.Destroy(ui);
            }
            ui = ObjectPoolManager.Instance.LoadObjectByName(prefabName, root, true);
            
            this.prefabName = prefabName;
            ui.transform.localPosition = Vector3.zero;
            ui.transform.localScale = Vector3.one;

            LoadUIWidget();
            CreatMask();
        }

        /// <summary>
        /// Hides the base CreatMask rather than overriding it; this class's Load calls this
        /// version.
        /// </summary>
        private void CreatMask()
        {
            if (m_mask == null)
            {
                m_mask = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.GameMask,ui.transform,true);
            }
            m_mask.transform.localPosition = Vector3.zero;
            m_mask.transform.localScale = Vector3.one;
        }

        internal void Init()
        {
            m_textList.Add("Bind your account to your email in \"Settings\"");
            m_textList.Add("You can rersearch technologies in Tech Lab");
            m_textList.Add("The deployment of the units is the key to victory");
            m_textList.Add("\"Rage\" received when our soldiers were killed");
            m_textList.Add("\"Coins\" received when enemies were killed");
            m_textList.Add("Coins consumed when you dispatch guards and dragons");
            m_textList.Add("Conquer enemies' castle to win");
            m_textList.Add("A certain amount of coins will be returned after you disbanded your guards");
            m_textList.Add("Dragons only attack the castle");
            m_textList.Add("Knights and dragons will return to Altar after death");
            m_textList.Add("Technology development will make you stronger");
            m_textList.Add("Any questions? Check \"Help\"");


            // Random.Range with ints excludes the upper bound, so the index runs from 0 to 11 for
            // the twelve tips added above.
            int tipIndex = UnityEngine.Random.Range(0, m_textList.Count);
            m_contentLabel.text = m_textList[tipIndex];
            // The loaded effect becomes the slider's thumb, and its RenderQueueModifier targets
            // the foreground sprite.
            GameObject thumb = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName("Effect/AngerAdd/LoadEffect",
                                                        m_Slider.transform, true);
            thumb.transform.localPosition = Vector3.zero;
            m_Slider.thumb = thumb.transform;
            thumb.transform.GetComponent<RenderQueueModifier>().Target = m_Fore;
        }
        public void SetUpdateLabel(string value, LoadState state)
        {
            m_checkUpdateLabel.gameObject.SetActive(true);
            m_Slider.gameObject.SetActive(false);
            m_checkUpdateLabel.text = value;
            // Check_Res mirrors the text into the load label, Update shows a fixed text, and Unzip
            // leaves that label as it was.
            if (state == LoadState.Check_Res)
            {
                m_loadLabel.text = value;
            }
            else if (state == LoadState.Update)
            {
                m_loadLabel.text = "Update...";
            }
        }
        public void UpdateProgress(int doneCount, int sum)
        {
            m_checkUpdateLabel.gameObject.SetActive(false);
            m_Slider.gameObject.SetActive(true);
            // A sum of 0 gives NaN or infinity here. For example, doneCount 3 and sum 4 gives 0.75.
            m_Slider.value = (float)doneCount / sum * 1.0f;
            // Equal counts end the load, and so does doneCount above sum; for example, 4 of 4 sets
            // the slider to 1 and then calls TweenFinished.
            if (doneCount >= sum)
            {
                TweenFinished();
            }
        }
        void TweenFinished()
        {
            // The stage was stored by the controller's SetUpdateInfo; only the Update stage
            // releases the screen, and other stages set the slider back to empty.
            if ((uiControl as LoadingController).uiModel.LoadState == LoadState.Update)
            {
                GUIManager.Instance.LoadingView.Release();
            }
            else
            {
                m_Slider.value = 0;
            }
        }

        internal override void Show()
        {
            SetMaskShow(false);
            base.Show();
        }
        #endregion
    }
}
