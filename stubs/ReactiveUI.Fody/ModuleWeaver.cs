// Stand-in for ReactiveUI.Fody's weaver (not served): turns each [Reactive] auto-property setter into
// this.RaiseAndSetIfChanged(ref backingField, value, propertyName).
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class ModuleWeaver : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }

    public override void Execute()
    {
        var raiseAndSetIfChanged = FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods
            .Single(method => method.Name == "RaiseAndSetIfChanged");

        // Only [Reactive] properties are rewritten here, while ReactiveUI.Fody's own weaver also
        // handles [ObservableAsProperty] properties.
        var properties = ModuleDefinition.GetTypes().SelectMany(type => type.Properties)
            .Where(property => property.CustomAttributes
                .Any(attribute => attribute.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute"));

        foreach (var property in properties)
        {
            var method = new GenericInstanceMethod(ModuleDefinition.ImportReference(raiseAndSetIfChanged));
            method.GenericArguments.Add(property.DeclaringType);
            method.GenericArguments.Add(property.PropertyType);

            var setter = property.SetMethod;
            setter.Body.Instructions.Clear();
            setter.DebugInformation.SequencePoints.Clear();

            var il = setter.Body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, property.DeclaringType.Fields.Single(field => field.Name == $"<{property.Name}>k__BackingField"));
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, method);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        }
    }
}
