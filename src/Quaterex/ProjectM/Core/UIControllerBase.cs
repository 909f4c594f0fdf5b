/*
 * A Unity component base for UI controllers that queues actions with a frame delay and runs them
 * from its own Update, lowering each count by one per frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaterex.ProjectM.Core
{
    public class UIControllerBase : MonoBehaviour
    {
        private List<KeyValuePair<Action, int>> _nextUpdateActions = new List<KeyValuePair<Action, int>>();

        public virtual void ClearContext()
        {
        }

        /// <summary>
        /// Runs the action in this controller's Update after that many frames.
        /// </summary>
        public void ExcuteNextUpdate(Action action, int frames)
        {
            _nextUpdateActions.Add(new KeyValuePair<Action, int>(action, frames));
        }

        protected virtual void Update()
        {
            // Swapping in a fresh list first lets a running action queue another one, which then
            // waits for the next Update. A count of 3 runs on the third Update, and a count of 1
            // or less runs on the next one.
            List<KeyValuePair<Action, int>> pending = _nextUpdateActions;
            _nextUpdateActions = new List<KeyValuePair<Action, int>>();
            foreach (KeyValuePair<Action, int> item in pending)
            {
                if (item.Value <= 1)
                    item.Key();
                else
                    _nextUpdateActions.Add(new KeyValuePair<Action, int>(item.Key, item.Value - 1));
            }
        }
    }
}
