/*
 * Slides a RectTransform vertically between an open position at y 0 and a closed one at minus its
 * own height. A DOTween tween drives currentPositionY and writes anchoredPosition, with x fixed at
 * 0, on every update. Start snaps the panel closed. Animate tweens toward either end and kills any
 * running tween, so only one tween drives the position.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


namespace TelvaVo.WelvoNia.G20.UI
{
    public class PanelAnimator : MonoBehaviour
    {
        [SerializeField]
        private Ease easing;
        [SerializeField]
        private float openDuration = 0.2f;
        [SerializeField]
        private float closeDuration = 0.1f;
        [SerializeField]
        private bool normalizeDurationPer100Pixels = true;
        [SerializeField]
        private float moveAnimationDelay = 0.1f;

        private RectTransform rect;
        private float currentPositionY;
        private Tween currentTween;

        void Start()
        {
            rect = GetComponent<RectTransform>();
            SetPositionImmediately(false);
        }

        public void UpdateLayoutImmediately(bool open)
        {
            if(rect != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
                if (!open)
                {
                    // Only the closed case is snapped, using the height measured after the
                    // rebuild.
                    currentPositionY = -rect.sizeDelta.y;
                    UpdatePosition();
                }
            }
        }

        public void Animate(bool open)
        {
            if(currentTween != null)
            {
                currentTween.Kill();
            }

            // Animate can run before Start, so the RectTransform is fetched on demand.
            if (!rect)
            {
                rect = GetComponent<RectTransform>();
            }
            float targetPosition = open ? 0 : -rect.sizeDelta.y;
            float duration = open ? openDuration : closeDuration;
            if (normalizeDurationPer100Pixels)
            {
                // The duration scales with distance. Closing a 300-pixel panel from 0 with the
                // default 0.1 takes 300 / 100 * 0.1 = 0.3 seconds, and a panel already at its
                // target gets zero duration.
                duration = Mathf.Abs(targetPosition - currentPositionY) / 100f * duration;
            }
            currentTween = DOTween.To(() => currentPositionY, (float x) => currentPositionY = x, targetPosition, duration).SetDelay(moveAnimationDelay).SetEase(easing).OnUpdate(UpdatePosition);
        }

        private void SetPositionImmediately(bool open)
        {
            if (currentTween != null)
            {
                currentTween.Kill();
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            currentPositionY = open ? 0 : -rect.sizeDelta.y;
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            rect.anchoredPosition = new Vector2(0.0f, currentPositionY);
        }
    }
}
