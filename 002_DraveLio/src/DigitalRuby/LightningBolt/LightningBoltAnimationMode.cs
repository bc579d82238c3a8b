/*
 * Lightning bolt animation modes, with None as the default value 0.
 */
namespace DigitalRuby.LightningBolt
{
	public enum LightningBoltAnimationMode
	{
		None,
		Random,
		Loop,
		PingPong
	}
}
