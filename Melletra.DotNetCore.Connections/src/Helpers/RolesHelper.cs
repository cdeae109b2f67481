/*
 * Holds a fixed catalog of role types and decides which products a user's roles unlock. The
 * constructor fills one admin list with every role, plus three product lists that reuse some of
 * the same Role instances. GetValidProducts grants a product when the user holds every role type
 * in that product's list, and GetListOfRequiredRoles reports the descriptions for it. A single
 * instance is created on first request and reused.
 */
using System.Collections.Generic;
using System.Linq;
using Melletra.DotNetCore.Utility;

namespace Melletra.DotNetCore.Connections.Helpers
{
    public class RolesHelper
    {
        /// <summary>
        /// A Role cannot change after construction. RoleType is the key matched against user role
        /// strings, and Description is what GetListOfRequiredRoles returns.
        /// </summary>
        public class Role
        {
            public string RoleType { get; private set; }
            public string Description { get; private set; }
            public bool IsAdminRole { get; private set; }

            public Role(string roleType, string description, bool isAdminRole = false)
            {
                RoleType = roleType;
                Description = description;
                IsAdminRole = isAdminRole;
            }
        }

        private static RolesHelper _rolesHelper;
        private readonly List<Role> _adminRoles;
        private readonly List<Role> _powerPointRoles;
        private readonly List<Role> _wordRoles;
        private readonly List<Role> _excelRoles;

        private RolesHelper()
        {
            // The admin list ends up with 28 roles, which is every role defined here. That is why
            // GetRole can search it alone.
            _adminRoles = new List<Role>(30);

            _powerPointRoles = new List<Role>(2);
            _wordRoles = new List<Role>(4);
            _excelRoles = new List<Role>(4);

            // Add admin roles to control add-in access
            _adminRoles.Add(new Role("authorization.roles", "Manage All Roles", true));
            _adminRoles.Add(new Role("audit", "View Activity Logs"));
            _adminRoles.Add(new Role("customer.edit", "Manage all Company Settings", true));
            _adminRoles.Add(new Role("developer.token.manage", "Manage all Access Tokens", true));
            _adminRoles.Add(new Role("user.edit", "Edit Users"));
            _adminRoles.Add(new Role("user.invite", "Add New People"));
            _adminRoles.Add(new Role("group.edit", "Edit Groups"));
            _adminRoles.Add(new Role("group.admin", "Manage All Groups", true));
            _adminRoles.Add(new Role("profile.achieve.assign", "Assign Achievements"));
            _adminRoles.Add(new Role("buzz.admin", "Edit Conversations and Messages"));
            _adminRoles.Add(new Role( "appstore.admin", "Manage All Appstore Apps", true));
            _adminRoles.Add(new Role("appstore.edit", "Use Appstore"));
            _adminRoles.Add(new Role("tasks.admin", "Manage All Projects and Tasks", true));
            _adminRoles.Add(new Role("approvalcenter.admin", "Manage All Approvals", true));
            
            // This one Role instance is added to every list, so all four products require it.
            var melletraAppsRead = new Role("domoapps.read", "View MelletraApps");
            _adminRoles.Add(melletraAppsRead);
            _excelRoles.Add(melletraAppsRead);
            _wordRoles.Add(melletraAppsRead);
            _powerPointRoles.Add(melletraAppsRead);

            _adminRoles.Add(new Role("domoapps.edit", "Create MelletraApps"));
            _adminRoles.Add(new Role("content.card.embed", "Embed Cards"));
            _adminRoles.Add(new Role("content.card.edit", "Edit Cards"));
            _adminRoles.Add(new Role("content.page.edit", "Edit Pages"));

            var contentExport = new Role("content.export", "Export From Melletra");
            _adminRoles.Add(contentExport);
            _excelRoles.Add(contentExport);
            _wordRoles.Add(contentExport);
            _powerPointRoles.Add(contentExport);

            _adminRoles.Add(new Role("content.admin", "Manage All Cards and Pages", true));
            _adminRoles.Add(new Role("certifiedcontent.admin", "Certified Cards and Datasets"));
            _adminRoles.Add(new Role("saasaas.edit", "Edit Publication Groups"));

            // This role is not added to the PowerPoint list. PowerPoint needs only domoapps.read
            // and content.export, while Excel and Word also need this role.
            var datasetManage = new Role("dataset.manage", "Edit Data");
            _adminRoles.Add(datasetManage);
            _wordRoles.Add(datasetManage);
            _excelRoles.Add(datasetManage);

            _adminRoles.Add(new Role("dataset.admin", "Manage All Data", true));
            _adminRoles.Add(new Role("dataset.system", "System DataSets"));

            _adminRoles.Add(new Role("alert.edit", "Use Alerts"));
            _adminRoles.Add(new Role("alert.admin", "Manage All Alerts", true));
        }

        public static RolesHelper GetRolesHelper()
        {
            return _rolesHelper ?? (_rolesHelper = new RolesHelper());
        }

        /// <summary>
        /// For example, the roles domoapps.read and content.export unlock PowerPoint only. Adding
        /// dataset.manage also unlocks Excel and Word, and MelletraSdk needs all 28 admin role
        /// types. Null or empty roles give an empty list.
        /// </summary>
        public List<Constants.Product> GetValidProducts(List<string> roles)
        {
            // We know the user is able to use the SDK,
            // now we need to figure out which products they are able to use
            // based on the admin roles.
            var toReturn = new List<Constants.Product>(4);
            if (roles != null && roles.Count > 0)
            {
                // Argument order matters: the product's required types are the subset and the
                // user's roles are the master list. Extra user roles therefore never block a
                // product.
                if (ListIsSubset(roles, GetRoleTypes(_adminRoles)))
                {
                    toReturn.Add(Constants.Product.MelletraSdk);
                }
                if (ListIsSubset(roles, GetRoleTypes(_excelRoles)))
                {
                    toReturn.Add(Constants.Product.Excel);
                }
                if (ListIsSubset(roles, GetRoleTypes(_wordRoles)))
                {
                    toReturn.Add(Constants.Product.Word);
                }
                if (ListIsSubset(roles, GetRoleTypes(_powerPointRoles)))
                {
                    toReturn.Add(Constants.Product.PowerPoint);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Returns descriptions rather than role types. A product with no list here gets null, not
        /// an empty list.
        /// </summary>
        public List<string> GetListOfRequiredRoles(Constants.Product product)
        {
            if (product == Constants.Product.MelletraSdk)
            {
                return GetDescriptions(_adminRoles);
            }

            if (product == Constants.Product.Excel)
            {
                return GetDescriptions(_excelRoles);
            }

            if (product == Constants.Product.Word)
            {
                return GetDescriptions(_wordRoles);
            }

            if (product == Constants.Product.PowerPoint)
            {
                return GetDescriptions(_powerPointRoles);
            }

            return null;
        }

        public Role GetRole(string type)
        {
            if (string.IsNullOrEmpty(type)) return null;
            // Only the admin list is searched, and it already holds every role. Matching here
            // ignores case in the current culture, unlike GetValidProducts.
            return _adminRoles.FirstOrDefault(x => x.RoleType.Equals(type, System.StringComparison.CurrentCultureIgnoreCase));
        }

        private List<string> GetRoleTypes(List<Role> roles)
        {
            return roles.Select(x => x.RoleType).ToList();
        }

        private List<string> GetDescriptions(List<Role> roles)
        {
            return roles.Select(x => x.Description).ToList();
        }

        //Check to see if the second list is a subset of the first
        private bool ListIsSubset(List<string> masterList, List<string> subsetList)
        {
            // Except uses default string equality, so role types must match exactly, including
            // case. Duplicates in either list have no effect.
            return !subsetList.Except(masterList).Any();
        }
    }
}
