// Stand-in for SMO's ServerRole and DatabaseRole (Microsoft.SqlServer.Management.Smo): the fixed roles of
// the stand-in server and its databases and their members. A role made with new acts on the role that
// its parent holds under that name.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    public abstract class RoleBase : NamedSmoObject
    {
        private readonly List<string> _members = new List<string>();

        protected RoleBase(string name)
            : base(name) { }

        /// <summary>
        /// The role that the parent holds under this name; null when there is none.
        /// </summary>
        protected abstract RoleBase HeldRole { get; }

        /// <summary>
        /// A login for a server role, a user of the database for a database role.
        /// </summary>
        protected abstract bool CanJoin(string memberName);

        public void AddMember(string name)
        {
            var role = HeldRole;
            if(role == null)
            {
                throw new FailedOperationException(String.Format("Cannot alter the role '{0}', because it does not exist.", Name));
            }
            if(!CanJoin(name))
            {
                throw new FailedOperationException(String.Format("Cannot add the principal '{0}', because it does not exist or you do not have permission.", name));
            }
            if(!role._members.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                role._members.Add(name);
            }
        }

        protected StringCollection Members()
        {
            var members = new StringCollection();
            members.AddRange(HeldRole._members.ToArray());
            return members;
        }
    }

    public class ServerRole : RoleBase
    {
        public ServerRole(Server parent, string name)
            : base(name)
        {
            Parent = parent;
        }

        public Server Parent
        {
            get;
            private set;
        }

        protected override RoleBase HeldRole
        {
            get
            {
                return Parent.Roles[Name];
            }
        }

        protected override bool CanJoin(string memberName)
        {
            return Parent.Logins.Contains(memberName);
        }

        public StringCollection EnumMemberNames()
        {
            return Members();
        }
    }

    public class DatabaseRole : RoleBase
    {
        public DatabaseRole(Database parent, string name)
            : base(name)
        {
            Parent = parent;
        }

        public Database Parent
        {
            get;
            private set;
        }

        protected override RoleBase HeldRole
        {
            get
            {
                return Parent.Roles[Name];
            }
        }

        protected override bool CanJoin(string memberName)
        {
            return Parent.Users.Contains(memberName);
        }

        public StringCollection EnumMembers()
        {
            return Members();
        }
    }
}
