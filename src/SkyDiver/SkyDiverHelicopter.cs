/*
 * Moves a helicopter through a frame-by-frame state machine. After Fly() it waits, climbs halfway
 * to the target height, then flies to targetPostion while turning toward it. On arrival it fades
 * the screen, snaps to the target rotation, calls SkyDiver.ReadyForJump and stops the rotors.
 * Rotor spin and the non-animator door swing are separate coroutines: each processes one frame,
 * then restarts itself until a flag or state ends it. Awake registers with SkyDiver.Instance, so
 * that singleton must already exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SkyDiver
{
    public class SkyDiverHelicopter : MonoBehaviour
    {
        /// <summary>
        /// Rotor entry: rotation is a per-second Euler rate applied to wingTransform each frame
        /// while spinning; null transforms are skipped.
        /// </summary>
        [System.Serializable]
        public class Wings
        {
            public string name = "wing";
            public Transform wingTransform;
            public Vector3 rotation;
        }

        /// <summary>
        /// Door entry for the non-animator path: local Euler angles are interpolated between
        /// closeAngle and openAngle.
        /// </summary>
        [System.Serializable]
        public class Door
        {
            public string name;
            public Transform doorTransform;
            public Vector3 openAngle, closeAngle;
        }

        /// <summary>
        /// Controller steps Idle, Fly, Target, Jump in that order. Jump is terminal and ends the
        /// Controller loop.
        /// </summary>
        public enum States
        {
            Idle,
            Fly,
            Target,
            Jump
        }

        /// <summary>
        /// Each step moves speed × fixedDeltaTime units toward the current goal; see the Lerp
        /// fraction in Controller.
        /// </summary>
        [Range(0, 30)]
        public float speed = 6;

        public States currentState;

        [HideInInspector]
        public Vector3 cameraPosition;

        public Transform targetPostion;
        public Transform playerHoldingPoint;
        public Transform ladder;

        public List<Wings> wings;

        /// <summary>
        /// upPosition is the climb waypoint set in Idle. lookRotation is the heading captured when
        /// Fly reaches it.
        /// </summary>
        private Vector3 upPosition;
        private Quaternion lookRotation;
        private float currentSpeed;
        private bool isWingsRotate;

        // Only For Door
        [Header("Door")]
        public bool isDoorAnimator;
        public List<Door> doors;
        public Animator doorAnimator;
        [Range(1, 10)]
        public float doorOpenCloseSpeed = 1;

        /// <summary>
        /// isDone ends the manual swing loop, isOpen sets its direction and tempDoorSpeed
        /// accumulates its progress.
        /// </summary>
        private bool isDone = false;
        private bool isOpen;
        private float tempDoorSpeed = 0;

        void Awake()
        {
            SkyDiver.Instance.heliController = this;
        }

        /// <summary>
        /// Runs from whatever currentState holds; it must be Idle for the climb waypoint to be
        /// computed first.
        /// </summary>
        public void Fly()
        {
            StopCoroutine(Controller());
            StartCoroutine(Controller());
        }

        /// <summary>
        /// Each run does one step of the current state, yields a frame and starts itself again
        /// unless the state is Jump.
        /// </summary>
        IEnumerator Controller()
        {
            switch (currentState)
            {
                case States.Idle:
                    {
                        // The waypoint keeps x and z and rises halfway to the target: from y = 10
                        // toward a target at y = 50 it is y = 30.
                        upPosition = new Vector3(transform.position.x, transform.position.y + (targetPostion.position.y - transform.position.y) / 2, transform.position.z);

                        yield return new WaitForSeconds(2.5f);

                        currentState = States.Fly;

                        break;
                    }

                case States.Fly:
                    {
                        SkyDiver.Instance.ObjectLookAt(transform);

                        // The fraction is one step divided by the remaining distance, so every
                        // frame covers speed × fixedDeltaTime units. With speed 6 and
                        // fixedDeltaTime 0.02, that is 0.12 units, or 0.012 of a 10-unit gap. Once
                        // the gap is shorter than one step, the fraction passes 1 and Lerp clamps
                        // to the waypoint.
                        transform.position = Vector3.Lerp(transform.position, upPosition, (Time.fixedDeltaTime / Vector3.Distance(transform.position, upPosition) * speed));

                        // This leg ends only when Equals reports an exact match with the waypoint.
                        if (transform.position.Equals(upPosition))
                        {
                            currentState = States.Target;
                            // The heading is fixed once, from the waypoint toward the target, and
                            // the Target state eases toward it.
                            lookRotation = Quaternion.LookRotation((targetPostion.position - transform.position).normalized);
                        }

                        break;
                    }

                case States.Target:
                    {
                        SkyDiver.Instance.ObjectLookAt(transform);
                        transform.position = Vector3.Lerp(transform.position, targetPostion.position, (Time.fixedDeltaTime / Vector3.Distance(transform.position, targetPostion.position)) * speed);

                        // Each frame covers a fixedDeltaTime share of the remaining angle, so the
                        // turn slows as it closes. The snap on arrival settles the final rotation.
                        transform.localRotation = Quaternion.Lerp(transform.localRotation,
                            lookRotation, Time.fixedDeltaTime);

                        if (transform.position.Equals(targetPostion.position))
                        {
                            // Order on arrival: fade, snap to the target's local rotation, hand
                            // over to ReadyForJump, enter Jump so the loop ends, then stop the
                            // rotors.
                            Generic.ScreenFader.Instance.Fade();
                            transform.localRotation = targetPostion.localRotation;
                            // Ready For Jump
                            SkyDiver.Instance.ReadyForJump();
                            currentState = States.Jump;
                            WingsRotation(false);
                        }

                        break;
                    }
                case States.Jump:
                    {

                        break;
                    }

            }

            yield return null;

            StopCoroutine(Controller());

            if (!currentState.Equals(States.Jump))
            {
                StopCoroutine(Controller());
                StartCoroutine(Controller());
            }
        }

        /// <summary>
        /// With false, Rotation still runs one more frame and applies one last rotation step before
        /// it stops.
        /// </summary>
        public void WingsRotation(bool isTrue)
        {
            isWingsRotate = isTrue;
            StopCoroutine(Rotation());
            StartCoroutine(Rotation());
        }

        IEnumerator Rotation()
        {
            yield return null;

            WingsRotation();

            if (isWingsRotate)
            {
                StopCoroutine(Rotation());
                StartCoroutine(Rotation());
            }
            else
            {
                StopCoroutine(Rotation());
            }
        }

        /// <summary>
        /// The rate is scaled by deltaTime, so a rotation of (0, 720, 0) turns a rotor twice per
        /// second.
        /// </summary>
        void WingsRotation()
        {
            for (int i = 0; i < wings.Count; i++)
            {
                if (wings[i].wingTransform != null)
                {
                    wings[i].wingTransform.Rotate(wings[i].rotation * Time.deltaTime);
                }
            }
        }

        /// <summary>
        /// With an animator, the IsOpen bool drives the door. Otherwise progress resets to 0 and
        /// the manual swing restarts from the start angle for its direction.
        /// </summary>
        public void OpenDoor(bool isOpen)
        {
            isDone = false;
            this.isOpen = isOpen;

            if (isDoorAnimator)
            {
                doorAnimator.SetBool("IsOpen", isOpen);
            }
            else
            {
                tempDoorSpeed = 0;
                StopCoroutine(AutomaticDoorSystem());
                StartCoroutine(AutomaticDoorSystem());
            }
        }

        /// <summary>
        /// Runs one frame of the manual swing, then starts again while isDone is false.
        /// </summary>
        IEnumerator AutomaticDoorSystem()
        {
            // Progress grows once per frame, so all doors swing in step.
            tempDoorSpeed += Time.deltaTime * doorOpenCloseSpeed;

            for (int i = 0; i < doors.Count; i++)
            {
                if (doors[i].doorTransform)
                {
                    if (isOpen)
                    {
                        // Lerp fraction is tempDoorSpeed/20, so the swing takes 20 /
                        // doorOpenCloseSpeed seconds. Lerp clamps past 1.
                        doors[i].doorTransform.localEulerAngles = Vector3.Lerp(doors[i].closeAngle, doors[i].openAngle, tempDoorSpeed / 20);

                        // Euler readback normalizes angles to 0–360, so the end angle is read
                        // back the same way before they are compared.
                        if (doors[i].doorTransform.localEulerAngles.Equals(Quaternion.Euler(doors[i].openAngle).eulerAngles))
                        {
                            isDone = true;
                        }


                    }
                    else
                    {
                        // Closing mirrors opening with the endpoints swapped and the same
                        // normalized end-angle comparison.
                        doors[i].doorTransform.localEulerAngles = Vector3.Lerp(doors[i].openAngle, doors[i].closeAngle, tempDoorSpeed / 20);
                        if (doors[i].doorTransform.localEulerAngles.Equals(Quaternion.Euler(doors[i].closeAngle).eulerAngles))
                        {
                            isDone = true;
                        }
                    }
                }
            }

            yield return null;

            StopCoroutine(AutomaticDoorSystem());

            // Continues on the next frame until a door has reported reaching its end angle.
            if (!isDone)
            {


                StopCoroutine(AutomaticDoorSystem());
                StartCoroutine(AutomaticDoorSystem());
            }

        }
    }
}
