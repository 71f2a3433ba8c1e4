namespace DBM.Services.StopWatchService
{
    public enum TimerId
    {
        // The timer id is not defined.
        None,

        //Time table
        TriggerResolveTimer,
        SpellBattleTimerSP,
        SpellBattleTimerMO,
        AdventurePhaseTimer,
        BuildPhaseTimer,
        DiscardResolveTimer,
        WaitingJoinRoom,
        /// <summary>
        /// Members are positional; inserting one shifts the numeric value of every later timer.
        /// </summary>
        AnyTimer,

    }
}
