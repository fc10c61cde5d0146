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
            EventManager.OnReset += Disable;
        }
        
		public void Victory(int t, bool tRec, int c, bool cRec)
		{
			time.text = t.ToString();
			consecutive.text = c.ToString();

			this.gameObject.SetActive(true);
			timeRecord.SetActive(tRec);
			consecutiveRecord.SetActive(cRec);
		}

		void Disable()
		{
			this.gameObject.SetActive(false);
		}
    }
}
