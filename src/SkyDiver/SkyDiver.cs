/*
 * Moves the diver through a fixed chain of states. Start boards him on the helicopter and sets it
 * flying; the helicopter then calls ReadyForJump to hang him from the ladder. JumpButton acts only
 * in Hang and ParachuteButton only in FreeFall. Update lowers him in FreeFall or ParachuteControl
 * until his height reaches 0, and Land then picks success or game over. heliController and
 * uiController must be set before Start, which uses both.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SkyDiver
{
    /// <summary>
    /// The diver and the mission's controller: boards the helicopter, hangs at its ladder when it
    /// arrives, jumps, falls, opens the parachute and lands. Every change of state goes to the UI.
    /// </summary>
    public class SkyDiver : MonoBehaviour
    {
        public enum States
        {
            Idle,
            GetHeli,
            OnHeli,
            Hang,
            Jump,
            FreeFall,
            Parachute,
            ParachuteControl,
            Land
        }

        public static SkyDiver Instance;

        public States currentState;

        [HideInInspector]
        public SkyDiverHelicopter heliController;
        [HideInInspector]
        public SkyDiverUI uiController;

        public Transform mainCamera;

        public float freeFallSpeed = 20;
        public float verticalSpeedMin = 1, verticalSpeedMax = 10, verticalSpeed = 5;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // GetHeli and OnHeli are set in the same call, so the UI sees both states before the
            // first frame ends.
            ChangeState(States.GetHeli);
            HoldAt(heliController.playerHoldingPoint);
            ChangeState(States.OnHeli);
            heliController.WingsRotation(true);
            heliController.Fly();
        }

        void Update()
        {
            if (currentState == States.FreeFall || currentState == States.ParachuteControl)
            {
                // At freeFallSpeed 20 and a 1/60 s frame, the diver drops 0.333 units per frame;
                // under the parachute the slider-driven verticalSpeed is used instead.
                float fallSpeed = currentState == States.FreeFall ? freeFallSpeed : verticalSpeed;
                transform.position = transform.position - Vector3.up * fallSpeed * Time.deltaTime;
                ObjectLookAt(transform);

                if (transform.position.y <= 0)
                {
                    Land();
                }
            }
        }

        public void ObjectLookAt(Transform target)
        {
            mainCamera.LookAt(target);
        }

        // Called by the helicopter on arrival.
        public void ReadyForJump()
        {
            heliController.OpenDoor(true);
            HoldAt(heliController.ladder);
            ChangeState(States.Hang);
        }

        public void JumpButton()
        {
            if (currentState != States.Hang)
            {
                return;
            }

            // Unparenting keeps his world position, so he stops moving with the helicopter and
            // falls from where he hung.
            transform.SetParent(null);
            ChangeState(States.Jump);
            heliController.OpenDoor(false);
            ChangeState(States.FreeFall);
        }

        public void ParachuteButton()
        {
            if (currentState != States.FreeFall)
            {
                return;
            }

            ChangeState(States.Parachute);
            ChangeState(States.ParachuteControl);
        }

        public void Fadding()
        {
            Generic.ScreenFader.Instance.Fade();
        }

        // Under the parachute the mission is done; without it, game over.
        void Land()
        {
            // The state is read before ChangeState overwrites it with Land, which would otherwise
            // always look like a landing without a parachute.
            bool withParachute = currentState == States.ParachuteControl;
            ChangeState(States.Land);

            if (withParachute)
            {
                PlayerPrefs.SetString("AlreadyPlayed", "true");
                Fadding();
                SceneManager.LoadSceneAsync("Gameplay");
            }
            else
            {
                uiController.gameover.SetActive(true);
            }
        }

        void HoldAt(Transform point)
        {
            transform.SetParent(point);
            transform.localPosition = Vector3.zero;
        }

        void ChangeState(States state)
        {
            currentState = state;
            uiController.ChangeUI(state);
        }
    }
}
