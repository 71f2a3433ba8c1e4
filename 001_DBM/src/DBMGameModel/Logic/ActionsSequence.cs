using System;
using System.Collections.Generic;

namespace DBMGameModel.Logic
{
    /// <summary>
    /// Runs queued steps one after another: a step gets the action that starts the next one,
    /// so a step waiting on a player's answer holds the rest of the sequence.
    /// </summary>
    public class ActionsSequence
    {
        private readonly Queue<Action<Action>> steps = new Queue<Action<Action>>();
        private bool isRunning;

        public int Count
        {
            get { return this.steps.Count; }
        }

        public void Enqueue(Action action)
        {
            this.Enqueue(next =>
            {
                action();
                next();
            });
        }

        public void Enqueue(Action<Action> step)
        {
            this.steps.Enqueue(step);
        }

        public void Run()
        {
            if (!this.isRunning)
            {
                this.RunNext();
            }
        }

        private void RunNext()
        {
            if (this.steps.Count == 0)
            {
                this.isRunning = false;
                return;
            }

            this.isRunning = true;
            bool nextCalled = false;
            this.steps.Dequeue()(() =>
            {
                if (!nextCalled)
                {
                    nextCalled = true;
                    this.RunNext();
                }
            });
        }
    }
}
