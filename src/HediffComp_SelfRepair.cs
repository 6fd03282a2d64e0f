/*
 * Each pawn carrying this hediff component runs a countdown of 5000 ticks. Each time the countdown
 * runs out, one random bad hediff on the pawn is cured and the countdown restarts. The properties
 * class only points the def at the component class. The countdown is saved with the game, so it
 * resumes where it left off.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace MechanoidModifications
{
	public class HediffCompProperties_SelfRepair : HediffCompProperties
	{
        public HediffCompProperties_SelfRepair()
        {
            compClass = typeof(HediffComp_SelfRepair);
        }
    }

    public class HediffComp_SelfRepair : HediffComp
    {
        /// <summary>
        /// Ticks left before the next cure. It drops by one on each CompPostTick call and is reset
        /// to 5000 once it reaches zero or below.
        /// </summary>
        private int ticksToSelfRepair;

        public new HediffCompProperties_SelfRepair Props => (HediffCompProperties_SelfRepair)props;

        public override void CompPostMake()
        {
            base.CompPostMake();
            ResetTicksToSelfRepair();
        }
        private void ResetTicksToSelfRepair()
        {
            ticksToSelfRepair = 5000;
        }

        public override void CompPostTick(ref float severityAdjustment)
        {
            ticksToSelfRepair--;
            if (ticksToSelfRepair <= 0)
            {
                TryHealRandomSelfRepair(Pawn, parent.LabelCap);
                ResetTicksToSelfRepair();
            }
        }

        public static void TryHealRandomSelfRepair(Pawn pawn, string cause)
        {
            // Picks at random among hediffs whose def is marked bad. If there are none,
            // TryRandomElement returns false and nothing is cured.
            if ((from hd in pawn.health.hediffSet.hediffs
                 where hd.def.isBad
                 select hd).TryRandomElement(out Hediff hediff))
            {
                HealthUtility.Cure(hediff);
            }
        }

        public override void CompExposeData()
        {
            // Defaults to 0 when absent from a save, so the first tick after loading goes to -1
            // and triggers a cure at once.
            Scribe_Values.Look(ref ticksToSelfRepair, "ticksToSelfRepair", 0);
        }

        public override string CompDebugString()
        {
            return "ticksToSelfRepair: " + ticksToSelfRepair;
        }
    }
}
