using UnityEngine;
using UnityEngine.Advertisements;

namespace ObviNo.Monetization
{
    public class AdvertControl : MonoBehaviour
    {
        /// <summary>
        /// Set by the latest VideoAdvert call and replaced on each; every outcome below reports
        /// through it.
        /// </summary>
        private ConformationCallBack m_CallBack;

        public delegate void ConformationCallBack(bool confirmed);

        /// <summary>
        /// Prompts the user to view a video advert which counts as a revive.
        /// </summary>
        /// <param name="callBack"></param>
        public void VideoAdvert(ConformationCallBack callBack)
        {
            m_CallBack = callBack;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Calls the Unity Ad system.
        /// </summary>
        public void WatchAdvert()
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                //Auto closes after advert
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
            }
            else
            {
                m_CallBack(true);   //Give a free revive is no adverts are available
            }

            // Hides the panel next frame whether or not an advert plays; its result arrives later.
            StartCoroutine(SlowClose());
        }

        /// <summary>
        /// Skips the adverts.
        /// </summary>
        public void SkipAdvert()
        {
            if(m_CallBack != null)
                m_CallBack(false);

            // StartCoroutine errors on an inactive GameObject, so closing only runs while the
            // panel is shown.
            if (gameObject.activeSelf)
                StartCoroutine(SlowClose());
        }

        /// <summary>
        /// With adverts removed, the revive is granted without showing one.
        /// </summary>
        public void AddsRemoved()
        {
            if (m_CallBack != null)
                m_CallBack(true);

            if (gameObject.activeSelf)
                StartCoroutine(SlowClose());
        }

        private System.Collections.IEnumerator SlowClose()
        {
            yield return null;
            gameObject.SetActive(false);
        }

        private void HandleShowResult(ShowResult result)
        {
            // Only Skipped denies the revive; Finished and Failed both grant it.
            switch (result)
            {
                case ShowResult.Finished:
                    m_CallBack(true);   //Only get the revive if the add is watched in full.
                    break;
                case ShowResult.Skipped:
                    m_CallBack(false);
                    break;
                case ShowResult.Failed:
                    m_CallBack(true);   //If the advert fails give the revive anyway.
                    break;
            }
        }
    }
}
