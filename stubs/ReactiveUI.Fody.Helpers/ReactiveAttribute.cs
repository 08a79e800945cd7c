// Stand-in for ReactiveUI.Fody's helpers (not served): the attribute that the weaver in ReactiveUI.Fody/ looks for.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
