// Stand-in for MonoMod: RuntimeDetour's Hook, Cil's ILContext and ILCursor, and the HookGen events (On.*, IL.*)
// for each host method that the mod hooks. A hooked host method runs its hooks around its own body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using MonoMod.Cil;
using Emit = System.Reflection.Emit;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        static readonly Dictionary<MethodBase, List<Delegate>> detours = new Dictionary<MethodBase, List<Delegate>>();

        /// <summary>
        /// This only records the detour. MonoMod's Hook patches from at once and is undone by
        /// Dispose. This one runs only when a host method wraps its body in Hook.Detoured, and it
        /// cannot be removed.
        /// </summary>
        public Hook(MethodBase from, MethodInfo to)
        {
            var types = to.GetParameters().Select(p => p.ParameterType).Concat(new[] { to.ReturnType }).ToArray();
            if (!detours.TryGetValue(from, out var list))
            {
                detours[from] = list = new List<Delegate>();
            }
            list.Add(Delegate.CreateDelegate(Expression.GetDelegateType(types), to));
        }

        // The body of a detoured host method, wrapped in its detours.
        internal static T Detoured<T>(MethodBase method, T body) where T : Delegate
            => Chain(detours.TryGetValue(method, out var list) ? list : new List<Delegate>(), body);

        // The body of a hooked host method, wrapped in the hooks on its event On.X.M (T is On.X.orig_M).
        internal static T On<T>(T body) where T : Delegate
        {
            var hooks = (Delegate)typeof(T).DeclaringType.GetField(typeof(T).Name.Substring(5), BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return Chain(hooks?.GetInvocationList() ?? new Delegate[0], body);
        }

        // The last added hook outermost, each given an orig that runs the rest and at the end the body.
        static T Chain<T>(IEnumerable<Delegate> hooks, T body) where T : Delegate
        {
            foreach (var hook in hooks)
            {
                var orig = Delegate.CreateDelegate(hook.GetType().GetMethod("Invoke").GetParameters()[0].ParameterType, body, "Invoke");
                var args = typeof(T).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
                body = Expression.Lambda<T>(Expression.Invoke(Expression.Constant(hook), new Expression[] { Expression.Constant(orig) }.Concat(args)), args).Compile();
            }
            return body;
        }
    }
}

namespace MonoMod.Cil
{
    /// <summary>
    /// MonoMod's MoveType also has AfterLabel, which this stub leaves out.
    /// </summary>
    public enum MoveType
    {
        Before,
        After,
    }

    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        static readonly Dictionary<short, Emit.OpCode> emitted = typeof(Emit.OpCodes).GetFields()
            .Select(f => (Emit.OpCode)f.GetValue(null)).ToDictionary(op => op.Value);

        // What EmitDelegate put in, where the compiled bodies find it.
        internal static readonly List<Delegate> Delegates = new List<Delegate>();

        public readonly MethodDefinition Method;

        public ILContext(MethodDefinition method)
        {
            Method = method;
        }

        public Collection<Instruction> Instrs => Method.Body.Instructions;

        // The host method's IL, read with Cecil, edited by the manipulators and compiled to run in its place.
        internal static T Compile<T>(MethodInfo method, Manipulator manipulators) where T : Delegate
        {
            if (manipulators == null)
            {
                return null;
            }
            var module = ModuleDefinition.ReadModule(method.Module.Assembly.Location);
            var context = new ILContext((MethodDefinition)module.LookupToken(method.MetadataToken));
            manipulators(context);

            var parameters = new[] { method.DeclaringType }.Concat(method.GetParameters().Select(p => p.ParameterType)).ToArray();
            var body = new Emit.DynamicMethod(method.Name, method.ReturnType, parameters, method.DeclaringType, true);
            var il = body.GetILGenerator();
            foreach (var instr in context.Instrs)
            {
                var op = emitted[instr.OpCode.Value];
                // Only some operands are emitted: none, an sbyte, an EmitDelegate delegate, or a
                // type, field or method reference. Any other, such as a branch target, a local, an
                // int or a string, throws NotSupportedException, whereas MonoMod's IL hooks take
                // any instruction.
                switch (instr.Operand)
                {
                    case null: il.Emit(op); break;
                    case sbyte b: il.Emit(op, b); break;
                    case Delegate d: EmitInvoke(il, d); break;
                    case MemberReference member:
                        switch (method.Module.ResolveMember(member.MetadataToken.ToInt32()))
                        {
                            case Type t: il.Emit(op, t); break;
                            case FieldInfo f: il.Emit(op, f); break;
                            case MethodInfo m: il.Emit(op, m); break;
                        }
                        break;
                    default: throw new NotSupportedException($"{method.Name}: {instr}");
                }
            }
            return (T)body.CreateDelegate(typeof(T));
        }

        // Calls the delegate with the arguments on the stack.
        static void EmitInvoke(Emit.ILGenerator il, Delegate d)
        {
            var invoke = d.GetType().GetMethod("Invoke");
            var args = invoke.GetParameters().Select(p => il.DeclareLocal(p.ParameterType)).ToArray();
            for (int i = args.Length - 1; i >= 0; i--)
            {
                il.Emit(Emit.OpCodes.Stloc, args[i]);
            }
            il.Emit(Emit.OpCodes.Ldsfld, typeof(ILContext).GetField(nameof(Delegates), BindingFlags.NonPublic | BindingFlags.Static));
            il.Emit(Emit.OpCodes.Ldc_I4, Delegates.IndexOf(d));
            il.Emit(Emit.OpCodes.Callvirt, typeof(List<Delegate>).GetMethod("get_Item"));
            il.Emit(Emit.OpCodes.Castclass, d.GetType());
            foreach (var arg in args)
            {
                il.Emit(Emit.OpCodes.Ldloc, arg);
            }
            il.Emit(Emit.OpCodes.Callvirt, invoke);
        }
    }

    public class ILCursor
    {
        readonly ILContext context;
        public int Index;

        public ILCursor(ILContext context)
        {
            this.context = context;
        }

        public bool TryGotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates)
        {
            var instrs = context.Instrs;
            for (int i = Index; i + predicates.Length <= instrs.Count; i++)
            {
                if (predicates.Select((match, j) => match(instrs[i + j])).All(matched => matched))
                {
                    Index = moveType == MoveType.After ? i + predicates.Length : i;
                    return true;
                }
            }
            return false;
        }

        public ILCursor Emit(OpCode opcode)
        {
            context.Instrs.Insert(Index++, Instruction.Create(opcode));
            return this;
        }

        public ILCursor EmitDelegate<T>(T cb) where T : Delegate
        {
            var call = Instruction.Create(OpCodes.Nop);
            call.OpCode = OpCodes.Call;
            call.Operand = cb;
            ILContext.Delegates.Add(cb);
            context.Instrs.Insert(Index++, call);
            return this;
        }
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchLdcI4(this Instruction instr, int value) => instr.OpCode.Code switch
        {
            Code.Ldc_I4 => (int)instr.Operand == value,
            Code.Ldc_I4_S => (sbyte)instr.Operand == value,
            >= Code.Ldc_I4_M1 and <= Code.Ldc_I4_8 => instr.OpCode.Code - Code.Ldc_I4_0 == value,
            _ => false,
        };

        public static bool MatchNewarr<T>(this Instruction instr)
            => instr.OpCode.Code == Code.Newarr && Is((TypeReference)instr.Operand, typeof(T));

        public static bool MatchStfld<T>(this Instruction instr, string name)
            => instr.OpCode.Code == Code.Stfld && instr.Operand is FieldReference field && field.Name == name && Is(field.DeclaringType, typeof(T));

        static bool Is(TypeReference reference, Type type) => reference.FullName.Replace('/', '+') == type.FullName;
    }
}

namespace IL.JollyCoop.JollyMenu
{
    public static class JollyPlayerSelector
    {
        static ILContext.Manipulator manipulators;
        internal static Action<global::JollyCoop.JollyMenu.JollyPlayerSelector> Body;

        public static event ILContext.Manipulator ctor
        {
            add { manipulators += value; Compile(); }
            remove { manipulators -= value; Compile(); }
        }

        /// <summary>
        /// Manipulators here edit the IL of the private Construct method, which the stub's
        /// constructor runs after its own first lines. MonoMod's IL ctor event edits the whole
        /// constructor instead. Every add or remove here recompiles the chain from the assembly
        /// file on disk.
        /// </summary>
        static void Compile() => Body = ILContext.Compile<Action<global::JollyCoop.JollyMenu.JollyPlayerSelector>>(
            typeof(global::JollyCoop.JollyMenu.JollyPlayerSelector).GetMethod("Construct", BindingFlags.NonPublic | BindingFlags.Instance), manipulators);
    }
}

#pragma warning disable CS0067 // the host's methods read these events through Hook.On
namespace On
{
    /// <summary>
    /// Adding a handler to these events patches nothing here: the stub's host methods read the
    /// handlers on each call through Hook.On. HookGen's events apply a detour as soon as a handler
    /// is added.
    /// </summary>
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        public delegate void orig_PostModsInit(global::RainWorld self);
        public delegate void hook_PostModsInit(orig_PostModsInit orig, global::RainWorld self);
        public static event hook_PostModsInit PostModsInit;
    }

    public static class Player
    {
        public delegate void orig_Jump(global::Player self);
        public delegate void hook_Jump(orig_Jump orig, global::Player self);
        public static event hook_Jump Jump;
        public delegate void orig_UpdateBodyMode(global::Player self);
        public delegate void hook_UpdateBodyMode(orig_UpdateBodyMode orig, global::Player self);
        public static event hook_UpdateBodyMode UpdateBodyMode;
        public delegate void orig_AddFood(global::Player self, int add);
        public delegate void hook_AddFood(orig_AddFood orig, global::Player self, int add);
        public static event hook_AddFood AddFood;
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update;
    }

    public static class PlayerGraphics
    {
        public delegate void orig_PopulateJollyColorArray(global::SlugcatStats.Name reference);
        public delegate void hook_PopulateJollyColorArray(orig_PopulateJollyColorArray orig, global::SlugcatStats.Name reference);
        public static event hook_PopulateJollyColorArray PopulateJollyColorArray;
        public delegate UnityEngine.Color orig_JollyFaceColorMenu(global::SlugcatStats.Name slugName, global::SlugcatStats.Name reference, int playerNumber);
        public delegate UnityEngine.Color hook_JollyFaceColorMenu(orig_JollyFaceColorMenu orig, global::SlugcatStats.Name slugName, global::SlugcatStats.Name reference, int playerNumber);
        public static event hook_JollyFaceColorMenu JollyFaceColorMenu;
        public delegate void orig_DrawSprites(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites;
    }

    public static class SlugcatStats
    {
        public delegate RWCustom.IntVector2 orig_SlugcatFoodMeter(global::SlugcatStats.Name slugcat);
        public delegate RWCustom.IntVector2 hook_SlugcatFoodMeter(orig_SlugcatFoodMeter orig, global::SlugcatStats.Name slugcat);
        public static event hook_SlugcatFoodMeter SlugcatFoodMeter;
    }

    public static class RainCycle
    {
        public delegate void orig_ctor(global::RainCycle self, World world, float minutes);
        public delegate void hook_ctor(orig_ctor orig, global::RainCycle self, World world, float minutes);
        public static event hook_ctor ctor;
    }

    public static class DeathPersistentSaveData
    {
        public delegate bool orig_CanUseUnlockedGates(global::DeathPersistentSaveData self, global::SlugcatStats.Name slugcat);
        public delegate bool hook_CanUseUnlockedGates(orig_CanUseUnlockedGates orig, global::DeathPersistentSaveData self, global::SlugcatStats.Name slugcat);
        public static event hook_CanUseUnlockedGates CanUseUnlockedGates;
    }

    public static class SLOracleBehaviorHasMark
    {
        public static class MoonConversation
        {
            public delegate void orig_PearlIntro(global::SLOracleBehaviorHasMark.MoonConversation self);
            public delegate void hook_PearlIntro(orig_PearlIntro orig, global::SLOracleBehaviorHasMark.MoonConversation self);
            public static event hook_PearlIntro PearlIntro;
            public delegate void orig_AddEvents(global::SLOracleBehaviorHasMark.MoonConversation self);
            public delegate void hook_AddEvents(orig_AddEvents orig, global::SLOracleBehaviorHasMark.MoonConversation self);
            public static event hook_AddEvents AddEvents;
        }
    }

    public static class SSOracleBehavior
    {
        public static class PebblesConversation
        {
            public delegate void orig_AddEvents(global::SSOracleBehavior.PebblesConversation self);
            public delegate void hook_AddEvents(orig_AddEvents orig, global::SSOracleBehavior.PebblesConversation self);
            public static event hook_AddEvents AddEvents;
        }
    }

    public static class PebblesPearl
    {
        public delegate void orig_Update(global::PebblesPearl self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::PebblesPearl self, bool eu);
        public static event hook_Update Update;
    }

    public static class RegionGate
    {
        public delegate bool orig_customOEGateRequirements(global::RegionGate self);
        public delegate bool hook_customOEGateRequirements(orig_customOEGateRequirements orig, global::RegionGate self);
        public static event hook_customOEGateRequirements customOEGateRequirements;
    }

    public static class RoomSpecificScript
    {
        public static class SU_A43SuperJumpOnly
        {
            public delegate void orig_Update(global::RoomSpecificScript.SU_A43SuperJumpOnly self, bool eu);
            public delegate void hook_Update(orig_Update orig, global::RoomSpecificScript.SU_A43SuperJumpOnly self, bool eu);
            public static event hook_Update Update;
        }
    }

    public static class AbstractCreature
    {
        public delegate void orig_Realize(global::AbstractCreature self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractCreature self);
        public static event hook_Realize Realize;
    }

    public static class PlayerState
    {
        public delegate void orig_Copy(global::PlayerState self, global::PlayerState copyFrom);
        public delegate void hook_Copy(orig_Copy orig, global::PlayerState self, global::PlayerState copyFrom);
        public static event hook_Copy Copy;
    }
}

namespace On.Oracle
{
    public static class OracleSwarmer
    {
        public delegate void orig_BitByPlayer(global::Oracle.OracleSwarmer self, Creature.Grasp grasp, bool eu);
        public delegate void hook_BitByPlayer(orig_BitByPlayer orig, global::Oracle.OracleSwarmer self, Creature.Grasp grasp, bool eu);
        public static event hook_BitByPlayer BitByPlayer;
    }
}

namespace On.JollyCoop.JollyMenu
{
    public static class JollyPlayerSelector
    {
        public delegate void orig_Update(global::JollyCoop.JollyMenu.JollyPlayerSelector self);
        public delegate void hook_Update(orig_Update orig, global::JollyCoop.JollyMenu.JollyPlayerSelector self);
        public static event hook_Update Update;
        public delegate void orig_GrafUpdate(global::JollyCoop.JollyMenu.JollyPlayerSelector self, float timeStacker);
        public delegate void hook_GrafUpdate(orig_GrafUpdate orig, global::JollyCoop.JollyMenu.JollyPlayerSelector self, float timeStacker);
        public static event hook_GrafUpdate GrafUpdate;
    }
}
