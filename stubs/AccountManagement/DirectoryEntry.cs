// Stand-in for System.DirectoryServices' DirectoryEntry: the WinNT entry of a principal of the in-process
// account store; a group's entry adds members by their WinNT path.
using System.DirectoryServices.AccountManagement;

namespace System.DirectoryServices
{
    public class DirectoryEntry
    {
        private readonly GroupPrincipal _group;

        internal DirectoryEntry(string path, GroupPrincipal group)
        {
            Path = path;
            _group = group;
        }

        public string Path { get; private set; }

        /// <summary>
        /// Only a group's "Add" is served: it adds the user named by the last part of the member's path.
        /// </summary>
        public object Invoke(string methodName, params object[] args)
        {
            if(_group == null || methodName != "Add")
            {
                throw new NotSupportedException(String.Format("'{0}' is not served on '{1}'.", methodName, Path));
            }

            var memberPath = (string)args[0];
            _group.AddMember(memberPath.Substring(memberPath.LastIndexOf('/') + 1));
            return null;
        }

        /// <summary>
        /// Changes apply as they are made, so there is nothing left to commit.
        /// </summary>
        public void CommitChanges() { }
    }
}
