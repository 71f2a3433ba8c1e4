/*
 * Log entry categories, from IA and GameLogic to Purchase, Crash and test output.
 */
namespace DBM.Services.Log
{
    public enum LogCategory
    {
        IA,
        GameLogic,
        UI,
        TargetResolverSB,
        Multiplayer,
        PassAndPlay,
        Crash,
        Purchase,
        ServerActivation,
        WebUtils,
        Test,
        ConsoleTest
    }
}
