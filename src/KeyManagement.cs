/*
 * Installs an encryption key during setup when the installer's global property store enables
 * advanced encryption and supplies a key. The key and a registry path are passed by name to a
 * static method run through the installer's method handler.
 */
using System;
using System.Collections.Generic;

namespace Security.Configuration
{
    public class KeyManagement
    {
        public bool InstallKey()
        {
            bool success = true;

            var globalPropertyStore = (Installer.GlobalPropertyStore)System.Windows.Application.Current.Properties["GlobalProp"];

            if (globalPropertyStore.GlobalUseAdvancedEncryption &&
                !String.IsNullOrEmpty(globalPropertyStore.GlobalAdvancedEncryptionKey))
            {
                // Joins the brand registry root and the display version with a backslash, so root
                // R and version V give R\V.
                string registryKey = string.Format(@"{0}\{1}", globalPropertyStore.GlobalBrandRegistryRoot, globalPropertyStore.GlobalDisplayVersion);

                var parameterArguments = new Dictionary<string, object>();
                parameterArguments.Add("key", globalPropertyStore.GlobalAdvancedEncryptionKey);
                parameterArguments.Add("registryKey", registryKey);

                // A null result counts as failure. When encryption is off or the key is empty,
                // nothing runs and true is returned.
                success = Installer.MethodHandler.RunStaticMethod("Security.Cryptography", " ValreNex.Security.Cryptography.PmeKeyManager", "InstallSystemKey", parameterArguments) != null;
            }

            return success;
        }
    }
}
