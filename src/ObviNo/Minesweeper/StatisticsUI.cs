/*
 * Writes one set of game statistics into six serialized Text fields, showing a dash where a value
 * is missing or can't be computed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObviNo.Minesweeper
{
    public class StatisticsUI : MonoBehaviour
    {
        [SerializeField]
        Text games;
        [SerializeField]
        Text wins;
        [SerializeField]
        Text winRate;
        [SerializeField]
        Text time;
        [SerializeField]
        Text consecutive;
        [SerializeField]
        Text allTimeConsecutive;

        public void SetValues(int games, int wins, int? time, int consecutive, int allTimeConsecutive)
        {
            this.games.text = games.ToString();
            this.wins.text = wins.ToString();
            // The win rate is computed only when games is nonzero, which avoids a division by
            // zero. For example, 3 wins in 4 games gives 100 × 3 / 4 = 75, formatted with two
            // decimals and a percent sign.
            if(games != 0)
            {
                winRate.text = (100.0f * wins / games).ToString("N2") + "%";
            }
            else
            {
                winRate.text = "-";
            }
            // A null time is shown as a dash instead of a number.
            if(time.HasValue)
            {
                this.time.text = time.ToString();
            }
            else
            {
                this.time.text = "-";
            }
            this.consecutive.text = consecutive.ToString();
            this.allTimeConsecutive.text = allTimeConsecutive.ToString();
        }
    }
}
