/*
 * Account collections expose their column names as a string array.
 */
using System;

namespace Lorvolin.Bus.Asx.FW.Account
{
    public interface IAccountInfoCollection
    {
        String[] ColumnNames { get; }
    }
}
