/*
 * Declares a sealed attribute pairing an Option with an arbitrary value, allowed repeatedly on
 * classes, structs, methods and properties, and not inherited.
 */
namespace Unity.IL2CPP.CompilerServices
{
	[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Method | System.AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
	internal sealed class Il2CppSetOptionAttribute : System.Attribute
	{
		public Option Option { get; }
		public object Value { get; }

		public Il2CppSetOptionAttribute(Option option, object value)
		{
			this.Option = option;
			Value = value;
		}
	}
}
