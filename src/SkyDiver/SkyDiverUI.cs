/*
 * Connects the sky-diving scene's UI to the SkyDiver singleton. It registers itself in Awake and
 * sets the vertical speed slider from SkyDiver's limits in Start. It forwards button and slider
 * events to SkyDiver and shows or hides controls as ChangeUI receives each SkyDiver state. Input
 * schemes are GameObjects in inputControls indexed by the InputType value. ChangeInputControls
 * leaves only the selected one active. Scene exits go through AdsManager when it exists, and a
 * PlayerPrefs string flag decides whether the skip button is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;

namespace SkyDiver
{
    public class SkyDiverUI : MonoBehaviour
    {
        /// <summary>
        /// The values 0, 1 and 2 index inputControls, so that list must hold the joystick, tilt and
        /// touch objects in this order.
        /// </summary>
        public enum InputType
        {
            Joystick,
            Tilt,
            Touch
        }

        [System.Serializable]
        public class UIElements
        {
            public GameObject updownSlider;
            public GameObject jumpButton;
            public GameObject parachuteButton;
        }

        public InputType inputType;
        public UIElements uiElements;
        public GameObject PopUp;
        public GameObject gameover;
        public GameObject skipBtn;
        public List <GameObject> inputControls;
        public Slider gravitySlider;

        /// <summary>
        /// Needs SkyDiver.Instance to already exist. On the first run it creates AlreadyPlayed as
        /// "false", so Start always reads a stored value.
        /// </summary>
        void Awake()
        {
            SkyDiver.Instance.uiController = this;

            if (!PlayerPrefs.HasKey("AlreadyPlayed"))
            {
                PlayerPrefs.SetString("AlreadyPlayed", "false");
            }
        }
        // Use this for initialization
        void Start()
        {
            if (gravitySlider)
            {
                // The slider range matches SkyDiver's vertical speed limits, so
                // OnSliderValueChange only writes values inside them.
                gravitySlider.minValue = SkyDiver.Instance.verticalSpeedMin;
                gravitySlider.maxValue = SkyDiver.Instance.verticalSpeedMax;
                gravitySlider.value = SkyDiver.Instance.verticalSpeed;
            }

            // The flag is a string; any value other than exactly "true" hides the skip button.
            if (PlayerPrefs.GetString("AlreadyPlayed").Equals("true"))
            {
                skipBtn.SetActive(true);
            }
            else
            {
                skipBtn.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing without AdsManager.Instance; otherwise it logs the mission-failed event and
        /// loads build index 0.
        /// </summary>
        public void LoadMainMainMenu()
        {
            if (AdsManager.Instance)
            {
                AdsManager.Instance.OnLoading();
                AdsManager.Instance.SetEvent("SkyDrive_Mission_failed");
                AdsManager.Instance.LoadScene(0);
            }
        }

        public void Replay()
        {
            if (AdsManager.Instance)
            {
                AdsManager.Instance.OnReplayButton();
                AdsManager.Instance.SetEvent("SkyDrive_Mission_Replay");
                // Both branches reload the current scene; only the ads calls differ.
                Application.LoadLevel(Application.loadedLevel);
            }
            else
            {
                Application.LoadLevel(Application.loadedLevel);
            }
        }

        public void Skiped()
        {
            // Starts SkyDiver's fade and the async Gameplay load in the same frame, without
            // waiting for either.
            SkyDiver.Instance.Fadding();
            SceneManager.LoadSceneAsync("Gameplay");

        }

        public void OnJumpButtonClick()
        {
            SkyDiver.Instance.JumpButton();
        }

        public void OnParachuteButtonClick()
        {
            SkyDiver.Instance.ParachuteButton();
        }
        public void OnSliderValueChange()
        {
            SkyDiver.Instance.verticalSpeed = gravitySlider.value;
        }

        public void OnSliderHandleClick()
        {
            print("i am here");
        }

        /// <summary>
        /// The index is cast straight to InputType, and the enum's GetHashCode returns its
        /// underlying value, so Tilt selects inputControls[1]. An index outside the list makes the
        /// lookup throw.
        /// </summary>
        public void ChangeInputControls(int Index)
        {
            inputType = (InputType)Index;

            DeactiveInputsControl();

            inputControls[inputType.GetHashCode()].SetActive(true);
        }

        /// <summary>
        /// Deactivates each non-null entry that is active in the hierarchy; null entries are
        /// skipped.
        /// </summary>
        void DeactiveInputsControl()
        {
            for (int i = 0; i < inputControls.Count; i++)
            {
                if (inputControls[i] && inputControls[i].activeInHierarchy)
                {
                    inputControls[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Adds UI as the dive goes on: the jump button when hanging, the parachute button in free
        /// fall, then the slider and input scheme. GetHeli clears the input controls, OnHeli shows
        /// PopUp, and Land hides the three dive elements. Idle, Jump and ParachuteControl change
        /// nothing.
        /// </summary>
        public void ChangeUI(SkyDiver.States current)
        {
            switch (current)
            {
                case SkyDiver.States.Idle:
                    {
                        break;
                    }
                case SkyDiver.States.GetHeli:
                    {
                        DeactiveInputsControl();
                        break;
                    }

                case SkyDiver.States.OnHeli:
                    {
                        PopUp.SetActive(true);
                        break;
                    }

                case SkyDiver.States.Hang:
                    {
                        uiElements.jumpButton.SetActive(true);
                        break;
                    }

                case SkyDiver.States.Jump:
                    {
                        break;
                    }

                case SkyDiver.States.FreeFall:
                    {
                        uiElements.parachuteButton.SetActive(true);
                        break;
                    }

                case SkyDiver.States.Parachute:
                    {
                        // Re-applies the stored inputType, so the chosen scheme's object is the
                        // only input control left active.
                        uiElements.updownSlider.SetActive(true);

                        // Change Controller here
                        ChangeInputControls(inputType.GetHashCode());

                        break;
                    }

                case SkyDiver.States.ParachuteControl:
                    {
                        break;
                    }

                case SkyDiver.States.Land:
                    {
                        uiElements.updownSlider.SetActive(false);
                        uiElements.jumpButton.SetActive(false);
                        uiElements.parachuteButton.SetActive(false);

                        break;
                    }
            }
        }
    }
}
