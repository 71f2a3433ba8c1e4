/*
 * Turns a game object into its label for the logic logger. A Room, Spell, Hero or Boss yields that
 * card's InfoString; any other object, or null, yields an empty string. Public static format
 * patterns for numbered targets sit beside the method.
 */
namespace DBMGameModel.Logic
{
    /// <summary>
    /// String provider. To override strings create a class inherited from this class. Put logic class with old name after new one to map old strings to new class.
    /// </summary>
    public static class LogicStrings
    {
        /// <summary>
        /// Each pattern's {0} takes the retStr2 text built in NameOrDefault, so number 3 formats as
        /// Target3&lt;Room&gt; and number 0 as Target&lt;Room&gt;.
        /// </summary>
        public static string TargetRoom = "Target{0}<Room>";
        public static string TargetSpell = "Target{0}<Spell>";
        public static string TargetHero = "Target{0}<Hero>";
        public static string TargetBoss = "Target{0}<Boss>";

        public static string NameOrDefault(this object target, int number = 0)
        {
            string resultStr = string.Empty;
            string retStr2 = string.Empty;

            // Zero means no number, so retStr2 stays empty; otherwise it is the decimal text, e.g.
            // 3 becomes "3".
            if (number != 0)
                retStr2 = number.ToString();

            // The first matching type wins, and an is test fails on null, so a null target skips
            // every branch.
            if (target is Room)
            {
                if (target != null)
                    resultStr = (target as Room).InfoString;

                else
                    resultStr = string.Format(TargetRoom, retStr2);
            }
            else if (target is Spell)
            {
                if (target != null)
                    resultStr = (target as Spell).InfoString;
                else
                    resultStr = string.Format(TargetSpell, retStr2);
            }
            else if (target is Hero)
            {
                if (target != null)
                    resultStr = (target as Hero).InfoString;
                else
                    resultStr = string.Format(TargetHero, retStr2);
            }
            else if (target is Boss)
            {
                if (target != null)
                    resultStr = (target as Boss).InfoString;
                else
                    resultStr = string.Format(TargetBoss, retStr2);
            }

            // Empty when no type matched; null when the matched card's InfoString was never
            // assigned.
            return resultStr;
        }
    }
}
