/*
 * Extension methods that chain two callbacks into one delegate, for parameterless actions and for
 * single-argument actions. Each returns a new closure that runs both delegates in a chosen order;
 * with the default flag the source runs first, otherwise the second callback runs first.
 */
using System;

namespace DBMGameModel.Extensions
{
    public static class Actions
    {
        public static Action EncapsulateCallback(this Action source, Action secondCallback, bool callAfther = true)
        {
            // Both delegates are checked up front, so a null fails here rather than later when the
            // combined action runs.
            if (source == null || secondCallback == null)
            {
                throw new ArgumentNullException("source and secondCallback can not be null");
            }

            if (callAfther)
            {
                return () =>
                    {
                        source();
                        secondCallback();
                    };
            }

            return () =>
                {
                    secondCallback();
                    source();
                };
        }

        public static Action<T> EncapsulateCallback<T>(this Action<T> source, Action<T> secondCallback, bool callAfter = true)
        {
            if (source == null || secondCallback == null)
            {
                throw new ArgumentNullException("source and secondCallback can not be null");
            }

            if (callAfter)
            {
                // Both delegates receive the same input value.
                return input =>
                    {
                        source(input);
                        secondCallback(input);
                    };
            }

            return input =>
                {
                    secondCallback(input);
                    source(input);
                };
        }
    }
}
