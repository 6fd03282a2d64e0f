/*
 * At game startup, Harmony applies every patch class in this assembly, including the two defined
 * here. The first lets undrafted colony mechs in self-shutdown mode count as usable for bills even
 * when the game says they are not. The second adds an "extract modifications" option to the
 * right-click menu for each mechanoid corpse in the clicked cell. It appears only when the
 * selected pawn can manipulate and Biotech is active, and choosing it orders the removal job on
 * that corpse.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using Verse;
using Verse.AI;
using RimWorld;

namespace MechanoidModifications
{
    [StaticConstructorOnStartup]
    public static class MechanoidModifications
    {
        static MechanoidModifications()
        {
            new Harmony("MechanoidModifications").PatchAll();
        }
    }

    [HarmonyPatch(typeof(Pawn), "CurrentlyUsableForBills")]
    internal class CurrentlyUsableForBillsPatch
    {
        private static void Postfix(Pawn __instance, ref bool __result)
        {
            // Only turns false into true. A result that is already true is left unchanged.
            if (__result == false)
            {
                    if (__instance.IsColonyMech && !__instance.Drafted)
                    {
                        if (__instance.GetMechWorkMode() == MechWorkModeDefOf.SelfShutdown)
                        {
                            __result = true;
                    }
                    }
            }
        }
    }

    [HarmonyPatch(typeof(FloatMenuMakerMap), "AddHumanlikeOrders")]
    internal class AddHumanlikeOrdersPatch
    {
        private static void Postfix(Vector3 clickPos, Pawn pawn, List<FloatMenuOption> opts)
        {
            // The click position is converted to a single cell, and only things in that exact cell
            // are considered.
            IntVec3 c = IntVec3.FromVector3(clickPos);
            if (pawn.health.capacities.CapableOf(PawnCapacityDefOf.Manipulation))
            {
                foreach (Thing item in c.GetThingList(pawn.Map))
                {
                    if (!(item is Corpse corpse))
                    {
                        continue;
                    }

                    if (ModsConfig.BiotechActive && corpse != null && corpse.InnerPawn.RaceProps.IsMechanoid)
                    {
                        
                            // The delegate captures this pawn and this corpse, and builds and
                            // orders the job only when the player picks the option.
                            opts.Add(FloatMenuUtility.DecoratePrioritizedTask(new FloatMenuOption("ExtractModifications".Translate(), delegate
                            {
                                Job job = JobMaker.MakeJob(MechanoidModificationsJobDefOf.RemoveModification, corpse);
                                pawn.jobs.TryTakeOrderedJob(job);
                            }), pawn, corpse));

                    }
                }
            }
        }
    }
}
