/*
 * Serializable record of one automation step: an ActionState, a wait, a position, an integer i
 * defaulting to -1 and text.
 */
using System;

namespace Framework.Automation
{
    [Serializable]
    public class AutomationStep
    {
        public string name;
        public ActionState action;
        public float wait;
        public float posX;
        public float posY;
        public int i = -1;
        public string text;

        public enum ActionState
        {
            Unknown,
            Press,
            Release,
            StartDrag,
            EndDrag,
            Position,
            Invalidate,
            Keyboard,
            Console
        }
    }
}
