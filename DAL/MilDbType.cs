/*
 * Lists database-neutral parameter types that DBase.CreateParameter accepts and passes on to
 * DBObjectFactory. The numbers equal those of the System.Data.SqlDbType members with the same
 * names.
 */
using System;
using Framework.DAL;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.OleDb;
using Framework.Lib;

namespace Framework.DAL
{
    /// <summary>
    /// Enumeration for Parameter&apos;s types of different databases
    /// </summary>
    public enum MilDbType
    {
        // Fields
        BigInt = 0,
        Binary = 1,
        Bit = 2,
        Char = 3,
        DateTime = 4,
        Decimal = 5,
        Float = 6,
        Image = 7,
        Int = 8,
        Money = 9,
        NChar = 10,
        NText = 11,
        NVarChar = 12,
        Real = 13,
        UniqueIdentifier = 14,
        SmallDateTime = 15,
        SmallInt = 16,
        SmallMoney = 17,
        Text = 18,
        Timestamp = 19,
        TinyInt = 20,
        VarBinary = 21,
        VarChar = 22,
        Variant = 23,
        /// <summary>
        /// The numbering skips 24 and 26 to 28, so these values cannot be treated as a continuous
        /// range.
        /// </summary>
        Xml = 25,
        Udt = 29,
    }
}
