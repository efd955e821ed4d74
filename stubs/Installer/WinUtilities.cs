// Stand-in for the installer program's WinUtilities: creates a local Windows account, or sets its
// password, in the in-process account store of the AccountManagement stand-in.
using System.DirectoryServices.AccountManagement;

namespace Installer.InstallTools
{
    public class WinUtilities
    {
        /// <summary>
        /// The flag's one caller passes false; the stand-in gives it no behaviour.
        /// </summary>
        public void CreateUpdateWindowsUser(string userName, string password, bool flag)
        {
            using(var context = new PrincipalContext(ContextType.Machine))
            {
                var user = UserPrincipal.FindByIdentity(context, userName) ?? new UserPrincipal(context) { Name = userName };
                user.SetPassword(password);
                user.Save();
            }
        }
    }
}
