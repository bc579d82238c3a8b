/*
 * An abstract base exposing a version string and two integer codes as public, writable fields.
 */
namespace DraveLio
{
    public abstract class TermsOfServiceBase
    {
        /// <summary>
        /// SDK Version
        /// </summary>
        public string VERSION;
        public int TERMS_OF_SERVICE;
        public int LOCATION_INFO;
    }
}
