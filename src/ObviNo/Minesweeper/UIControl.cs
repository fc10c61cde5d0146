using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObviNo.Geometry;
using ObviNo.Events;
using ObviNo.Monetization;

namespace ObviNo.Minesweeper
{
    public class UIControl : MonoBehaviour
    {
        [SerializeField]
        MineGlobe globe;
        [SerializeField]
        GameObject settingsMenu;
        [SerializeField]
        GameObject optionsMenu;
        [SerializeField]
        VictoryUI victoryUI;
        [SerializeField]
        AdvertControl adverts;

        [SerializeField]
        OptionList sizeOption;
        [SerializeField]
        OptionList shapeOption;
        [SerializeField]
        OptionList densityOption;

        [SerializeField]
        Text timeDisplay;
        [SerializeField]
        Text minesCount;
		[SerializeField]
		StatisticsUI statistics;

        TileGrid.Shape selectedShape;
        MineGlobe.GlobeSize selectedSize;
        MineGlobe.MineDensity selectedDensity;
        bool switchPending;

        [SerializeField]
        ConformationPopup conformation;
        [SerializeField]
        Toggle[] defusers;
		[SerializeField]
		Toggle doubleTap;
		[SerializeField]
		Toggle twoFinger;
		[SerializeField]
		Toggle resetWarning;
		[SerializeField]
		Toggle batterySaver;
		[SerializeField]
		Toggle hapticFeedback;
		[SerializeField]
		Toggle spherizedCube;
        [SerializeField]
        Text lifeTime;

        void LateUpdate()
        {
            timeDisplay.text = Mathf.FloorToInt(GameControl.Instance.GameTime).ToString("00000");
            minesCount.text = Mathf.Max(0, globe.MineCount - globe.Flagged).ToString("0000");
        }

        public void SetDensity(int density)
        {
            selectedDensity = (MineGlobe.MineDensity)density;
            LoadStats(selectedShape, selectedSize, selectedDensity);
        }

        public void SetSize(int size)
        {
            selectedSize = (MineGlobe.GlobeSize)size;
            LoadStats(selectedShape, selectedSize, selectedDensity);
        }

        public void SetShape(int shape)
        {
            selectedShape = (TileGrid.Shape)shape;
            LoadStats(selectedShape, selectedSize, selectedDensity);
        }

        public void UpdateLives()
        {
            uint lives = GameControl.Instance.Lives;
            for(int i = 0; i < defusers.Length; i++)
            {
                defusers[i].isOn = lives > i;
            }
        }

        public void UpdateLifeTime(int minutes)
        {
            lifeTime.text = minutes.ToString("00");
        }

        void RefreshUI()
        {
            sizeOption.SetSelected((int)globe.Size);
            shapeOption.SetSelected((int)globe.TileShape);
            densityOption.SetSelected((int)globe.Density);
            selectedShape = globe.TileShape;
            selectedSize = globe.Size;
            selectedDensity = globe.Density;
            LoadStats(globe.TileShape, globe.Size, globe.Density);
        }

        void LoadStats(TileGrid.Shape shape, MineGlobe.GlobeSize size, MineGlobe.MineDensity density)
        {
            int games, wins, consecutive, allTimeConsecutive;
            int? time;
            GameControl.Instance.RetriveStats(shape, size, density, out games, out wins, out time, out consecutive, out allTimeConsecutive);
            statistics.SetValues(games, wins, time, consecutive, allTimeConsecutive);
        }

        #region Game Control

        public void Reset()
        {
            if(globe.State == MineGlobe.GlobeState.active)
            {
                if(GameControl.Instance.ShowLossWarning)
                {
                    conformation.HideableRequest(ResetRequestResult, "Are you sure you want to forfeit the current game?");
                }
                else
                {
                    ResetRequestResult(true, false);
                }
            }
            else
            {
                ResetRequestResult(true, false);
            }
        }

        public void DisplayQuit()
        {
            conformation.Request(QuitGameResult, "Are you sure you want to quit the game?");
        }

        void QuitGameResult(bool quit)
        {
            if(quit)
            {
                Application.Quit();
            }
        }

        void HandelAdvertResult(bool giveRewards)
        {
            if(giveRewards)
            {
                if(globe.State == MineGlobe.GlobeState.active)
                {
                    GameControl.Instance.RecordGame(false, globe.TileShape, globe.Size, globe.Density);
                }
                ResetAction();
                GameControl.Instance.SetGracePeriod();
            }
        }

        void ResetRequestResult(bool result, bool hide)
        {
            if(result)
            {
                //if the game has been interacted with
                if(globe.State != MineGlobe.GlobeState.fresh && globe.State != MineGlobe.GlobeState.victory && !GameControl.Instance.IsInGrace())
                {
                    if(GameControl.Instance.IsPremium() || GameControl.Instance.RequestLife())
                    {
                        if(globe.State == MineGlobe.GlobeState.active)
                        {
                            GameControl.Instance.RecordGame(false, globe.TileShape, globe.Size, globe.Density);
                        }
                        ResetAction();
                    }
                    else
                    {
                        adverts.VideoAdvert(HandelAdvertResult);
                    }
                }
                else
                {
                    ResetAction();
                }
            }
            if(hide)
            {
                GameControl.Instance.ShowLossWarning = false;
            }
        }

        void ResetAction()
        {
            // The chosen settings replace the globe's only now, after the forfeit is recorded
            // under the ones played.
            if(switchPending)
            {
                globe.TileShape = selectedShape;
                globe.Size = selectedSize;
                globe.Density = selectedDensity;
                switchPending = false;
            }
            GameControl.Instance.ResetTime();
            timeDisplay.text = "0";
            globe.CreateNewMineGlobe();
            minesCount.text = globe.MineCount.ToString();
            EventManager.ResetGame();
            GameControl.Instance.SaveGameState();
        }

        public void SwitchReset()
        {
            switchPending = true;
            ResetRequestResult(true, false);
        }

		public void EnableSettingMenu(bool enabled)
		{
			if (enabled)
			{
				RefreshUI();
				settingsMenu.SetActive(true);
			}
			else
			{
				if(selectedShape != globe.TileShape || selectedSize != globe.Size || selectedDensity != globe.Density)
				{
					if(globe.State != MineGlobe.GlobeState.active)
					{
						SwitchReset();
					}
					else
					{
						conformation.Request(SwitchConformation, "Forfeit current game and reset with new settings?");
					}
				}
				StartCoroutine(SlowCloseSettings());
			}
		}

		IEnumerator SlowCloseSettings()
		{
			yield return null;
			settingsMenu.SetActive(false);
		}

		public void EnableOptionsMenu(bool enabled)
		{
			if (enabled)
			{
				optionsMenu.SetActive(true);
				RefreshOptionUI();
			}
			else
			{
				StartCoroutine(SlowCloseOptions());
			}
		}

        void RefreshOptionUI()
        {
			doubleTap.isOn = GameControl.Instance.DoubleTapMode;
			twoFinger.isOn = GameControl.Instance.TwoFingerMode;
			resetWarning.isOn = GameControl.Instance.ShowLossWarning;
			batterySaver.isOn = GameControl.Instance.BatterySaver;
			hapticFeedback.isOn = GameControl.Instance.HapticFeedback;
			spherizedCube.isOn = GameControl.Instance.SpherizedCube;
        }

		IEnumerator SlowCloseOptions()
		{
			yield return null;
			optionsMenu.SetActive(false);
		}

		void SwitchConformation(bool result)
		{
			if (result)
			{
				SwitchReset();
			}
		}

		public void ResetStatsRequest()
		{
			conformation.Request(ResetConformation, "Reset statistics for current game settings?");
		}

		void ResetConformation(bool result)
		{
			if (result)
			{
				ConfirmedStatsReset();
			}
		}

		void ConfirmedStatsReset()
        {
            GameControl.Instance.ResetStats(selectedShape, selectedSize, selectedDensity);
            LoadStats(selectedShape, selectedSize, selectedDensity);
        }

		public void QuitApplication()
		{
			Application.Quit();
		}

		public void GameLossWarning(bool active)
		{
			GameControl.Instance.ShowLossWarning = active;
            GameControl.Instance.SaveGamePrefrences();
		}

		public void DoubleTapMode(bool active)
		{
			GameControl.Instance.DoubleTapMode = active;
            GameControl.Instance.SaveGamePrefrences();
		}

		public void TwoFingerMode(bool active)
		{
			GameControl.Instance.TwoFingerMode = active;
            GameControl.Instance.SaveGamePrefrences();
		}

		public void HapticFeedback(bool active)
		{
			GameControl.Instance.HapticFeedback = active;
            GameControl.Instance.SaveGamePrefrences();
		}

		public void BatterySaverMode(bool active)
		{
			GameControl.Instance.BatterySaverMode(active);
            GameControl.Instance.SaveGamePrefrences();
		}

		public void SpherizedCube(bool active)
		{
			GameControl.Instance.SetSpherizedCube(active);
            GameControl.Instance.SaveGamePrefrences();
		}

		public void VictoryUI(int time, bool timeRecord, int consecutive, bool consecutiveRecord)
		{
			victoryUI.Victory(time, timeRecord, consecutive, consecutiveRecord);
		}

        public void BuyPremium()
        {
            GameControl.Instance.Store.BuyPremium(PurchaceResult);
            GameControl.Instance.SaveGamePrefrences();
        }

        void PurchaceResult(bool purchaced, string args)
        {
            if(purchaced)
            {
                adverts.AddsRemoved();
            }
        }

        void BigVibrate()
        {
            #if UNITY_IOS || UNITY_ANDROID
            Handheld.Vibrate();
            #endif
        }

		# endregion
	}
}
