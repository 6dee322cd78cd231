/*
 * The animatable properties the actions read and write (rotation as angles), and the calls that
 * run actions and stop them singly, by tag or all together.
 */
using UnityEngine;

namespace Alpha
{
    public interface IActionTarget
    {
        Vector3 Scale { get; set; }
        Vector3 Position { get; set; }
        Vector3 Rotation { get; set; }
        Color Color { get; set; }
        bool Visible { get; set; }
        bool ActionsLocalMode { get; set; }
        void RunAction(Action action);
        void StopAction(Action action);
        void StopAction(int tag);
        void StopAllActions();
    }
}
