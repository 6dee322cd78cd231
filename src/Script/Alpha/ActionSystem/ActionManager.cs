/*
 * Keeps the running actions in a list, which fixes the order they are stepped in, and a set of
 * those still live. An action is started when added and removed once done or once its Unity target
 * has been destroyed. Removal drops an action from both at once, so an action removed while Update
 * walks its snapshot of the list is skipped for the rest of that pass.
 */
using System.Collections.Generic;

namespace Alpha
{
    // Holds the running actions and steps them once a frame (SceneController.Update).
    public class ActionManager
    {
        private readonly List<Action> _actions = new List<Action>();
        /// <summary>
        /// Lets Update tell whether an entry of its snapshot was removed during the pass.
        /// </summary>
        private readonly HashSet<Action> _running = new HashSet<Action>();

        public void AddAction(IActionTarget target, Action action)
        {
            action.StartWithTarget(target);
            _actions.Add(action);
            _running.Add(action);
        }

        public void RemoveAction(IActionTarget target, Action action)
        {
            RemoveAll(a => a == action && a.Target == target);
        }

        public void RemoveAction(IActionTarget target, int tag)
        {
            RemoveAll(a => a.Tag == tag && a.Target == target);
        }

        public void RemoveTarget(IActionTarget target)
        {
            RemoveAll(a => a.Target == target);
        }

        private void RemoveAll(System.Predicate<Action> match)
        {
            foreach (var action in _actions)
                if (match(action)) _running.Remove(action);
            _actions.RemoveAll(match);
        }

        // Actions added while stepping start moving on the next frame; removed ones stop at once.
        public void Update(float dt)
        {
            foreach (var action in _actions.ToArray())
            {
                if (!_running.Contains(action)) continue;
                var targetObject = action.Target as UnityEngine.Object;
                // The first test rules out null and non-Unity targets; the second uses Unity's
                // overloaded equality, which reports a destroyed object as null.
                if ((object)targetObject != null && targetObject == null) // destroyed
                {
                    RemoveAll(a => a == action);
                    continue;
                }
                action.Step(dt);
                // Checked again because Step may already have removed the action through a
                // callback.
                if (action.IsDone && _running.Contains(action)) RemoveAll(a => a == action);
            }
        }
    }
}
