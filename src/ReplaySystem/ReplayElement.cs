/*
 * Records a GameObject's local transform and, when it has one, its SpriteRenderer colour, as one
 * float curve per component. Awake caches the Transform and SpriteRenderer. ReplayManager calls
 * PrepareToRecord when recording starts or when the element is added mid-recording. It registers a
 * ReplayCurve for each enabled channel, each with a getter that reads the live value from those
 * cached references. ReplayManager.GetAnimationClip later uses each curve's path, component type
 * and property name as its binding, so the property strings must match the names Unity's animation
 * system uses for those components.
 */
using ReplaySystem.Models;
using UnityEngine;

namespace ReplaySystem
{
    [AddComponentMenu("Replay System/Replay Element")]
    public class ReplayElement : BaseReplayElement
    {
        #region Fields

        /// <summary>
        /// Cached in Awake and read by every position, rotation and scale getter below.
        /// </summary>
        private Transform _transform;
        private SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Inspector switches that choose which channel groups PrepareToRecord registers. Changing
        /// them after a recording has started does not alter that recording, because its curves are
        /// already built.
        /// </summary>
        [SerializeField]
        private bool _recordPosition = true;
        [SerializeField]
        private bool _recordRotation = true;
        [SerializeField]
        private bool _recordScale = true;
        [SerializeField]
        private bool _recordSpriteColor = true;

        #endregion

        #region UnityMessages

        protected override void Awake()
        {
            base.Awake();
            _transform = transform;
            // This is null when the object has no SpriteRenderer, and the colour channel is then
            // skipped.
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        #endregion

        public override void PrepareToRecord()
        {
            // The path is relative to the top of the hierarchy, as built by GetGameObjectPath, and
            // every curve of this element shares it.
            string gameObjectPath = ReplayManager.GetGameObjectPath(transform);
            if (_recordPosition)
            {
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localPosition.x", () => 
                {
                    return _transform.localPosition.x;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localPosition.y", () => 
                {
                    return _transform.localPosition.y;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localPosition.z", () => 
                {
                    return _transform.localPosition.z;
                }));
            }

            if (_recordRotation)
            {
                // Quaternion components are keyed as four separate curves. ReplayManager calls
                // EnsureQuaternionContinuity on the built clip so interpolation between keys does
                // not flip sign.
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localRotation.x", () =>
                {
                    return _transform.localRotation.x;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localRotation.y", () =>
                {
                    return _transform.localRotation.y;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localRotation.z", () =>
                {
                    return _transform.localRotation.z;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localRotation.w", () =>
                {
                    return _transform.localRotation.w;
                }));
            }

            if (_recordScale)
            {
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localScale.x", () =>
                {
                    return _transform.localScale.x;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localScale.y", () =>
                {
                    return _transform.localScale.y;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(Transform), "localScale.z", () =>
                {
                    return _transform.localScale.z;
                }));
            }

            if (_recordSpriteColor && _spriteRenderer != null)
            {
                // m_Color is the serialized field name that the animation system binds for
                // SpriteRenderer colour. It differs from the color property the getter reads.
                AddCurve(new ReplayCurve(gameObjectPath, typeof(SpriteRenderer), "m_Color.r", () =>
                {
                    return _spriteRenderer.color.r;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(SpriteRenderer), "m_Color.g", () =>
                {
                    return _spriteRenderer.color.g;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(SpriteRenderer), "m_Color.b", () =>
                {
                    return _spriteRenderer.color.b;
                }));
                AddCurve(new ReplayCurve(gameObjectPath, typeof(SpriteRenderer), "m_Color.a", () =>
                {
                    return _spriteRenderer.color.a;
                }));
            }
        }
    }
}
