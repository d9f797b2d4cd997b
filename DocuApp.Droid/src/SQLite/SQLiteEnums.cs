/*
 * Flag and action enums for SQLite table creation, change notification and connection opening. The
 * two [Flags] enums are combined with bitwise OR, for example ReadWrite | Create gives 6.
 */
using System;

namespace SQLite
{
    [Flags]
    public enum CreateFlags
    {
        None = 0,
        ImplicitPK = 1,
        ImplicitIndex = 2,
        /// <summary>
        /// AllImplicit equals ImplicitPK | ImplicitIndex, since 1 | 2 = 3.
        /// </summary>
        AllImplicit = 3,
        AutoIncPK = 4,
    }

    public enum NotifyTableChangedAction
    {
        Insert = 0,
        Update = 1,
        Delete = 2,
    }

    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,
        NoMutex = 32768,
        FullMutex = 65536,
        SharedCache = 131072,
        PrivateCache = 262144,
        ProtectionComplete = 1048576,
        ProtectionCompleteUnlessOpen = 2097152,
        ProtectionCompleteUntilFirstUserAuthentication = 3145728,
        ProtectionNone = 4194304,
    }
}
