/*
 * Queues target-resolution requests and hands them one at a time to TargetResolverBehavior. Each
 * request's callback is wrapped so that, once it fires, the head unit is dequeued, a
 * trigger-resolve timer on top is popped and the next unit starts. A drag pre-resolution can store
 * its selection, so the next ResolveTarget call for the same provider returns it at once without
 * asking the player again. When timeouts are enabled a trigger-resolve timer is pushed on the
 * stopwatch service, and its Elapsed event flags every queued unit as timed out. Initialize must
 * run first, since it fetches the stopwatch service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Services.Log;
using DBM.Services.PlayerInteraction;
using DBM.Services.StopWatchService;
using DBMGameModel.Extensions;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities.Targets;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.UITargetResolution
{
	public class TargetResolverManager : Component, IExternalTargetResolver, IDisposable
	{
		[RequiredComponent]
		private TargetResolverBehavior targetResolverBehavior;

		/// <summary>
		/// The head is the unit currently being resolved; it leaves the queue only through the
		/// wrapped callback.
		/// </summary>
		private Queue<TargetResolverUnit> unresolvedTargetProviders;

		/// <summary>
		/// Provider and selection from a drag pre-resolution, consumed and cleared by the first
		/// ResolveTarget call for that same provider.
		/// </summary>
		private Tuple<BaseTargetProvider, List<LogicCardBase>> preresolvedSelection;

		private CommonStopWatchService stopWatchService;

		private bool activateTimeOuts;

		public bool HasUnresolvedTargets
		{
			get { return this.unresolvedTargetProviders.Any(); }
		}

		public TargetResolverManager(bool activateTimeOuts) 
			: base("TargetResolverManager")
		{
			this.unresolvedTargetProviders = new Queue<TargetResolverUnit>();
			this.activateTimeOuts = activateTimeOuts;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// Guarded by isInitialized so the Elapsed handler is subscribed only once.
			if (!this.isInitialized)
			{
				this.stopWatchService = WaveServices.GetService<CommonStopWatchService>();
				this.stopWatchService.Elapsed += this.StopWatchService_Elapsed;
			}
		}

		public void PreresolveSpellDragTarget(BaseTargetProvider pickingResolutionTarget, GameBoard gameboard, Action<bool> resolutionCallback)
		{
			this.InternalResolveTarget(pickingResolutionTarget, true, selection =>
			{
				// The selection is kept only for providers that cannot resolve automatically; the
				// caller gets true whenever any selection came back.
				if (selection != null && !pickingResolutionTarget.CanAutoresolve(gameboard))
				{
					this.preresolvedSelection = new Tuple<BaseTargetProvider, List<LogicCardBase>>(pickingResolutionTarget, selection);
				}

				resolutionCallback(selection != null);
			}, avoidTiming: true);
		}

		public void ResolveTarget(BaseTargetProvider targetProvider, bool canBeCanceled, Action<List<LogicCardBase>> callback)
		{
			// Providers are matched by reference; a call for another provider leaves the stored
			// selection in place.
			if (this.preresolvedSelection != null && this.preresolvedSelection.Item1 == targetProvider)
			{
				var result = this.preresolvedSelection.Item2;
				this.preresolvedSelection = null;
				callback(result);
			}
			else
			{
				this.InternalResolveTarget(targetProvider, canBeCanceled, callback, avoidTiming: false);
			}
		}

		private void InternalResolveTarget(BaseTargetProvider targetProvider, bool canBeCanceled, Action<List<LogicCardBase>> callback, bool avoidTiming)
		{
			callback = callback.EncapsulateCallback(result =>
			{
				// Assumes the unit that just finished is the one at the head of the queue.
				this.unresolvedTargetProviders.Dequeue();

				if (this.stopWatchService.TopTimerId == TimerId.TriggerResolveTimer)
				{
					this.stopWatchService.PopTimer(TimerId.TriggerResolveTimer);
				}

				// avoidTiming is false here, so the next unit can get a timer even when the first
				// was a drag pre-resolution.
				this.ProcessNextTargetResolverUnit(avoidTiming: false);
			});

			TargetResolverUnit trUnit = new TargetResolverUnit(targetProvider, canBeCanceled, callback);
			this.unresolvedTargetProviders.Enqueue(trUnit);
			this.ProcessNextTargetResolverUnit(avoidTiming);
		}

		private void ProcessNextTargetResolverUnit(bool avoidTiming)
		{
			// While the behavior is busy the new unit just waits; it starts when an earlier unit's
			// wrapped callback calls this again.
			if (!this.targetResolverBehavior.IsResolvingActive && this.HasUnresolvedTargets)
			{
				TargetResolverUnit trUnit = this.unresolvedTargetProviders.Peek();

				// The top timer is read before resolution starts, and a trigger timer is pushed
				// only when that top was None or a spell battle timer.
				TimerId oldTopTimer = this.stopWatchService.TopTimerId;

				this.targetResolverBehavior.ResolveTargetProvider(trUnit);
				
				if (!avoidTiming && this.activateTimeOuts)
				{
					switch (oldTopTimer)
					{
						case TimerId.None:
						case TimerId.SpellBattleTimerSP:
						case TimerId.SpellBattleTimerMO:
							// Units already flagged by Elapsed get no new timer.
							if (!trUnit.IsTimeoutReached)
							{
								this.stopWatchService.PushTimer(TimerId.TriggerResolveTimer);
							}
							break;
					}
				}
			}
		}

		private void StopWatchService_Elapsed(object sender, TimerId e)
		{
			// The handler ignores which timer elapsed, so any timer's Elapsed flags every queued
			// unit.
			foreach (TargetResolverUnit unit in this.unresolvedTargetProviders)
			{
				unit.IsTimeoutReached = true;
			}
		}


        public void Dispose()
        {
            this.stopWatchService.Elapsed -= this.StopWatchService_Elapsed;
        }
    }
}
