// Stand-in for the maker's licence server (not the real one): it grants nothing. No key,
// setting or date makes it answer yes; the add-in's licence check asks it and so stays refused.
namespace LicenseServer
{
    public static class LicenseClient
    {
        /// <summary>Asks whether the machine holds a licence for the module: always refused here.</summary>
        public static bool Verify(string moduleCode, string machineName) => false;
    }
}
