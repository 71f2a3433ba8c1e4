/*
 * Supplies the tutorial narrator's text: random reactions to wrong or right picks, picking hints
 * chosen by card type, and the scripted dialogue for each tutorial page. Every method builds its
 * strings fresh on each call and returns them without keeping any state. Only the reaction methods
 * depend on WaveServices.Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Scenes.Tutorial;
using DBMGameModel.Logic;
using WaveEngine.Framework.Services;

namespace DBM.Factories
{
    public class TutorialStringFactory
    {
        public static string WrongCardPick()
        {
            var messages = new[] {"NO, THAT WON'T HAPPEN.", "YOU DON'T REALLY KNOW ANYTHING, RIGHT?", "REALLY? ARE YOU SURE? I DON'T THINK SO.", "OBEY MINION!!!"};
            // The exclusive upper bound makes every index from 0 to 3 equally likely, so each of
            // the four lines can appear.
            return messages[WaveServices.Random.Next(0, messages.Length)];
        }

        public static string RigthCardPick()
        {
            var messages = new[] {"WELL DONE, MINION.", "YOU ARE GOING TO GET FAR.", "FOR SURE. GREAT CHOICE!", "THAT'S MY MINION!"};
            return messages[WaveServices.Random.Next(0, messages.Length)];
        }

        public static string DiscardTwoCards()
        {
            return "YOU START WITH SEVEN CARDS. DISCARD TWO AND KEEP FIVE YOU LIKE BEST. AS YOU DON'T KNOW ANYTHING, CHOOSE THE ONES I HAVE SELECTED FOR YOU.";
        }

        public static string DoneHint()
        {
            return "HEY! YOU CAN BUILD A ROOM! STILL WANT TO PASS?";
        }

        /// <summary>
        /// Type checks run in the order Hero, Boss, Room. A null card or any other type gets the
        /// generic hint. Every hint is returned in uppercase.
        /// </summary>
        public static string PickingHint(LogicCardBase tagetType)
        {
            var hint = "please choose a card!";
            if (tagetType is Hero)
            {
                hint = "Choose a hero NOW!";
            }
            else if (tagetType is Boss)
            {
                hint = "quickly, pick a boss";
            }
            else if (tagetType is Room)
            {
                hint = "Select a room, Minion!";
            }
            return hint.ToUpperInvariant();
        }

        public static string PickingHint(IEnumerable<ILogicCard> type)
        {
            // Only the first card decides the hint, and an empty sequence gives the generic hint.
            // Cast throws InvalidCastException if the first element is not a LogicCardBase.
            return PickingHint(type.Cast<LogicCardBase>().FirstOrDefault());
        }

        /// <summary>
        /// Most pages yield one string. page08 and page13 yield two. Any page not listed yields a
        /// single empty string rather than an empty list. Embedded newlines are returned unchanged
        /// as part of each message.
        /// </summary>
        public static List<string> Message(TutorialEnum page)
        {
            List<string> values = new List<string>();

            switch (page)
            {
                case TutorialEnum.page01:
                    values.Add("OH, THERE YOU ARE, FINALLY! I DON'T HAVE ALL DAY, YOU KNOW. I'VE GOT TRAPS TO OIL, MONSTERS TO FEED, AND KOBOLDS TO FLOG. SO LETS GET ON WITH IT!");
                    break;
                case TutorialEnum.page02:
                    values.Add("WELCOME TO ARCADIA. LAND OF MAGIC, ADVENTURE, AND BLAH, BLAH BLAH. BUT HONESTLY, THIS PLACE IS INFESTED WITH HEROES! YOU CAN'T THROW A LIGHTNING BOLT WITHOUT SKEWERING SOME BAND OF BRAVE IDIOTS.");
                    break;
                case TutorialEnum.page03:
                    values.Add("THAT'S WHERE WE COME IN. AS BOSSES, IT'S OUR JOB TO BUILD DUNGEONS, LURE HEROES, AND DESTROY THEM. IF YOU'RE GOING TO JOIN US, YOU MIGHT AS WELL LEARN FROM THE BEST: ME.");
                    break;
                case TutorialEnum.page04:
                    values.Add("WHEN HEROES DIE IN YOUR DUNGEON, YOU EARN SOULS. WHEN THEY SURVIVE YOUR DUNGEON, YOU GET WOUNDS.");
                    break;
                case TutorialEnum.page05:
                    values.Add("YOU WIN THE GAME IF YOU EARN TEN SOULS:");
                    break;
                case TutorialEnum.page08:
                    // page08 returns two entries whose blank lines face each other: the first ends
                    // with three newlines and the second begins with three.
                    values.Add("YOU LOSE IF YOU GAIN FIVE WOUNDS:\n\n\n");
                    values.Add("\n\n\nOR IF ANOTHER BOSS EARNS TEN SOULS BEFORE YOU!");
                    break;
                case TutorialEnum.page13:
                    values.Add("THEN IT'S TIME FOR THE MEAT OF THE GAME: BUILDING ROOMS! AS THE BUILD PHASE BEGINS, DRAG THIS CARD TO BUILD IT ON THE FIRST SLOT.");
                    values.Add("THIS CARD TRIGGERS AN AUTOMATIC ABILITY WHEN IS BUILT, THAT ALLOWS TO BUILD AN ADDITIONAL ROOM.");
                    break;
                case TutorialEnum.page16:
                    values.Add("YOU HAVE REACHED THE BUILD PHASE. BUILD THIS ROOM IN THE THIRD SLOT. IT WILL BE USEFUL NEXT!");
                    break;
                case TutorialEnum.page18:
                    values.Add("WHEN THE \"PASS TURN\" BUTTON CHANGES TO \"DONE!\", THIS MEANS THAT YOUR ROOMS ARE READY TO BE BUILT. PRESS TO FINISH YOUR BUILDING TURN.");
                    break;
                case TutorialEnum.page19:
                    values.Add("NOW YOU CAN BUILD AN EXTRA ROOM! DRAG THIS ROOM TO THE SECOND SLOT.");
                    break;
                case TutorialEnum.page19_a:
                    values.Add("\nAT THE BEGINNING OF THE BUILD PHASE, YOU WILL DRAW ONE ROOM CARD!");
                    break;
                case TutorialEnum.page20:
                    values.Add("THE HEROES SHOW UP IN TOWN EVERY TURN, EACH KIND OF HERO WANTS A DIFFERENT TYPE OF TREASURE:");
                    break;
                case TutorialEnum.page21:
                    values.Add("\nIF YOU HAVE THE MOST OF A PARTICULAR TREASURE ICON, ALL HEROES OF THAT TYPE WILL BE LURED TO YOUR DUNGEON DURING THE BAIT PHASE!");
                    break;
                case TutorialEnum.page22:
                    values.Add("NOW THE ADVENTURE PHASE BEGINS! LURED HEROES ENTER DUNGEONS ONE BY ONE AND TAKE DAMAGE IN EVERY ROOM.\n\nTO KILL A HERO, YOUR ROOMS NEED TO DEAL DAMAGE EQUAL TO THE HERO'S HEALTH. LOOKS LIKE THIS JERK IS GOING TO SURVIVE.");
                    break;
                case TutorialEnum.page23:
                    values.Add("\nNOW LISTEN, WE HAVE TO BE FAST, HIT THIS ROOM BEFORE IT'S TOO LATE.");
                    break;
                case TutorialEnum.page24:
                    values.Add("TAP THE ROOM DESCRIPTION AND YOU WILL RELEASE HELL ON THIS HERO.\nREMEMBER THAT SOME ABILITIES ARE TRIGGERED BY THEIR OWN, SO YOU DON'T HAVE TO DO ANYTHING.");
                    break;
                case TutorialEnum.page25:
                    values.Add("HAHAHAHAHAHAHAHAHAHA, THAT WILL TEACH HER NOT MESSING WITH CROAKS.");
                    break;
                case TutorialEnum.page26:
                    values.Add("SPLENDID, NOW I'M ONE STEP CLOSER TO VICTORY.");
                    break;
                case TutorialEnum.page27:
                    values.Add("\nLOOKS LIKE SOMEONE HAS VISIT, NOW DRAG THIS SPELL TO THIS OBTRUSIVE MAGE.");
                    break;
                case TutorialEnum.page28:
                    values.Add("WHEN THIS BAR IS COMPLETELY DEPLETED, THE SPELL WILL TAKE EFFECT, IF ANYONE GOT SOMETHING ELSE TO PLAY, NOW IT'S THE TIME.");
                    break;
                case TutorialEnum.page29:
                    values.Add("HAHA! LOOK WHAT YOU DID! NOW HE WON'T BE ABLE TO KILL THIS HERO, SO EVIL.");
                    break;
                case TutorialEnum.page30:
                    values.Add("WOW!! LOOK AT THAT, THAT'S A BIG DUNGEON!! ALL FIVE SLOTS ARE BUILT, WHEN THIS HAPPENS FOR THE FIRST TIME, YOU ARE ABLE TO RISE YOUR BOSS SPECIAL ABILITY.");
                    break;
                case TutorialEnum.page31:
                    values.Add("YOU DON'T KNOW THE VAST EXTENSION OF YOUR POWERS? HIT ME AND I WILL TELL YOU WHAT I CAN DO FOR THIS DUNGEON.");
                    break;
                default:
                    values.Add(string.Empty);
                    break;
            }


            return values;
        }

        public static string HitDoneButton()
        {
            // The leading newline is part of the returned text.
            return "\nNOW HIT \"DONE\" TO CONTINUE.";
        }

        public static string ClickContinue()
        {
            return "HIT CONTINUE, MINION";
        }
    }
}
