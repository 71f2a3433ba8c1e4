/*
 * Chooses how the player resolves a target provider's targets. GetResolutionType tests the cases
 * in a fixed order: picking on the board first, then a single-target carousel, then composed
 * providers. HasPickingResolution reduces that result to a yes/no answer. A provider that fits
 * none of the cases makes both methods throw.
 */
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities.Targets;
using System;

namespace DBM.Extensions
{
    public static class BaseTargetProviderExtentions
    {

        /// <summary>
        /// The first matching branch wins. A provider that needs player interaction, has visible
        /// targets on the board and wants exactly one target gets Picking, even if it is also a
        /// SingleTargetProvider or a ComposedTargetProvider.
        /// </summary>
        public static ResolutionTypes GetResolutionType(this BaseTargetProvider targetProvider, GameBoard gameboard)
        {
            ResolutionTypes type = ResolutionTypes.None;
            if (targetProvider.NeedPlayerIteraction && targetProvider.HasOnboardVisibleTargets &&
                targetProvider.TargetsAmount == 1)
            {
                type = ResolutionTypes.Picking;
            }
            else if (targetProvider is SingleTargetProvider)
            {
                type = ResolutionTypes.Carousel;
            }
            else if (targetProvider is ComposedTargetProvider)
            {
                // A composed provider whose targets fall under two keys, or any BossDungeon
                // provider, resolves as Both.
                bool strong = targetProvider is BossDungeon;

                var targets = (targetProvider as ComposedTargetProvider).GetAvailableTargets(gameboard);

                // BossDungeon are provide bosses wit no rooms, in this case, will launch the picking for building.
                if (!strong && targets.Keys.Count == 1)
                {
                    type = ResolutionTypes.Carousel;
                }
                else
                {
                    type = ResolutionTypes.Both;
                }
            }

            // Providers of any other type leave the value at None and throw an ArgumentException
            // instead of returning.
            if (type == ResolutionTypes.None)
            {
                throw new ArgumentException("Resolution type can not be None");
            }

            return type;
        }

        public static bool HasPickingResolution(this BaseTargetProvider targetProvider, GameBoard gameboard)
        {
            // Any ArgumentException from GetResolutionType passes through, so this call needs a
            // provider that some branch above accepts.
            var type = targetProvider.GetResolutionType(gameboard);

            return type == ResolutionTypes.Picking || type == ResolutionTypes.Both;
        }

    }
}
