/*
 * Defines the one client-to-server RMI identifier, both as a constant and as a one-element list.
 */
namespace BuddyServerC2S
{
    using Nettention.Proud;
    using System.Runtime.CompilerServices;

    internal class Common
    {
        public const RmiID LoginToBuddyServer = (RmiID) 0x55f1;
        public static RmiID[] RmiIDList = new RmiID[] { (RmiID) 0x55f1 };
    }
}
