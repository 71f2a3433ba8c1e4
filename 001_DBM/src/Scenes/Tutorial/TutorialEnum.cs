/*
 * Tutorial pages in declaration order, not page-number order. page15 equals page23, so the two
 * compare equal, and page24 takes the next value after them.
 */
namespace DBM.Scenes.Tutorial
{
    public enum TutorialEnum
    {
        none,
        page01,	
        page02,
        page03,
        page04,
        page05,
        page08,
        page13,
        page16,
        page18,	
        page19,	
        page19_a,
        page20,
        page21,
        page22,
        page23,
        page15 = page23,
        page24,
        page25,
        page26,
        page30,
        page31,
        page27,
        page28,
        page29
    };
}
