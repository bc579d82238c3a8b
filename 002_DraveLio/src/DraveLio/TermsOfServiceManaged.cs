/*
 * Sets the version, plus the terms and location-info codes that UIViewManaged answers, from
 * Locations.
 */
namespace DraveLio
{
    public class TermsOfServiceManaged : TermsOfServiceBase
    {
        public TermsOfServiceManaged()
        {
            VERSION = "1.1.1.4000";
            TERMS_OF_SERVICE = Locations.TermsOfService;
            LOCATION_INFO = Locations.LocationInfo;
        }
    }
}
