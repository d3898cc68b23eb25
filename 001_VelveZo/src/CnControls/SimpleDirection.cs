/*
 * Lets the player steer the character by holding a single touch: once the touch has lasted
 * _delayControll seconds, each frame sends the character toward the world point under the pointer
 * and moves an effect image to follow it. A press only arms the timer when no virtual button is
 * held and nothing is selected. Steering also needs the ControllDirection setting at 1, a
 * controllable character and no active radio. Releasing the pointer, opening the radio or pausing
 * disarms the timer and hides the effect. It stops navigation if steering had begun and zeroes the
 * two axes registered with CnInputManager.
 */
using UnityEngine;
using VelveZo.Navigation2D;

namespace CnControls
{
    public class SimpleDirection : MonoBehaviour
    {
        /// <summary>
        /// Seconds the armed touch has been held; reset to 0 on release, radio or pause.
        /// </summary>
        private float _time = 0;
        public float Dead = 0.1f;
        [SerializeField] private float _delayControll = 1;
        public RectTransform ImageEffect;
        private GameObject _objectEffect;

        public string HorizontalAxisName = "Horizontal";
        public string VerticalAxisName = "Vertical";
        protected VirtualAxis HorizintalAxis;
        protected VirtualAxis VerticalAxis;

        /// <summary>
        /// Armed by a press in Update and cleared by the reset block; held time only accumulates
        /// while it is true.
        /// </summary>
        bool _startTimer;


        /// <summary>
        /// Last pointer position that fell inside the touch rect; a destination is only set on
        /// frames whose pointer still matches it.
        /// </summary>
        private Vector3 _lastMouseClickPos;
        private Vector3 _lastClickPos;

        private void OnEnable()
        {
            // ImageEffect must be assigned before enabling, since the effect object is taken from
            // it here.
            _objectEffect = ImageEffect.gameObject;
            // Axes are created once and reused, so enabling again registers the same instances.
            HorizintalAxis = HorizintalAxis ?? new VirtualAxis(HorizontalAxisName);
            VerticalAxis = VerticalAxis ?? new VirtualAxis(VerticalAxisName);
            CnInputManager.RegisterVirtualAxis(HorizintalAxis);
            CnInputManager.RegisterVirtualAxis(VerticalAxis);
        }

        void OnDisable()
        {
            CnInputManager.UnregisterVirtualAxis(HorizintalAxis);
            CnInputManager.UnregisterVirtualAxis(VerticalAxis);
        }

        public void Update()
        {
            // GetAnyButton keeps a press on a held virtual button, such as a SimpleButton, from
            // arming steering.
            if (Input.GetMouseButtonDown(0) && !CnInputManager.GetAnyButton())
            {
                if (PlayerCharacter.main != null)
                {
                    if (PlayerCharacter.main.CurrentSelection == null ||
                        !PlayerCharacter.main.CurrentSelection.IsAnySelected())
                    {
                        _startTimer = true;
                    }
                }
            }

            // ControllDirection counts as 1 when unset. Requiring exactly one touch means a second
            // finger halts steering without resetting the elapsed time.
            if (PlayerPrefs.GetInt("ControllDirection", 1) == 1 && _startTimer && Input.touchCount == 1)
            {
                if (PlayerCharacter.main != null && PlayerCharacter.main.isControllable)
                {
                    if (PlayerCharacter.main.actualRadio == null || !PlayerCharacter.main.actualRadio.activeSelf)
                    {
                        _time += Time.deltaTime;

                        // Example: with _delayControll 1, a touch held 0.8 seconds and released
                        // never steers, while one held 1.2 seconds has been steering for about 0.2
                        // seconds.
                        if (_time > _delayControll)
                        {
                            _objectEffect.SetActive(true);

                            if (PlayerCharacter.main != null && PlayerCharacter.main.isControllable)
                            {
                                // With no TouchRectController every pointer position counts;
                                // otherwise only positions whose world point lies in its rect are
                                // recorded.
                                if (TouchRectController.Controller == null ||
                                    TouchRectController.Controller.HitInRect(
                                        Camera.main.ScreenToWorldPoint(Input.mousePosition)))
                                {
                                    _lastMouseClickPos = Input.mousePosition;
                                }
                            }

                            // When the pointer is outside the rect, the stored position is stale
                            // and the equality fails, so no destination is set that frame, though
                            // the effect image still follows the pointer.
                            if (_lastMouseClickPos == Input.mousePosition)
                            {
                                // If the rect supplies Z, the destination is the pointer's world X
                                // and Y at the rect's depth; otherwise the nav mesh picks the
                                // closest construct position for the pointer's world point and
                                // ray.
                                if (TouchRectController.Controller != null &&
                                    TouchRectController.Controller.HitRect.UseZFromRect)
                                {
                                    var position =
                                        Camera.main.ScreenToWorldPoint(Input.mousePosition);
                                    _lastClickPos = new Vector3(position.x, position.y,
                                        TouchRectController.Controller.HitRect.transform.position.z);
                                    PlayerCharacter.main.SetDestination(_lastClickPos, false, NavMeshSurfaceType.Any);
                                }
                                else
                                {
                                    var position =
                                        PlayerCharacter.main.agentRef.navMesh.FindClosestConstructPositionInScreenSpace(
                                            Camera.main.ScreenToWorldPoint(Input.mousePosition),
                                            Camera.main.ScreenPointToRay(Input.mousePosition));
                                    PlayerCharacter.main.SetDestination(position, false, NavMeshSurfaceType.Any);
                                    _lastClickPos = position;
                                }

                                PlayerCharacter.main.navigationPoint.SetActive(false);
                            }

                            ImageEffect.position = Input.mousePosition;
                        }
                    }
                }
            }

            // An open radio or pause ends steering the same way as releasing the pointer, on every
            // frame either holds.
            if (Input.GetMouseButtonUp(0) ||
                (PlayerCharacter.main != null && ((PlayerCharacter.main.actualRadio != null && PlayerCharacter.main.actualRadio.activeSelf) || PlayerCharacter.main.isPause)))
            {
                // Navigation is stopped only if steering had started, so a release before the
                // delay leaves any existing path alone.
                if (PlayerCharacter.main != null && _objectEffect.activeSelf)
                {
                    PlayerCharacter.main.StopNavigator(true);
                }

                _time = 0;
                _objectEffect.SetActive(false);
                _startTimer = false;
                // Zeroing the registered axes means code reading them through CnInputManager sees
                // no input after steering ends.
                HorizintalAxis.Value = 0f;
                VerticalAxis.Value = 0f;
            }
        }
    }
}
