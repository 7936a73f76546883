using RWCustom;
using System;
using System.Security.Policy;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Speedrunner;

enum page
{
    Oe1,
    oe2,
    oe3,
    oe4,
    oe5,
    oe6,
    oe7,
    oe8,
    oe9,
    oe10,
    oe11,
    oeSpecial1,
    oeSpecial2,
    oeSpecial3,
    oeSpecial4
}

interface IpageCode
{
    bool isOracle { get; set; }

    bool shouldOverFlow { get; set; }

    bool keyPressbool { get; set; }

    int MessageID { get; set; }
}


/// <summary>
/// With AllowMultiple false a class has at most one PageCode, so GetCustomAttribute returns that
/// one instead of throwing AmbiguousMatchException.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
sealed class PageCode : Attribute
{
    public string name { get; set; }

    /// <summary>
    /// Returns string.Empty when the type carries no PageCode, and name itself is null if the
    /// attribute left it unset. Callers compare with ==, which is ordinal and case-sensitive.
    /// </summary>
    public static string getNameOf(Type someClass)
    {
        if (Attribute.GetCustomAttribute(someClass, typeof(PageCode)) is not PageCode pageCode) return string.Empty;
        return pageCode.name;
    }
}

/// <summary>
/// The page classes are plain flag holders; their values come only from the object initializers in
/// PebblesPearl_Update.
/// </summary>
[PageCode(name = "oe1")]
class page1 : IpageCode
{
    public bool isOracle { get; set; }
    public bool shouldOverFlow { get; set; }

    public bool keyPressbool { get; set; }


    public int MessageID { get; set; }
}

[PageCode(name = "OE2")]
class page2 : IpageCode
{
    public bool isOracle { get; set; }
    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OE3")]
class page3 : IpageCode
{
    public bool isOracle { get; set; }
    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OE4")]
class page4 : IpageCode
{
    public bool isOracle { get; set; }
    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OE5")]
class page5 : IpageCode
{
    public bool isOracle { get; set; }
    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OE6")]
class page6 : IpageCode
{
    public bool isOracle { get; set; }
    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OE7")]
class page7 : IpageCode
{
    public bool isOracle { get; set; }
    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OE8")]
class page8 : IpageCode
{
    public bool isOracle { get; set; }
    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OE9")]
class page9 : IpageCode
{
    public bool isOracle { get; set; }
    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OE10")]
class page10 : IpageCode
{
    public bool isOracle { get; set; }

    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OE11")]
class page11 : IpageCode
{
    public bool isOracle { get; set; }

    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OEspecial1")]
class pageSpecial1 : IpageCode
{
    public bool isOracle { get; set; }

    public bool shouldOverFlow { get; set; }

    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OEspecial2")]
class pageSpecial2 : IpageCode
{
    public bool isOracle { get; set; }

    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OEspecial3")]
class pageSpecial3 : IpageCode
{
    public bool isOracle { get; set; }

    public bool shouldOverFlow { get; set; }
    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}

[PageCode(name = "OEspecial4")]
class pageSpecial4 : IpageCode
{
    public bool isOracle { get; set; }

    public bool shouldOverFlow { get; set; }

    public bool keyPressbool { get; set; }
    public int MessageID { get; set; }
}


internal static partial class OracleHooks
{
    /// <summary>
    /// For a Speedcat biting an SS swarmer: with skippableEncounter on, the mark is given and the
    /// method returns early, skipping the health loss and orig, unless something is in the stomach
    /// or SpearMasterPostCredits is the upcoming process. With it off, the mark is given and the
    /// code goes on.
    /// </summary>
    private static void OracleSwarmer_BitByPlayer(On.Oracle.OracleSwarmer.orig_BitByPlayer orig, Oracle.OracleSwarmer self, Creature.Grasp grasp, bool eu)
    {
        bool special = self.oracle.room.game.manager.upcomingProcess == MoreSlugcats.MoreSlugcatsEnums.ProcessID.SpearMasterPostCredits;
        if (self.oracle.ID == Oracle.OracleID.SS 
            && grasp.grabber is Player player
            && player.IsSpeedcat())
        {
            if (ConfigMenu.skippableEncounter.Value == true)
            {
                if ((!player.objectInStomach) && (!special))
                {
                    self.oracle.NewAction(Oracle.Oracle.Action.General_GiveMark);
                    return;
                }
            }
            else self.oracle.NewAction(Oracle.Oracle.Action.General_GiveMark);  
        }
        // Every bite that reaches this line costs health, Speedcat or not: 25 when eu is true,
        // 0.34 otherwise.
        self.oracle.health -= eu ? 25.0f : 0.34f;
        orig(self, grasp, eu);
    }

    /// <summary>
    /// This runs on every update while a Speedcat holds the pearl in grabbedBy[0], so the roll and
    /// InitiateSignal repeat each frame.
    /// </summary>
    private static void PebblesPearl_Update(On.PebblesPearl.orig_Update orig, PebblesPearl self, bool eu)
    {
        bool special = self.room.game.manager.upcomingProcess == MoreSlugcats.MoreSlugcatsEnums.ProcessID.SpearMasterPostCredits;
        if (self.grabbedBy.Count > 0 && self.grabbedBy[0].grabber is Player player && player.IsSpeedcat())
        {
            // A new System.Random is made on every call; Next(0, 11) yields 0 through 10
            // inclusive.
            int mark = new System.Random().Next(0, 11);
            if ((!special) && ConfigMenu.skippableEncounter.Value == true)
            {
                // Rolls 0, 4 and 7 call SpillGuts with amounts 0, 1 and 4, passing the roll as the
                // second argument.
                switch (mark)
                {
                    case 0: player.SpillGuts(0, mark); break;
                    case 1: page1 page; if (PageCode.getNameOf(typeof(page1)) == "oe1") page = new page1() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 1}; break;
                    case 2: page2 page2_; if (PageCode.getNameOf(typeof(page1)) == "oe2") page2_ = new page2() { isOracle = true, shouldOverFlow = false, keyPressbool = false, MessageID = 2 }; break;
                    case 3: page3 page3; if (PageCode.getNameOf(typeof(page3)) == "oe3") page3 = new page3() { isOracle = true, shouldOverFlow = false, keyPressbool = false, MessageID = 3 }; break;
                    case 4: player.SpillGuts(1f, mark); break;
                    case 5: page4 page4; if (PageCode.getNameOf(typeof(page4)) == "oe4") page4 = new page4() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 4 }; break;
                    case 6: page5 page5; if (PageCode.getNameOf(typeof(page5)) == "oe5") page5 = new page5() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 5 }; break;
                    case 7: player.SpillGuts(4.0f, mark); break;
                    case 8: page6 page6; if (PageCode.getNameOf(typeof(page6)) == "oe6") page6 = new page6() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 6 }; break;
                    case 9: page7 page7; if (PageCode.getNameOf(typeof(page7)) == "oe7") page7 = new page7() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 7 }; break;
                    case 10: page8 page8; if (PageCode.getNameOf(typeof(page8)) == "oe8") page8 = new page8() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 8 }; break;
                    case 11: page9 page9; if (PageCode.getNameOf(typeof(page9)) == "oe9") page9 = new page9() { isOracle = true, shouldOverFlow = false, keyPressbool = false, MessageID = 9 }; break;
                }   
            }
            // In the SpearMasterPostCredits case the branch follows the pearl's spearmasterMessage
            // (0 to 3) instead of the random roll.
            if ((special) && ConfigMenu.skippableEncounter.Value == true)
            {
                switch (self.spearmasterMessage)
                {
                    case 0: pageSpecial1 pageSpecial1; if (PageCode.getNameOf(typeof(pageSpecial1)) == "oeSpecial1") pageSpecial1 = new pageSpecial1() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 12 }; break;
                    case 1: pageSpecial2 pageSpecial2; if (PageCode.getNameOf(typeof(pageSpecial2)) == "oeSpecial2") pageSpecial2 = new pageSpecial2() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 13 }; break;
                    case 2: pageSpecial3 pageSpecial3; if (PageCode.getNameOf(typeof(pageSpecial3)) == "oeSpecial3") pageSpecial3 = new pageSpecial3() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 14 }; break; 
                    case 3: pageSpecial4 pageSpecial4; if (PageCode.getNameOf(typeof(pageSpecial4)) == "oeSpecial4") pageSpecial4 = new pageSpecial4() { isOracle = true, shouldOverFlow = true, keyPressbool = false, MessageID = 15 }; break;
                }
            }           
            // The signal is sent whatever skippableEncounter is set to, as long as a Speedcat is
            // holding the pearl.
            self.InitiateSignal(); 
        }
        orig(self, eu);
    }
}
