// The game's part: loads this mod folder and plays each job.
using RimWorld;
using Verse;

public static class Program
{
	/// <summary>
	/// Cut is built here rather than loaded, so it has no comps and keeps the stub's default isBad
	/// of true; Modification is filled in by the static constructor.
	/// </summary>
	public static HediffDef Modification, Cut = new() { defName = "Cut" };
	public static Map map;
	public static Pawn colonist;

	static Program()
	{
		// The mod folder is four directories above the build output, and it must load before the
		// def lookup below, which throws if that def is missing.
		LoadedModManager.LoadMod(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
		Modification = (HediffDef)LoadedModManager.defs["PELDETOR_SelfRepair"];
	}

	/// <summary>
	/// Hediffs are added in argument order, so index 0 of the list is the first one passed, which
	/// callers rely on when reading comps[0].
	/// </summary>
	public static Pawn Mech(params HediffDef[] hediffs)
	{
		Pawn mech = new() { IsColonyMech = true, mechWorkMode = MechWorkModeDefOf.SelfShutdown, RaceProps = { IsMechanoid = true } };
		Array.ForEach(hediffs, mech.health.AddHediff);
		return mech;
	}

	public static List<Hediff> Hediffs(Pawn pawn) => pawn.health.hediffSet.hediffs;

	public static void Tick(Pawn pawn, int ticks)
	{
		for (int i = 0; i < ticks; i++) pawn.Tick();
	}

	/// <summary>
	/// Each call replaces map and colonist; corpses enter map.things in argument order, so a
	/// corpse's index matches its pawn's position in the call.
	/// </summary>
	public static List<FloatMenuOption> RightClick(params Pawn[] dead)
	{
		ModsConfig.BiotechActive = true;
		map = new();
		map.things.AddRange(dead.Select(p => new Corpse { InnerPawn = p }));
		colonist = new() { Map = map };
		return FloatMenuMakerMap.ChoicesAtFor(new(), colonist);
	}

	static void Main()
	{
		Pawn mech = Mech(Modification, Cut, new() { defName = "Crack" });
		Console.Write("Self-shut-down mech usable for bills: " + mech.CurrentlyUsableForBills());
		mech.Drafted = true;
		Console.WriteLine(", drafted: " + mech.CurrentlyUsableForBills());
		// Single throws unless exactly one option comes back, here the one for the single dead
		// mech.
		FloatMenuOption option = RightClick(Mech(Modification, Modification)).Single();
		option.action();
		colonist.Tick();
		Console.WriteLine($"{option.Label}: {colonist.jobs.curDriver.GetReport()}");
		Tick(colonist, 4999);
		map.things.ForEach(t => Console.WriteLine($"{t.def?.defName ?? "Corpse"} at {t.Position.x}, {t.Position.z}"));
		// The pass with 0 ticks prints the hediffs before any ticking.
		foreach (int ticks in new[] { 0, 5000 })
		{
			Tick(mech, ticks);
			Console.WriteLine($"Mech's hediffs after {ticks} ticks: " + string.Join(", ", Hediffs(mech).Select(h => h.def.defName)));
		}
		Console.WriteLine(Hediffs(mech)[0].comps[0].CompDebugString());
	}
}
