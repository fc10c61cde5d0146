/*
 * Shows a yes/no question panel and passes the answer to one stored callback. Request takes a
 * plain callback, while HideableRequest also shows a toggle whose state goes back with the answer.
 * Each request clears the other kind's callback, so Result calls only the most recent one. The
 * panel then closes one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using ObviNo.Minesweeper;
using UnityEngine;

namespace UnityEngine.UI
{
    public class ConformationPopup : MonoBehaviour
    {
        public delegate void ConformationCallBack(bool confirmed);
        public delegate void ConformationWithHideCallBack(bool confirmed, bool hide);

        [SerializeField]
        private Text questionText;
        [SerializeField]
        private GameObject hideUI;
        [SerializeField]
        private Toggle hideToggle;

        private bool m_ToggleState;
        private ConformationCallBack m_CallBack;
        private ConformationWithHideCallBack m_HideCallBack;

        public void Request(ConformationCallBack callBack, string question)
        {
            questionText.text = question;
            this.gameObject.SetActive(true);
            hideUI.SetActive(false);
            m_CallBack = callBack;
            m_HideCallBack = null;
        }

        public void HideableRequest(ConformationWithHideCallBack callBack, string question)
        {
            questionText.text = question;
            this.gameObject.SetActive(true);
            hideUI.SetActive(true);
            // The toggle and m_ToggleState are both reset to false, so what is shown and what is
            // passed on start out equal.
            hideToggle.isOn = false;
            m_ToggleState = false;
            m_HideCallBack = callBack;
            m_CallBack = null;
        }

        /// <summary>
        /// If neither callback is set, nothing is called and the panel just closes.
        /// </summary>
        public void Result(bool confimed)
        {
            if(m_CallBack != null)
            {
                m_CallBack(confimed);
            }
            else if(m_HideCallBack != null)
            {
                // m_ToggleState holds the last value given to ToggleState since this request
                // opened, or false if it was never called.
                m_HideCallBack(confimed, m_ToggleState);
            }
            // Deactivation is delayed by one frame through SlowClose.
            StartCoroutine(SlowClose());
        }

        public void ToggleState(bool state)
        {
            m_ToggleState = state;
        }

        IEnumerator SlowClose()
        {
            yield return null;
            gameObject.SetActive(false);
        }

    }
}
