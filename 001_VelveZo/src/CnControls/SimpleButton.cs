/*
 * Turns pointer presses on a UI element into a named virtual button that CnInputManager can poll,
 * and gives the element visual feedback. Pointer down presses the button and marks it selected.
 * Leaving the element clears that mark, so a later pointer up cancels the press instead of
 * releasing it. Feedback is either a color tint or a sprite swap. In radio mode every pointer
 * event flashes the highlight color, Update restores the normal color after radioHideTime seconds,
 * and the sprite follows whether the player's radio object is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CnControls
{
    public class SimpleButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerExitHandler,
    IPointerEnterHandler
    {
        public string ButtonName = "Jump";

        [SerializeField] bool _colorHighlited;
        [SerializeField] bool _isRadio;

        [SerializeField] Color _normalColor;
        [SerializeField] Color _highlightedColor;
        [SerializeField] Image _sourceImage;
        [SerializeField] Sprite _normal;
        [SerializeField] Sprite _highlighted;

        public float radioHideTime = 2f;
        /// <summary>
        /// Starts equal to radioHideTime's default, so the flash timer starts out idle; radio
        /// pointer events reset it to 0 to begin a new flash.
        /// </summary>
        float _hideTime = 2f;
        /// <summary>
        /// Set only by pointer down and cleared by pointer exit; it decides whether pointer up
        /// releases or cancels the press.
        /// </summary>
        bool _selected;
        /// <summary>
        /// Created once and kept across disable and enable, so the same instance is registered
        /// again each time.
        /// </summary>
        VirtualButton _virtualButton;

        void Update()
        {
            if (_isRadio)
            {
                if (PlayerCharacter.main != null && PlayerCharacter.main.actualRadio != null)
                {
                    _sourceImage.sprite = PlayerCharacter.main.actualRadio.activeSelf ? _highlighted : _normal;
                }
                // The timer only runs while at or below the limit; once it passes, the color is
                // reset a single time and the check then stays false. Example: with radioHideTime
                // 2 and a reset to 0, the highlight lasts until the first frame on which the
                // summed deltas exceed 2 seconds.
                if (_hideTime <= radioHideTime)
                {
                    _hideTime += Time.deltaTime;

                    if (_hideTime > radioHideTime)
                    {
                        _sourceImage.color = _normalColor;
                    }
                }
            }
        }

        void OnEnable()
        {
            // Reuses the existing button if this component was enabled before.
            _virtualButton = _virtualButton ?? new VirtualButton(ButtonName);
            CnInputManager.RegisterVirtualButton(_virtualButton);
            // Radio buttons skip this reset because Update keeps their sprite and color in step.
            if (_isRadio)
                return;
            if (_colorHighlited)
            {
                _sourceImage.color = _normalColor;
            }
            else
            {
                _sourceImage.sprite = _normal;
            }
        }

        void OnDisable()
        {
            CnInputManager.UnregisterVirtualButton(_virtualButton);
        }

        #region IPointerUpHandler implementation

        public void OnPointerUp(PointerEventData eventData)
        {
            // A pointer that went down here but left before coming up has _selected false, so the
            // press is cancelled rather than released.
            if (_selected)
            {
                _virtualButton.Release();
            }
            else
            {
                _virtualButton.CancelPress();
            }
            
            // Radio buttons keep the highlight on release and let Update clear it after
            // radioHideTime.
            if (_isRadio)
            {
                _hideTime = 0;
                _sourceImage.color = _highlightedColor;
            }
            else
            {
                if (_colorHighlited)
                {
                    _sourceImage.color = _normalColor;
                }
                else
                {
                    _sourceImage.sprite = _normal;
                }
            }
        }

        #endregion

        #region IPointerExitHandler implementation

        public void OnPointerExit(PointerEventData eventData)
        {
            // A later pointer up becomes a cancel even if the pointer comes back, since entering
            // does not set this flag again.
            _selected = false;
            if (_isRadio)
            {
                _hideTime = 0;
                _sourceImage.color = _highlightedColor;
            }
            else
            {
                if (_colorHighlited)
                {
                    _sourceImage.color = _normalColor;
                }
                else
                {
                    _sourceImage.sprite = _normal;
                }
            }
        }

        #endregion

        #region IPointerEnterHandler implementation

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_isRadio)
            {
                _hideTime = 0;
                _sourceImage.color = _highlightedColor;
            }
            else
            {
                if (_colorHighlited)
                {
                    _sourceImage.color = _highlightedColor;
                }
                else
                {
                    _sourceImage.sprite = _highlighted;
                }
            }
        }

        #endregion

        #region IPointerDownHandler implementation

        public void OnPointerDown(PointerEventData eventData)
        {
            // Only pointer down presses the virtual button; OnPointerEnter changes the look alone.
            _virtualButton.Press();
            _selected = true;
            if (_isRadio)
            {
                _hideTime = 0;
                _sourceImage.color = _highlightedColor;
            }
            else
            {
                if (_colorHighlited)
                {
                    _sourceImage.color = _highlightedColor;
                }
                else
                {
                    _sourceImage.sprite = _highlighted;
                }
            }
        }
        #endregion
    }
}
