/*
 * Attribute that tags a member with a DbColumnType, Atomic unless given, readable afterward
 * through ColType.
 */
#region

using System;
using CadCore;

#endregion

namespace Framework.CadObject
{
    public class DbColumnAttribute : Attribute
    {
        public DbColumnAttribute(DbColumnType colType = DbColumnType.Atomic)
        {
            ColType = colType;
        }

        public DbColumnType ColType { get; private set; }
    }
}
