/*
 * Turns a target provider into chosen cards through a callback; canBeCanceled says whether the
 * player may back out.
 */
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities.Targets;
using System;
using System.Collections.Generic;

namespace DBM.Services.PlayerInteraction
{
    public interface IExternalTargetResolver
    {
        void ResolveTarget(
            BaseTargetProvider targetProvider,
            bool canBeCanceled,
            Action<List<LogicCardBase>> callback
        );
    }
}
