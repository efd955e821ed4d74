// Stand-in for the installer program's shared property bag, which the installer keeps in its WPF
// application's properties under "GlobalProp": the properties that KeyManagement reads.
namespace Installer
{
    public class GlobalPropertyStore
    {
        public bool GlobalUseAdvancedEncryption { get; set; }
        public string GlobalAdvancedEncryptionKey { get; set; }
        public string GlobalBrandRegistryRoot { get; set; }
        public string GlobalDisplayVersion { get; set; }
    }
}
