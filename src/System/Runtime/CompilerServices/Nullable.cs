/*
 * Defines NullableAttribute and the empty marker EmbeddedAttribute inside the assembly, so
 * nullable reference annotations can be recorded on the listed targets.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Property | AttributeTargets.Field |
        AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public NullableAttribute(byte c)
        {
            // A single flag is stored as a one-element array, so NullableFlags has one shape for
            // both constructors.
            NullableFlags = new byte[] { c };

        }
        public NullableAttribute(byte[] c)
        {
            NullableFlags = c;
        }
        public byte[] NullableFlags { get; }
    }
}


namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute
        : System.Attribute
    { }
}
