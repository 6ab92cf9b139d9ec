using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Generic
{
    /// <summary>
    /// Full-screen fade: Fade turns the image black and fades it back to clear over fadeTime.
    /// </summary>
    public class ScreenFader : MonoBehaviour
    {
        public static ScreenFader Instance;

        public Image fadeImage;
        [Range(0.1f, 5)]
        public float fadeTime = 1;

        void Awake()
        {
            Instance = this;
        }

        public void Fade()
        {
            StartCoroutine(FadeToClear());
        }

        IEnumerator FadeToClear()
        {
            for (float alpha = 1; alpha > 0; alpha -= Time.deltaTime / fadeTime)
            {
                fadeImage.color = new Color(0, 0, 0, alpha);
                yield return null;
            }

            fadeImage.color = Color.clear;
        }
    }
}
