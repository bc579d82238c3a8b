/*
 * Internal reflection record for one member: its MemberInfo, a field flag and its Type.
 */
using System.Reflection;

namespace LitJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;

		public bool IsField;

		public System.Type Type;
	}
}
