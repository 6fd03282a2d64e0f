/*
 * Exercises the mod's two patches, its extraction job and its self-repair comp against the stub
 * game through the Program helpers. The tests share static state (Program's map and colonist,
 * ModsConfig.BiotechActive and Scribe_Values), so whatever one test leaves set reaches the next
 * unless it is reset; RightClick switches Biotech back on each time.
 */
using HarmonyLib;
using RimWorld;
using Verse;
using Xunit;
using static Program;

public class ModTests
{
	[Fact]
	public void LoadingTheModAppliesBothPatches()
	{
		Assert.NotNull(Modification);
		Assert.Equal(2, Harmony.GetAllPatchedMethods().Count());
	}

	[Fact]
	public void UndraftedSelfShutDownColonyMechIsUsableForBills()
	{
		Pawn mech = Mech();
		Assert.True(mech.CurrentlyUsableForBills());
		mech.Drafted = true;
		Assert.False(mech.CurrentlyUsableForBills());
		mech.InBed = true;
		Assert.True(mech.CurrentlyUsableForBills());
		Assert.False(new Pawn { IsColonyMech = true }.CurrentlyUsableForBills());
	}

	[Fact]
	public void RightClickOffersExtractionForEachDeadMech()
	{
		// The third pawn is a plain pawn, so only the two mech corpses get an option.
		var opts = RightClick(Mech(), Mech(), new());
		Assert.Equal(2, opts.Count(o => o.Label == "Extract modifications"));
		opts[1].action();
		var job = colonist.jobs.curDriver.job;
		Assert.Equal(("RemoveModification", map.things[1]), (job.def.defName, job.targetA));
		colonist.health.capacities.lost.Add(PawnCapacityDefOf.Manipulation);
		Assert.Empty(FloatMenuMakerMap.ChoicesAtFor(new(), colonist));
		ModsConfig.BiotechActive = false;
		Assert.Empty(FloatMenuMakerMap.ChoicesAtFor(new(), new() { Map = map }));
	}

	[Fact]
	public void RemovalDropsEachModificationBesideTheCorpseAfterTheWork()
	{
		Pawn dead = Mech(Modification, Cut, Modification);
		RightClick(dead)[0].action();
		// The destroyed corpse ends the first job before it removes anything, as the later count
		// of three hediffs shows.
		map.things[0].Destroyed = true;
		Tick(colonist, 5000);
		RightClick(dead)[0].action();
		Tick(colonist, 4999);
		Assert.Equal("removing modifications.", colonist.jobs.curDriver.GetReport());
		Assert.Equal(3, Hediffs(dead).Count);
		colonist.Tick();
		Assert.Equal([Cut], Hediffs(dead).Select(h => h.def));
		// The corpse sits at 0,0, so placement puts the two modules in the first free cells of the
		// stub's order: (1,0), then (-1,1).
		Assert.Equal(["SelfRepairModule 1 0", "SelfRepairModule -1 1"], map.things.Skip(1).Select(t => $"{t.def.defName} {t.Position.x} {t.Position.z}"));
	}

	[Fact]
	public void SelfRepairCuresOneBadHediffEveryIntervalAndSavesItsCountdown()
	{
		Pawn mech = Mech(Modification, Cut, Cut);
		HediffComp comp = Hediffs(mech)[0].comps[0];
		Tick(mech, 1000);
		comp.CompExposeData();
		// From here Look reads back, so the next call restores the countdown saved after 1000
		// ticks and the 3000 ticks in between are lost.
		Scribe_Values.loading = true;
		Tick(mech, 3000);
		comp.CompExposeData();
		Tick(mech, 3999);
		Assert.Equal(3, Hediffs(mech).Count);
		mech.Tick();
		Assert.Equal(2, Hediffs(mech).Count);
		// With the dictionary empty, loading falls back to the default that the comp passes to
		// Look.
		Scribe_Values.saved.Clear();
		comp.CompExposeData();
		Scribe_Values.loading = false;
		Tick(mech, 5001);
		Assert.Equal([Modification], Hediffs(mech).Select(h => h.def));
		Assert.Equal("ticksToSelfRepair: 5000", comp.CompDebugString());
	}
}
