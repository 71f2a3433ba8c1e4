namespace DBM.Services.Online
{
    /// <summary>
    /// Byte-backed event codes, so every value must fit 0 to 255 and both sides must share the same
    /// numbering.
    /// </summary>
    public enum DBMEventCode : byte
    {
        // Unique enum for avoid mistakes and send a non-supported code.
        Unknown, // = 0

        #region RaiseEventOptions.Receivers == ReceiverGroup.Others
        // These code events must send a message to the other players.
        BeginCountDown, // = 1
        #endregion

        #region RaiseEventOptions.Receivers == ReceiverGroup.All
        // These code events must send a message to all the players.
        GameInitialization, // = 2

        // These code events must send the same message to all the players.
        BuildRoom, // = 3
        PlayCardAbility, // = 4
        #endregion

        #region RaiseEventOptions.Receivers == ReceiverGroup.Actor
        // These code events must send a message to the concerned player.
        SetSpellBattleReady, // = 5
        SetDiscardCards, // = 6
        ChooseDeckToDraw, // = 7
        ResolveTarget, //= 8
        /// <summary>
        /// Implicit values end at 9 here; inserting a member above shifts every later implicit
        /// code.
        /// </summary>
        ChooseActiveItem, //= 9
        #endregion

        // Unique code for synchronization point unlocked
        SynchronizationPoint = 20,
        SynchronizationHash = 21,
        SlowDown = 22,

        //Used for a debug card drawer
        DebugDrawCard = 30,
        /// <summary>
        /// Explicit values leave gaps, so new codes can be added between groups without renumbering
        /// existing ones.
        /// </summary>
        DebugPutHeroInTown = 31
    }
}
