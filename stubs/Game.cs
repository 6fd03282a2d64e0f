// Stand-in for the game that src/ is written for.
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace UnityEngine
{
	public struct Vector3 { public float x, z; }
}

namespace Verse
{
	public class StaticConstructorOnStartup : Attribute { }
	public class Def { public string defName, label; }
	public class JobDef : Def { public Type driverClass; }
	public class HediffCompProperties { public Type compClass; }
	public class HediffSet { public List<Hediff> hediffs = []; }
	public class RaceProperties { public bool IsMechanoid; }
	public class Map { public List<Thing> things = []; }
	public class Thing { public ThingDef def; public IntVec3 Position; public Map Map; public bool Destroyed; }
	public class Corpse : Thing { public Pawn InnerPawn; }
	public class LocalTargetInfo { public Thing Thing; }
	public static class ModsConfig { public static bool BiotechActive; }
	/// <summary>
	/// Unlike the game, which logs an error when Biotech is inactive, this stub only returns the
	/// flag.
	/// </summary>
	public static class ModLister { public static bool CheckBiotech(string featureName) => ModsConfig.BiotechActive; }
	public static class HealthUtility { public static void Cure(Hediff hediff) => hediff.pawn.health.RemoveHediff(hediff); }
	public static class ThingMaker { public static Thing MakeThing(ThingDef def) => new() { def = def }; }
	public enum ThingPlaceMode { Near }
	public class ThingDef : Def { public static ThingDef Named(string defName) => (ThingDef)LoadedModManager.defs[defName]; }
	public class HediffDef : Def { public bool isBad = true; public ThingDef spawnThingOnRemoved; public List<HediffCompProperties> comps = []; }
	public class HediffComp
	{
		public Hediff parent;
		public HediffCompProperties props;
		public Pawn Pawn => parent.pawn;
		public virtual void CompPostMake() { }
		public virtual void CompPostTick(ref float severityAdjustment) { }
		public virtual void CompExposeData() { }
		public virtual string CompDebugString() => null;
	}
	public class Hediff { public HediffDef def; public Pawn pawn; public List<HediffComp> comps = []; public string LabelCap => def.label; }
	public class PawnCapacitiesHandler { public List<Def> lost = []; public bool CapableOf(Def capacity) => !lost.Contains(capacity); }
	public class Pawn_HealthTracker
	{
		public Pawn pawn;
		public HediffSet hediffSet = new();
		public PawnCapacitiesHandler capacities = new();
		public void RemoveHediff(Hediff hediff) => hediffSet.hediffs.Remove(hediff);
		public void AddHediff(HediffDef def)
		{
			Hediff hediff = new() { def = def, pawn = pawn };
			hediffSet.hediffs.Add(hediff);
			foreach (HediffCompProperties props in def.comps)
			{
				HediffComp comp = (HediffComp)Activator.CreateInstance(props.compClass);
				comp.parent = hediff;
				comp.props = props;
				hediff.comps.Add(comp);
				comp.CompPostMake();
			}
		}
	}
	public struct IntVec3 { public int x, z; public static IntVec3 FromVector3(Vector3 v) => new() { x = (int)v.x, z = (int)v.z }; }
	public static class GridsUtility { public static List<Thing> GetThingList(this IntVec3 c, Map map) => map.things.FindAll(t => t.Position.Equals(c)); }
	public static class GenPlace
	{
		public static bool TryPlaceThing(Thing thing, IntVec3 center, Map map, ThingPlaceMode mode)
		{
			// Tries only the centre and its eight neighbours, centre first, and throws when all
			// nine are taken; the game searches farther, checks the cells and can return false,
			// while this stub always returns true.
			thing.Position = Enumerable.Range(4, 9).Select(i => new IntVec3 { x = center.x + i % 3 - 1, z = center.z + i % 9 / 3 - 1 }).First(c => !c.GetThingList(map).Any());
			thing.Map = map;
			map.things.Add(thing);
			return true;
		}
	}
	public class Pawn : Thing
	{
		public Pawn_HealthTracker health = new();
		public Pawn_JobTracker jobs = new();
		public RaceProperties RaceProps = new();
		public bool IsColonyMech, Drafted, InBed;
		public Def mechWorkMode;
		public Pawn() { health.pawn = jobs.pawn = this; }
		/// <summary>
		/// Always succeeds here; in the game a reservation fails when another pawn already holds
		/// the target.
		/// </summary>
		public bool Reserve(params object[] args) => true;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CurrentlyUsableForBills() => InBed;
		public void Tick()
		{
			jobs.curDriver?.DriverTick();
			float severityAdjustment = 0;
			foreach (HediffComp comp in health.hediffSet.hediffs.SelectMany(h => h.comps).ToList()) comp.CompPostTick(ref severityAdjustment);
		}
	}
	public class FloatMenuOption(string label, Action action) { public string Label = label; public Action action = action; }
	public static class Translator
	{
		public static Dictionary<string, string> keyed = [];
		public static string Translate(this string key) => keyed.TryGetValue(key, out string text) ? text : key;
	}
	public static class GenCollection
	{
		public static bool TryRandomElement<T>(this IEnumerable<T> source, out T result)
		{
			result = source.OrderBy(_ => Guid.NewGuid()).FirstOrDefault();
			return source.Any();
		}
	}
	public static class Scribe_Values
	{
		public static bool loading;
		public static Dictionary<string, object> saved = [];
		public static void Look<T>(ref T value, string label, T defaultValue)
		{
			if (!loading) saved[label] = value;
			else value = saved.TryGetValue(label, out object v) ? (T)v : defaultValue;
		}
	}
	public static class LoadedModManager
	{
		public static Dictionary<string, Def> defs = [];
		static List<Type> types = [.. typeof(Def).Assembly.GetTypes()];
		static Type TypeNamed(string name) => types.First(t => t.Name == name || t.FullName == name);
		static List<XElement> Load(string folder) => [.. Directory.GetFiles(folder, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements())];
		static object Parse(Type type, XElement xml) =>
			type == typeof(Type) ? TypeNamed(xml.Value) :
			type.IsSubclassOf(typeof(Def)) ? defs[xml.Value] :
			type.IsGenericType ? xml.Elements().Select(li => (HediffCompProperties)Activator.CreateInstance(TypeNamed(li.Attribute("Class").Value))).ToList() :
			Convert.ChangeType(xml.Value, type);
		public static void LoadMod(string folder)
		{
			types.AddRange(Directory.GetFiles(folder + "/Assemblies", "*.dll").SelectMany(f => Assembly.LoadFrom(f).GetTypes()));
			Load(folder + "/Languages/English/Keyed").ForEach(e => Translator.keyed[e.Name.LocalName] = e.Value);
			List<XElement> xmls = Load(folder + "/Defs");
			xmls.ForEach(xml => defs[xml.Element("defName").Value] = (Def)Activator.CreateInstance(TypeNamed(xml.Name.LocalName)));
			foreach (XElement field in xmls.Elements())
			{
				Def def = defs[field.Parent.Element("defName").Value];
				FieldInfo info = def.GetType().GetField(field.Name.LocalName);
				info.SetValue(def, Parse(info.FieldType, field));
			}
			foreach (FieldInfo info in types.Where(t => t.IsDefined(typeof(DefOf))).SelectMany(t => t.GetFields())) info.SetValue(null, defs[info.Name]);
			types.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup))).ToList().ForEach(t => RuntimeHelpers.RunClassConstructor(t.TypeHandle));
		}
	}
}

namespace Verse.AI
{
	public enum TargetIndex { A }
	public enum PathEndMode { Touch }
	public enum ToilCompleteMode { Instant }
	public static class ToilMaker { public static Toil MakeToil(string debugName) => new(); }
	public class Job { public JobDef def; public Thing targetA; public LocalTargetInfo GetTarget(TargetIndex ind) => new() { Thing = targetA }; }
	public static class JobMaker { public static Job MakeJob(JobDef def, Thing targetA) => new() { def = def, targetA = targetA }; }
	public class Toil
	{
		public Action<Pawn> initAction;
		public ToilCompleteMode defaultCompleteMode;
		public int defaultDuration;
		public bool handlingFacing;
		/// <summary>
		/// These return the toil unchanged, with none of the progress bar, effect or sound that the
		/// game adds.
		/// </summary>
		public Toil WithProgressBarToilDelay(params object[] args) => this;
		public Toil WithEffect(Func<Def> effecter, TargetIndex ind) => this;
		public Toil PlaySustainerOrSound(Def sound) => this;
		public Toil PlaySoundAtEnd(Def sound) => this;
	}
	public static class Toils_General { public static Toil Wait(int ticks, TargetIndex face) => new() { defaultDuration = ticks }; }
	public static class Toils_Goto
	{
		public static Toil GotoThing(TargetIndex ind, PathEndMode peMode) => new() { initAction = pawn => pawn.Position = pawn.jobs.curDriver.job.targetA.Position };
	}
	public abstract class JobDriver
	{
		public Pawn pawn;
		public Job job;
		List<Func<bool>> failConditions = [];
		IEnumerator<int> ticks;
		public Map Map => pawn.Map;
		public abstract bool TryMakePreToilReservations(bool errorOnFailed);
		public abstract string GetReport();
		protected abstract IEnumerable<Toil> MakeNewToils();
		public void FailOn(Func<bool> condition) => failConditions.Add(condition);
		public void FailOnDestroyedOrNull(TargetIndex ind) => FailOn(() => job.targetA?.Destroyed != false);
		public void DriverTick()
		{
			ticks ??= MakeNewToils().ToList().SelectMany(toil =>
			{
				toil.initAction?.Invoke(pawn);
				return Enumerable.Range(1, toil.defaultDuration).Skip(1);
			}).GetEnumerator();
			if (failConditions.Any(f => f()) || !ticks.MoveNext()) pawn.jobs.curDriver = null;
		}
	}
	public class Pawn_JobTracker
	{
		public Pawn pawn;
		public JobDriver curDriver;
		public void TryTakeOrderedJob(Job job)
		{
			JobDriver driver = (JobDriver)Activator.CreateInstance(job.def.driverClass);
			driver.pawn = pawn;
			driver.job = job;
			if (driver.TryMakePreToilReservations(true)) curDriver = driver;
		}
	}
}

namespace RimWorld
{
	public class DefOf : Attribute { }
	public static class DefOfHelper { public static void EnsureInitializedInCtor(Type defOf) { } }
	public static class MechWorkModeDefOf { public static Def SelfShutdown = new(); }
	public static class PawnCapacityDefOf { public static Def Manipulation = new(); }
	public static class EffecterDefOf { public static Def MechRepairing; }
	public static class SoundDefOf { public static Def RepairMech_Touch, Mechlink_Removed; }
	public static class MechanitorUtility { public static Def GetMechWorkMode(this Pawn mech) => mech.mechWorkMode; }
	public static class FloatMenuUtility { public static FloatMenuOption DecoratePrioritizedTask(FloatMenuOption option, params object[] args) => option; }
	public static class FloatMenuMakerMap
	{
		public static List<FloatMenuOption> ChoicesAtFor(Vector3 clickPos, Pawn pawn)
		{
			List<FloatMenuOption> opts = [];
			AddHumanlikeOrders(clickPos, pawn, opts);
			return opts;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AddHumanlikeOrders(Vector3 clickPos, Pawn pawn, List<FloatMenuOption> opts) { }
	}
}
