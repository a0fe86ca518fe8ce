// Stand-in for the licence server, which this repository does not hold: it refuses every feature.
namespace PELDEBEX.ServerCluster.License
{
    public static class LicenseServer
    {
        public static bool IsLicensed(ClientFeatureType feature)
        {
            return false;
        }
    }
}
