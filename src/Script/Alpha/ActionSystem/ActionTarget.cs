/*
 * Adapts Unity objects to IActionTarget so that actions can read and write their scale, position,
 * rotation, color and visibility. ActionTarget works on the Transform and GameObject. Its sealed
 * subclasses override Color to reach a UI Graphic, a Renderer's shared material, a SpriteRenderer
 * or a tk2d sprite, each looked up lazily on the same GameObject. The extension classes let
 * callers run and stop actions directly on a Graphic, Selectable, MonoBehaviour, Renderer, tk2d
 * sprite or Transform. Each such call fetches or adds the matching ActionTarget component through
 * GetInstance, then passes it to SceneController.Instance.ActionManager.
 */
using UnityEngine;
namespace Alpha
{
    public class ActionTarget : UnityObject, IActionTarget
    {
        /// <summary>
        /// When true (the default), Position and Rotation use the Transform's local values,
        /// relative to the parent. When false, they use world values. Scale ignores this flag.
        /// </summary>
        private bool _local = true;
        /// <summary>
        /// Returns the T already on owner, or adds one, so repeated calls reuse one component.
        /// GetComponent&lt;T&gt; also matches subclasses, so asking for ActionTarget returns an
        /// existing ActionTargetGraphic or other subclass. Asking for a specific subclass adds a
        /// new component even when a different subclass is already present.
        /// </summary>
        public static T GetInstance<T>(GameObject owner) where T : ActionTarget
        {
            T target = owner.GetComponent<T>();
            if (target == null) target = owner.AddComponent<T>();
            return target;
        }
        #region IActionTarget Members
        /// <summary>
        /// Always the local scale, whatever ActionsLocalMode says.
        /// </summary>
        public virtual Vector3 Scale
        {
            get { return transform.localScale; }
            set { transform.localScale = value; }
        }
        public virtual Vector3 Position
        {
            get { return _local ? transform.localPosition : transform.position; }
            set { if (_local) transform.localPosition = value; else transform.position = value; }
        }
        public virtual Vector3 Rotation
        {
            // Exposed as Euler angles in degrees and converted through a quaternion, so a written
            // (0, 370, 0) may read back as (0, 10, 0).
            get { return _local ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles; }
            set { if (_local) transform.localRotation = Quaternion.Euler(value); else transform.rotation = Quaternion.Euler(value); }
        }
        public virtual Color Color
        {
            // The base class has no color source. Reads log a warning and return white, and writes
            // log a warning and are dropped. Subclasses override this.
            get { Debug.LogWarningFormat("Color is not supported by ActionTransformTarget component on game object {0}", gameObject.name); return Color.white; }
            set { Debug.LogWarningFormat("Color is not supported by ActionTransformTarget component on game object {0}", gameObject.name); }
        }
        public virtual bool Visible
        {
            // Uses the GameObject's own active flag, so an object under an inactive parent can
            // still read as visible. Setting false deactivates the whole GameObject and its
            // children.
            get { return transform.gameObject.activeSelf; }
            set { transform.gameObject.SetActive(value); }
        }
        public bool ActionsLocalMode
        {
            get { return _local; }
            set { _local = value; }
        }
        #endregion
        #region IActionTarget: Action run / stop methods
        /// <summary>
        /// Running and stopping are delegated to the scene-wide ActionManager with this component
        /// as the target. No action state is kept in this class.
        /// </summary>
        public virtual void RunAction(Action action)
        {
            SceneController.Instance.ActionManager.AddAction(this, action);
        }
        public void StopAction(Action action)
        {
            SceneController.Instance.ActionManager.RemoveAction(this, action);
        }
        public void StopAction(int tag)
        {
            SceneController.Instance.ActionManager.RemoveAction(this, tag);
        }
        /// <summary>
        /// Makes the same RemoveTarget call as OnDestroy.
        /// </summary>
        public void StopAllActions()
        {
            SceneController.Instance.ActionManager.RemoveTarget(this);
        }
        #endregion
        /// <summary>
        /// Detaches this target from the manager when the component or its GameObject is destroyed.
        /// While SceneController reports shutdown, the call through SceneController.Instance is
        /// skipped.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (SceneController.IsShuttingDown) return;
            SceneController.Instance.ActionManager.RemoveTarget(this);
        }
    }
    #region ActionTargetGraphic
    /// <summary>
    /// Lets actions tint a uGUI Graphic on the same GameObject. Color needs a Graphic on that
    /// object.
    /// </summary>
    public sealed class ActionTargetGraphic : ActionTarget
    {
        private UnityEngine.UI.Graphic _target;
        public UnityEngine.UI.Graphic Target
        {
            get
            {
                // Cached after the first lookup. Unity's == null is also true for a destroyed
                // component, so a destroyed Graphic triggers a fresh lookup.
                if (_target == null) _target = gameObject.GetComponent<UnityEngine.UI.Graphic>();
                return _target;
            }
        }
        public override Color Color
        {
            get { return Target.color; }
            set { Target.color = value; }
        }
    }
    public static class ActionTargetGraphicExtension
    {
        public static void RunAction(this UnityEngine.UI.Graphic obj, Action action)
        {
            // Every method here goes through GetInstance. Stopping actions on a Graphic that never
            // ran any therefore still adds an ActionTargetGraphic to it.
            SceneController.Instance.ActionManager.AddAction(ActionTarget.GetInstance<ActionTargetGraphic>(obj.gameObject), action);
        }

        public static void StopAction(this UnityEngine.UI.Graphic obj, Action action)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetGraphic>(obj.gameObject), action);
        }

        public static void StopAction(this UnityEngine.UI.Graphic obj, int tag)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetGraphic>(obj.gameObject), tag);
        }

        public static void StopAllActions(this UnityEngine.UI.Graphic obj)
        {
            SceneController.Instance.ActionManager.RemoveTarget(ActionTarget.GetInstance<ActionTargetGraphic>(obj.gameObject));
        }
    }
    #endregion

    #region ActionTargetSelectable
    /// <summary>
    /// Acts on the GameObject of the Selectable's targetGraphic, which can differ from the
    /// Selectable's own. targetGraphic must be assigned.
    /// </summary>
    public static class ActionTargetSelectableExtension
    {
        public static void RunAction(this UnityEngine.UI.Selectable obj, Action action)
        {
            SceneController.Instance.ActionManager.AddAction(ActionTarget.GetInstance<ActionTargetGraphic>(obj.targetGraphic.gameObject), action);
        }

        public static void StopAction(this UnityEngine.UI.Selectable obj, Action action)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetGraphic>(obj.targetGraphic.gameObject), action);
        }

        public static void StopAction(this UnityEngine.UI.Selectable obj, int tag)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetGraphic>(obj.targetGraphic.gameObject), tag);
        }

        public static void StopAllActions(this UnityEngine.UI.Selectable obj)
        {
            SceneController.Instance.ActionManager.RemoveTarget(ActionTarget.GetInstance<ActionTargetGraphic>(obj.targetGraphic.gameObject));
        }
    }
    #endregion

    #region ActionTarget
    /// <summary>
    /// Uses plain ActionTarget, so Color only logs warnings unless an ActionTarget subclass is
    /// already on the object, in which case GetInstance returns that subclass.
    /// </summary>
    public static class ActionTargetMonoBehaviourExtension
    {
        public static void RunAction(this MonoBehaviour obj, Action action)
        {
            SceneController.Instance.ActionManager.AddAction(ActionTarget.GetInstance<ActionTarget>(obj.gameObject), action);
        }

        public static void StopAction(this MonoBehaviour obj, Action action)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTarget>(obj.gameObject), action);
        }

        public static void StopAction(this MonoBehaviour obj, int tag)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTarget>(obj.gameObject), tag);
        }

        public static void StopAllActions(this MonoBehaviour obj)
        {
            SceneController.Instance.ActionManager.RemoveTarget(ActionTarget.GetInstance<ActionTarget>(obj.gameObject));
        }

        /// <summary>
        /// Runs VerticalFlipOut, then in its completion callback runs onHide, then VerticalFlipIn
        /// with no delay. That gives 0.3 s out plus 0.3 s in after the initial delay. callback
        /// fires only after the in-animation ends.
        /// </summary>
        public static void VerticalFlip(this MonoBehaviour target, float delay = 0, System.Action onHide = null, System.Action callback = null, float scale = 1)
        {
            target.VerticalFlipOut(delay, () =>
            {
                if (onHide != null) onHide();
                target.VerticalFlipIn(0, callback, scale);
            });
        }

        public static void VerticalFlipIn(this MonoBehaviour target, float delay, System.Action callBack = null, float scale = 1)
        {
            // Collapses X to zero at once, setting Y and Z to scale immediately, then eases to a
            // uniform scale on all axes over 0.3 s after delay. For example, scale 2 starts at (0,
            // 2, 2) and ends at (2, 2, 2). A different prior Y or Z snaps to scale.
            target.transform.localScale = new Vector3(0, scale, scale);
            // ActionCallFunc's argument is ignored, and a null callBack is simply skipped.
            target.RunAction(new ActionSequence(
                new ActionDelay(delay),
                new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(scale, scale, scale), 0.3f)),
                new ActionCallFunc(arg => { if (callBack != null) callBack(); })
            ));
        }

        public static void VerticalFlipOut(this MonoBehaviour target, float delay, System.Action callBack = null)
        {
            // Only X is animated to zero, but Z is targeted at the current Y. For example, (1,
            // 1.5, 1) goes to (0, 1.5, 1.5). Ease-in here pairs with the ease-out of
            // VerticalFlipIn.
            var s = target.transform.localScale.y;
            target.RunAction(new ActionSequence(
                new ActionDelay(delay),
                new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0, s, s), 0.3f)),
                new ActionCallFunc(arg => { if (callBack != null) callBack(); })
            ));
        }
    }
    #endregion

    #region ActionTargetRenderer
    public sealed class ActionTargetRenderer : ActionTarget
    {
        private Renderer _target;
        public Renderer Target
        {
            get
            {
                if (_target == null) _target = gameObject.GetComponent<Renderer>();
                return _target;
            }
        }
        public override Color Color
        {
            get { return Target.sharedMaterial.color; }
            // Writes through sharedMaterial, so the color changes for every renderer sharing that
            // material, not only this one. The material's shader needs the main color property
            // that Material.color uses.
            set { Target.sharedMaterial.color = value; }
        }
    }
    public static class ActionTargetRendererExtension
    {
        public static void RunAction(this Renderer obj, Action action)
        {
            SceneController.Instance.ActionManager.AddAction(ActionTarget.GetInstance<ActionTargetRenderer>(obj.gameObject), action);
        }

        public static void StopAction(this Renderer obj, Action action)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetRenderer>(obj.gameObject), action);
        }

        public static void StopAction(this Renderer obj, int tag)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetRenderer>(obj.gameObject), tag);
        }

        public static void StopAllActions(this Renderer obj)
        {
            SceneController.Instance.ActionManager.RemoveTarget(ActionTarget.GetInstance<ActionTargetRenderer>(obj.gameObject));
        }

        /// <summary>
        /// Exposes the component itself, for example to set ActionsLocalMode before running
        /// actions.
        /// </summary>
        public static ActionTargetRenderer GetActionTarget(this Renderer obj)
        {
            return ActionTarget.GetInstance<ActionTargetRenderer>(obj.gameObject);
        }
    }
    #endregion

    #region ActionTargetSpriteRenderer
    public sealed class ActionTargetSpriteRenderer : ActionTarget
    {
        private SpriteRenderer _target;
        public SpriteRenderer Target
        {
            get
            {
                if (_target == null) _target = gameObject.GetComponent<SpriteRenderer>();
                return _target;
            }
        }
        public override Color Color
        {
            // Tints through SpriteRenderer.color, which applies to this renderer only.
            get { return Target.color; }
            set { Target.color = value; }
        }
    }
    #endregion

    #region ActionTargetTk2dSprite
    public sealed class ActionTargetTk2dBaseSprite : ActionTarget
    {
        private tk2dBaseSprite _target;
        public tk2dBaseSprite Target
        {
            get
            {
                if (_target == null) _target = gameObject.GetComponent<tk2dBaseSprite>();
                return _target;
            }
        }
        public override Color Color
        {
            // Tints through the tk2d sprite's own color.
            get { return Target.color; }
            set { Target.color = value; }
        }
    }
    #endregion

    public static class ActionTargetTk2dSpriteExtension
    {
        public static void RunAction(this tk2dBaseSprite obj, Action action)
        {
            SceneController.Instance.ActionManager.AddAction(ActionTarget.GetInstance<ActionTargetTk2dBaseSprite>(obj.gameObject), action);
        }

        public static void StopAction(this tk2dBaseSprite obj, Action action)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetTk2dBaseSprite>(obj.gameObject), action);
        }

        public static void StopAction(this tk2dBaseSprite obj, int tag)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetTk2dBaseSprite>(obj.gameObject), tag);
        }

        public static void StopAllActions(this tk2dBaseSprite obj)
        {
            SceneController.Instance.ActionManager.RemoveTarget(ActionTarget.GetInstance<ActionTargetTk2dBaseSprite>(obj.gameObject));
        }

        public static ActionTargetTk2dBaseSprite GetActionTarget(this tk2dBaseSprite obj)
        {
            return ActionTarget.GetInstance<ActionTargetTk2dBaseSprite>(obj.gameObject);
        }
    }

    #region ActionTargetTransform
    /// <summary>
    /// Adds no override, so Color keeps the base warning behaviour.
    /// </summary>
    public sealed class ActionTargetTransform : ActionTarget
    {
        private Renderer _target;
        public Renderer Target
        {
            get
            {
                if (_target == null) _target = gameObject.GetComponent<Renderer>();
                return _target;
            }
        }
    }
    /// <summary>
    /// GetInstance&lt;ActionTargetTransform&gt; does not match other subclasses. A GameObject
    /// driven through both these and, for example, the Renderer extensions therefore carries two
    /// target components, and StopAllActions through one passes only that one.
    /// </summary>
    public static class ActionTargetTransformExtension
    {
        public static void RunAction(this Transform obj, Action action)
        {
            SceneController.Instance.ActionManager.AddAction(ActionTarget.GetInstance<ActionTargetTransform>(obj.gameObject), action);
        }

        public static void StopAction(this Transform obj, Action action)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetTransform>(obj.gameObject), action);
        }

        public static void StopAction(this Transform obj, int tag)
        {
            SceneController.Instance.ActionManager.RemoveAction(ActionTarget.GetInstance<ActionTargetTransform>(obj.gameObject), tag);
        }

        public static void StopAllActions(this Transform obj)
        {
            SceneController.Instance.ActionManager.RemoveTarget(ActionTarget.GetInstance<ActionTargetTransform>(obj.gameObject));
        }

        public static ActionTargetTransform GetActionTarget(this Transform obj)
        {
            return ActionTarget.GetInstance<ActionTargetTransform>(obj.gameObject);
        }
    }
    #endregion
}
