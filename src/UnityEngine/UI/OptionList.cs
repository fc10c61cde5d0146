/*
 * Marks one of a list of Graphics as selected by recoloring it, returns the previous one to the
 * normal color, and reports the new index through onChange.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class OptionList : MonoBehaviour
    {
        [Serializable] public class MyIntEvent : UnityEvent<int> {}
        [SerializeField]
        Color normal = new Color(50.0f/256.0f,50.0f/256.0f,50.0f/256.0f,1);
        [SerializeField]
        Color selected = new Color(243.0f/256.0f,114.0f/256.0f,45.0f/256.0f,1);

        [SerializeField]
        List<Graphic> options;

        public MyIntEvent onChange;

        /// <summary>
        /// -1 means nothing is selected yet, so the first SetSelected has no earlier option to
        /// recolor.
        /// </summary>
        int m_Current = -1;


        public void SetSelected(int value)
        {
            // For example, with 3 options a value of 3 throws here before any color changes or
            // event fires.
            if(value >= options.Count)
            {
                throw new IndexOutOfRangeException("Option list only has " + options.Count + " Options");
            }
            if(m_Current != -1)
            {
                options[m_Current].color = normal;
            }
            options[value].color = selected;
            m_Current = value;
            onChange.Invoke(m_Current);
        }
    }
}
