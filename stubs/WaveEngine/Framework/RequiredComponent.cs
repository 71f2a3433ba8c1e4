// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;

namespace WaveEngine.Framework
{
    /// <summary>
    /// Marks a field or property of a component that the engine fills with a sibling component of the
    /// owner entity before ResolveDependencies. isExactType false also accepts derived types; a component of
    /// exactly the field's type is preferred, else one of a derived type; left null when the owner has none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class RequiredComponent : Attribute
    {
        public RequiredComponent()
            : this(true)
        {
        }

        public RequiredComponent(bool isExactType)
        {
            this.IsExactType = isExactType;
        }

        public bool IsExactType { get; private set; }
    }
}
