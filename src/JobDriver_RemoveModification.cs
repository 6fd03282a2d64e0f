/*
 * Defines the job a pawn performs on a mechanoid corpse. The pawn reserves the corpse and walks to
 * touch it. It then works for 5000 ticks with a progress bar, effect and sounds, and finally, in
 * one instant step, removes the marked hediffs and places their items nearby. The job def is bound
 * by name into a static field when defs load. Without Biotech the driver yields no toils, and the
 * job fails if the corpse is destroyed or its inner pawn is not a mechanoid.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace MechanoidModifications
{
    [DefOf]
    public static class MechanoidModificationsJobDefOf
    {
        /// <summary>
        /// Filled from the JobDef whose defName matches this field name. The float-menu patch
        /// builds the job from it.
        /// </summary>
        public static JobDef RemoveModification;
        static MechanoidModificationsJobDefOf()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(MechanoidModificationsJobDefOf));
        }
    }

    /// <summary>
    /// Strips hediffs whose defName contains the PELDETOR_ prefix from a dead mechanoid and drops
    /// their removal items near the corpse.
    /// </summary>
    public class JobDriver_RemoveModification : JobDriver
    {
        protected Corpse Corpse => (Corpse)job.GetTarget(CorpseInd).Thing;

        private const TargetIndex CorpseInd  = TargetIndex.A;

        public const int RemoveTicks = 5000;

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            // Reserves the corpse for a single claimant, so two pawns cannot work on the same
            // corpse at once.
            return pawn.Reserve(Corpse, job, 1, -1, null, errorOnFailed);
        }

        public override string GetReport()
        {
            return "ReportRemovingModifications".Translate();
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            if (!ModLister.CheckBiotech("Remove modififcation"))
            {
                yield break;
            }

            this.FailOnDestroyedOrNull(CorpseInd);
            // This condition is checked for the whole job, not just at its start, so the target
            // must stay a mechanoid corpse throughout.
            this.FailOn(() => !Corpse.InnerPawn.RaceProps.IsMechanoid);

            yield return Toils_Goto.GotoThing(CorpseInd, PathEndMode.Touch);

            Toil waitToil = Toils_General.Wait(RemoveTicks, CorpseInd).WithProgressBarToilDelay(CorpseInd, false, -0.5f).WithEffect(() => EffecterDefOf.MechRepairing, CorpseInd).PlaySustainerOrSound(SoundDefOf.RepairMech_Touch);
            waitToil.PlaySoundAtEnd(SoundDefOf.Mechlink_Removed);
            waitToil.handlingFacing = true;
            yield return waitToil;

            Toil removeToil = ToilMaker.MakeToil("MakeNewToils");
            removeToil.initAction = delegate
            {
                Pawn innerPawn = Corpse.InnerPawn;
                List<Hediff> hediffs = innerPawn.health.hediffSet.hediffs;
                // Iterates backwards because RemoveHediff shrinks this list. A forward index would
                // skip the element after each removal.
                for (int i = hediffs.Count - 1; i >= 0; i--)
                {
                    if (hediffs[i].def.defName.Contains("PELDETOR_"))
                    {
                        // The item is built from the hediff def's spawnThingOnRemoved, looked up
                        // again by its defName. It is created before the hediff is removed and
                        // then placed near the corpse.
                        Thing thing = ThingMaker.MakeThing(ThingDef.Named(hediffs[i].def.spawnThingOnRemoved.defName));
                        innerPawn.health.RemoveHediff(hediffs[i]);
                        GenPlace.TryPlaceThing(thing, Corpse.Position, Map, ThingPlaceMode.Near);
                    }
                }
            };
            removeToil.defaultCompleteMode = ToilCompleteMode.Instant;
            yield return removeToil;

        }
    }
}
