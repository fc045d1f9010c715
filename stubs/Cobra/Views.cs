// Stand-in for the host program's view files (Cobra CRM: the .fma layout of the open view); not the real library:
// writes a plain view (an address grid with a contacts tab) into the host folders and makes it the current view.
using System;
using System.IO;

namespace Cobra.Common
{
    public static partial class CobraHost
    {
        /// <summary>Root/DataSources and a tab whose grid hangs off the address grid ({0}), as ViewHandler reads them.</summary>
        private const string View = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Root>
  <DataSources>
    <DataSource TableName="",ADDRESSES"" MasterTableControl="""" />
    <DataSource TableName="",CONTACTS"" MasterTableControl=""ADDRESSES:{0}"" />
  </DataSources>
  <Component Type=""Splitter"" Position=""0"">
    <Component Type=""Frame"">
      <Component Type=""Table"" Name=""ADDRESSES"" TableName=""ADDRESSES"">
        <ParameterEx>
          <Table TableName="",ADDRESSES"" />
          <GridOptions GridName=""ADDRESSES:{0}"" />
        </ParameterEx>
      </Component>
    </Component>
    <Component Type=""Tab"" SelectionIndex=""0"">
      <Component Type=""TabItem"" Caption=""Kontakte"">
        <Component Type=""Table"" Name=""CONTACTS"" TableName=""CONTACTS"">
          <ParameterEx>
            <Table TableName="",CONTACTS"" />
            <ParentGrid MasterTableControl=""ADDRESSES:{0}"" />
            <GridOptions GridName=""CONTACTS:{1}"" />
          </ParameterEx>
        </Component>
      </Component>
    </Component>
  </Component>
</Root>";

        /// <summary>
        /// Writes the view "name.fma" of the owner ("System": SystemPath; the current user: UserPath\user; else a group:
        /// GroupPath\group) and makes it the current view ("owner:name"). Returns the file's path.
        /// </summary>
        public static string OpenView(string owner, string name)
        {
            var folder = owner == "System" ? CobraMain.SystemPath
                : Path.Combine(owner == Store.CurrentUser.Shortname ? CobraMain.UserPath : CobraMain.GroupPath, owner);
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name + ".fma");
            File.WriteAllText(path, string.Format(View, Guid.NewGuid(), Guid.NewGuid()));
            CobraMain.CobraStatusInfo.CurrentViewName = owner + ":" + name;
            return path;
        }
    }
}
