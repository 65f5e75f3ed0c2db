/*
 * Account records expose their column names and read-only column values, and can be ordered
 * against each other.
 */
using System;

namespace Lorvolin.Bus.Asx.FW.Account
{
    public interface IAccountInfo : IComparable<IAccountInfo>
    {
        String[] ColumnNames { get; }
        ReadOnlyDictionary<Object> Columns { get; }
    }
}
