/*
 * Fills in the victory panel's time and consecutive-count texts, then shows the panel with each
 * record marker on or off. The panel hides itself whenever EventManager.OnReset fires.
 */
using UnityEngine;
using ObviNo.Events;
using UnityEngine.UI;

namespace ObviNo.Minesweeper
{
    public class VictoryUI : MonoBehaviour
    {
		[SerializeField]
		Text time;
		[SerializeField]
		GameObject timeRecord;
		[SerializeField]
		Text consecutive;
		[SerializeField]
		GameObject consecutiveRecord;

        void Start()
        {
            // The handler is registered in Start, once the object has first started. After that it
            // stays registered while the panel is inactive, so a reset can still reach Disable.
            EventManager.OnReset += Disable;
        }
        
		public void Victory(int time, bool timeRecord, int consecutive, bool consecutiveRecord)
		{
			this.time.text = time.ToString();
			this.consecutive.text = consecutive.ToString();

			this.gameObject.SetActive(true);
			this.timeRecord.SetActive(timeRecord);
			this.consecutiveRecord.SetActive(consecutiveRecord);
		}

		void Disable()
		{
			this.gameObject.SetActive(false);
		}
    }
}
