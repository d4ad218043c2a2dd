// Stand-in for the ReactiveUI.Fody weaver: the setter of each [Reactive] auto-property becomes
// this.RaiseAndSetIfChanged(ref backingField, value, "Name").
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

/// <summary>
/// Ткач свойств [Reactive].
/// </summary>
public class ModuleWeaver : BaseModuleWeaver
{
    /// <inheritdoc />
    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }

    /// <inheritdoc />
    public override void Execute()
    {
        var raiseAndSet = ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions")
            .Methods.Single(m => m.Name == "RaiseAndSetIfChanged"));
        // Unlike ReactiveUI.Fody, which weaves only types derived from an IReactiveObject type,
        // this stub rewrites [Reactive] setters in any type.
        var properties = ModuleDefinition.GetTypes().SelectMany(t => t.Properties)
            .Where(p => p.SetMethod != null && p.CustomAttributes.Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute"));
        foreach (var property in properties)
        {
            var backingField = property.DeclaringType.Fields.Single(f => f.Name == $"<{property.Name}>k__BackingField");
            var call = new GenericInstanceMethod(raiseAndSet);
            call.GenericArguments.Add(property.DeclaringType);
            call.GenericArguments.Add(property.PropertyType);
            var body = property.SetMethod.Body;
            body.Instructions.Clear();
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, backingField);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, call);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        }
    }
}
