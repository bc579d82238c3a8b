/*
 * Parameterless delegate that returns an IJsonWrapper for LitJson to fill.
 */
namespace LitJson
{
	public delegate IJsonWrapper WrapperFactory();
}
