/*
 * Holds read-only application settings for the data layer: a host name, a database name and a
 * connection string, in four numbered sets plus one set without a suffix. Access goes through one
 * shared instance, which is wrapped by ApplicationSettingsBase.Synchronized so that all callers
 * use the same synchronized object. Each property reads the configured value by its key through
 * the base indexer and casts it to string. When the configuration file gives no value, the
 * DefaultSettingValue attribute on the property supplies one.
 */
using System;
using Framework.DAL;
using System.IO;

namespace Framework.DAL
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class DAL : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Created once when the class is first used; Synchronized wraps it so every reader shares
        /// one synchronized settings object.
        /// </summary>
        private static DAL defaultInstance = ((DAL)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DAL())));

        /// <returns>
        /// 	A <see cref="Framework.DAL.DAL"/>
        /// </returns>
        public static DAL Default
        {
            // Returns the same shared instance every time, so loaded values are cached for the
            // life of the process.
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Application-scoped settings have no setter, so code cannot change them at runtime; only
        /// the configuration file or the default attribute decides the value.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Localhost")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DBHostName1
        {
            get
            {
                // The indexer key must match the property name exactly; an unknown key makes
                // ApplicationSettingsBase throw.
                return ((string)(this["DBHostName1"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MSSQL")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DatabaseName1
        {
            get
            {
                return ((string)(this["DatabaseName1"]));
            }
        }

        /// <summary>
        /// The default connection string relies on integrated security, so it carries no user name
        /// or password.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=melmeza-dalsano\\sqlexpress;Integrated Security=True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ConnectionString1
        {
            get
            {
                return ((string)(this["ConnectionString1"]));
            }
        }

        /// <summary>
        /// Set 2 defaults to a named server host and a different database name, so its values
        /// differ from set 1.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DEVSERVER")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DBHostName2
        {
            get
            {
                return ((string)(this["DBHostName2"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MYSQL")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DatabaseName2
        {
            get
            {
                return ((string)(this["DatabaseName2"]));
            }
        }

        /// <summary>
        /// Its pool size options keep between two and three pooled connections open for this
        /// connection string.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("User Id=root;Host=devserver;Database=test;Min Pool Size=2;Max Pool Size=3")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ConnectionString2
        {
            get
            {
                return ((string)(this["ConnectionString2"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SQL Server")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DBHostName3
        {
            get
            {
                return ((string)(this["DBHostName3"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OLEDB")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DatabaseName3
        {
            get
            {
                return ((string)(this["DatabaseName3"]));
            }
        }

        /// <summary>
        /// The default is a provider-style string that joins its segments with semicolons; keys
        /// such as Provider and Initial Catalog choose the driver and the database.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Integrated Security=SSPI;Packet Size=4096;Data Source=DEVSERVER;Tag with column collation" +
            " when possible=False;Initial Catalog=test;Use Procedure for Prepare=1;Auto Translate=True;" +
            "Persist Security Info=False;Provider=\"SQLOLEDB.1\";Workstation ID=WORKSTATION1;Use Encryption" +
            " for Data=False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ConnectionString3
        {
            get
            {
                return ((string)(this["ConnectionString3"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MS Access")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DBHostName4
        {
            get
            {
                return ((string)(this["DBHostName4"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OLEDB")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DatabaseName4
        {
            get
            {
                return ((string)(this["DatabaseName4"]));
            }
        }

        /// <summary>
        /// Opens a file-based database through the provider named in the string, with an empty
        /// password and Admin as the user ID.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Registry Path=;Jet OLEDB:Database L" +
            "ocking Mode=1;Jet OLEDB:Database Password=;Data Source=C:/Data/testaxs.mdb;Password" +
            "=;Jet OLEDB:Engine Type=5;Jet OLEDB:Global Bulk Transactions=1;Provider=Microsoft.J" +
            "et.OLEDB.4.0;Jet OLEDB:System database=;Jet OLEDB:SFP=False;Extended Properties=;M" +
            "ode=Share Deny None;Jet OLEDB:New Database Password=;Jet OLEDB:Create System Databa" +
            "se=False;Jet OLEDB:Don\'t Copy Locale on Compact=False;Jet OLEDB:Compact Without Rep" +
            "lica Repair=False;User ID=Admin;Jet OLEDB:Encrypt Database=False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ConnectionString4
        {
            get
            {
                return ((string)(this["ConnectionString4"]));
            }
        }

        /// <summary>
        /// The unsuffixed host and database names default to the same values as set 4.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MS Access")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DBHostName
        {
            get
            {
                return ((string)(this["DBHostName"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OLEDB")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DatabaseName
        {
            get
            {
                return ((string)(this["DatabaseName"]));
            }
        }

        /// <summary>
        /// Differs from set 4 only in its data source, which names a file with no directory.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Registry Path=;Jet OLEDB:Database L" +
            "ocking Mode=1;Jet OLEDB:Database Password=;Data Source=db.mdb;Password=;Jet OLEDB:" +
            "Engine Type=5;Jet OLEDB:Global Bulk Transactions=1;Provider=Microsoft.Jet.OLEDB.4.0" +
            ";Jet OLEDB:System database=;Jet OLEDB:SFP=False;Extended Properties=;Mode=Share Den" +
            "y None;Jet OLEDB:New Database Password=;Jet OLEDB:Create System Database=False;Jet " +
            "OLEDB:Don\'t Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=" +
            "False;User ID=Admin;Jet OLEDB:Encrypt Database=False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ConnectionString
        {
            get
            {
                return ((string)(this["ConnectionString"]));
            }
        }
    }
}
